namespace BFD_VS2010_VB_1
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing && components != null) {
					components.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}
		
		// Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.txtConfig = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.txtData = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.btnClipboard = new System.Windows.Forms.Button();
			this.btnToFile = new System.Windows.Forms.Button();
			this.btnGenerate = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
			this.SuspendLayout();
			//txtConfig
			this.txtConfig.Location = new System.Drawing.Point(16, 37);
			this.txtConfig.Name = "txtConfig";
			this.txtConfig.Size = new System.Drawing.Size(564, 20);
			this.txtConfig.TabIndex = 27;
			this.txtConfig.Text = "yQxuIto3hsY6M7s6P/YLpmYXrzY6F4cjDgLaTqebNp6Xwi4a28/mstpmAib2ZjdTGg7afvOefxcu9";
			//label1
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(492, 13);
			this.label1.TabIndex = 28;
			this.label1.Text = " PASTE HERE YOUR BARCODE CONFIGURATION STRING FROM VISUAL BARCODE DESIGNER";
			//pictureBox1
			this.pictureBox1.Location = new System.Drawing.Point(76, 157);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(416, 96);
			this.pictureBox1.TabIndex = 25;
			this.pictureBox1.TabStop = false;
			//txtData
			this.txtData.Location = new System.Drawing.Point(76, 69);
			this.txtData.Multiline = true;
			this.txtData.Name = "txtData";
			this.txtData.Size = new System.Drawing.Size(416, 72);
			this.txtData.TabIndex = 24;
			this.txtData.Text = "1234567890";
			//label2
			this.label2.Location = new System.Drawing.Point(12, 77);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 23;
			this.label2.Text = "Data";
			//saveFileDialog1
			this.saveFileDialog1.Filter = "TIF File(*.tif)|*.tif|BMP file(*.bmp)|*.bmp";
			//btnClipboard
			this.btnClipboard.Location = new System.Drawing.Point(508, 149);
			this.btnClipboard.Name = "btnClipboard";
			this.btnClipboard.Size = new System.Drawing.Size(80, 24);
			this.btnClipboard.TabIndex = 22;
			this.btnClipboard.Text = "To Clipboard";
			//btnToFile
			this.btnToFile.Location = new System.Drawing.Point(508, 109);
			this.btnToFile.Name = "btnToFile";
			this.btnToFile.Size = new System.Drawing.Size(80, 24);
			this.btnToFile.TabIndex = 21;
			this.btnToFile.Text = "To File";
			//btnGenerate
			this.btnGenerate.Location = new System.Drawing.Point(508, 69);
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(80, 24);
			this.btnGenerate.TabIndex = 20;
			this.btnGenerate.Text = "Generate";
			//label3
			this.label3.Location = new System.Drawing.Point(12, 149);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 26;
			this.label3.Text = "Results";
			//Form1
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(606, 309);
			this.Controls.Add(this.txtConfig);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.txtData);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnClipboard);
			this.Controls.Add(this.btnToFile);
			this.Controls.Add(this.btnGenerate);
			this.Controls.Add(this.label3);
			this.Name = "Form1";
			this.Text = "Barcoder For Documents - VB.NET Example";
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
