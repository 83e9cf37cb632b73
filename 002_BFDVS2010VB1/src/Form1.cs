/*
 * Builds a barcode image from the configuration string and data typed on the form, then previews
 * it, saves it to a file or copies it to the clipboard. Each button handler makes a new Barcode,
 * calls Configure with txtConfig before CreateBarcode with txtData, and calls SaveSettings only
 * after an image is produced; any exception is shown in a message box. The Generate handler keeps
 * its image in PicboxBarcodeBitmap, which the picture box's Paint handler reads to draw a scaled,
 * centered preview. The control properties attach and detach Click and Paint handlers as
 * InitializeComponent assigns each control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Pribevio.BarcodeGenerator;

namespace BFD_VS2010_VB_1 {
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Form1 : System.Windows.Forms.Form {
        /// <summary>
        /// Holds weak references to each constructed Form1, so instances are tracked without being
        /// kept alive by this list.
        /// </summary>
        private static List<WeakReference> __ENCList = new List<WeakReference>();
        /// <summary>
        /// The instance is registered and the bitmap cleared before InitializeComponent assigns
        /// controls through the properties below, which is what attaches their event handlers.
        /// </summary>
        public Form1() {
            __ENCAddToList(this);
            PicboxBarcodeBitmap = null;
            InitializeComponent();
        }

        /// <summary>
        /// Adds a weak reference to the shared list under a lock, compacting the list first when it
        /// is full.
        /// </summary>
        [DebuggerNonUserCode()]
        private static void __ENCAddToList(object value) {
            lock (__ENCList) {
                // Compaction runs only when Count equals Capacity, just before Add would grow the
                // array. Live entries are moved to the front in order, with i marking the next
                // free slot; for example, with four entries where the second is dead, entries 0, 2
                // and 3 end up at 0, 1 and 2, and i ends at 3.
                if (__ENCList.Count == __ENCList.Capacity) {
                    int i = 0;
                    for (int j = 0, loopTo = (__ENCList.Count - 1); j <= loopTo; j++) {
                        WeakReference w = __ENCList[j];
                        if ((w.IsAlive)) {
                            if ((j != i)) {
                                __ENCList[i] = __ENCList[j];
                            }

                            System.Threading.Interlocked.Increment(ref i);
                        }
                    }

                    // Removes everything after the last live entry and shrinks capacity to match,
                    // so the next Add grows the array again.
                    __ENCList.RemoveRange(i, (__ENCList.Count - i));
                    __ENCList.Capacity = __ENCList.Count;
                }

                __ENCList.Add(new WeakReference(RuntimeHelpers.GetObjectValue(value)));
            }
        }

        private System.Windows.Forms.TextBox _txtConfig;
        private System.Windows.Forms.Label _label1;
        private System.Windows.Forms.PictureBox _pictureBox1;
        private System.Windows.Forms.TextBox _txtData;
        private System.Windows.Forms.Label _label2;
        private System.Windows.Forms.SaveFileDialog _saveFileDialog1;
        private System.Windows.Forms.Button _btnClipboard;
        private System.Windows.Forms.Button _btnToFile;
        private System.Windows.Forms.Button _btnGenerate;
        private System.Windows.Forms.Label _label3;

        private System.Windows.Forms.TextBox txtConfig {
            [DebuggerNonUserCode]
            get {
                return _txtConfig;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                _txtConfig = value;
            }
        }

        private System.Windows.Forms.Label label1 {
            [DebuggerNonUserCode]
            get {
                return _label1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                _label1 = value;
            }
        }

        /// <summary>
        /// The setter moves the Paint handler from the old picture box to the new one, so replacing
        /// the control never leaves the handler on a discarded box or attached twice. Synchronized
        /// setters lock on the form instance.
        /// </summary>
        internal virtual System.Windows.Forms.PictureBox pictureBox1 {
            [DebuggerNonUserCode]
            get {
                return _pictureBox1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                PaintEventHandler handler = pictureBox1_Paint;
                if (_pictureBox1 != null) {
                    _pictureBox1.Paint -= handler;
                }

                _pictureBox1 = value;
                if (_pictureBox1 != null) {
                    _pictureBox1.Paint += handler;
                }
            }
        }

        internal virtual System.Windows.Forms.TextBox txtData {
            [DebuggerNonUserCode]
            get {
                return _txtData;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                _txtData = value;
            }
        }

        internal virtual System.Windows.Forms.Label label2 {
            [DebuggerNonUserCode]
            get {
                return _label2;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                _label2 = value;
            }
        }

        internal virtual System.Windows.Forms.SaveFileDialog saveFileDialog1 {
            [DebuggerNonUserCode]
            get {
                return _saveFileDialog1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                _saveFileDialog1 = value;
            }
        }

        /// <summary>
        /// Same pattern as pictureBox1: the Click handler follows whichever button is assigned, and
        /// a null value only detaches it.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnClipboard {
            [DebuggerNonUserCode]
            get {
                return _btnClipboard;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                EventHandler handler = btnClipboard_Click;
                if (_btnClipboard != null) {
                    _btnClipboard.Click -= handler;
                }

                _btnClipboard = value;
                if (_btnClipboard != null) {
                    _btnClipboard.Click += handler;
                }
            }
        }

        internal virtual System.Windows.Forms.Button btnToFile {
            [DebuggerNonUserCode]
            get {
                return _btnToFile;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                EventHandler handler = btnToFile_Click;
                if (_btnToFile != null) {
                    _btnToFile.Click -= handler;
                }

                _btnToFile = value;
                if (_btnToFile != null) {
                    _btnToFile.Click += handler;
                }
            }
        }

        internal virtual System.Windows.Forms.Button btnGenerate {
            [DebuggerNonUserCode]
            get {
                return _btnGenerate;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                EventHandler handler = btnGenerate_Click;
                if (_btnGenerate != null) {
                    _btnGenerate.Click -= handler;
                }

                _btnGenerate = value;
                if (_btnGenerate != null) {
                    _btnGenerate.Click += handler;
                }
            }
        }

        internal virtual System.Windows.Forms.Label label3 {
            [DebuggerNonUserCode]
            get {
                return _label3;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set {
                _label3 = value;
            }
        }

        /// <summary>
        /// Preview image owned by the form: it is created in btnGenerate_Click, disposed there
        /// before being replaced, and read by pictureBox1_Paint. Null means there is nothing to
        /// show.
        /// </summary>
        private Bitmap PicboxBarcodeBitmap;

        private void btnGenerate_Click(object sender, EventArgs e) {
            // The old preview is released and cleared first, so a failed Configure or CreateBarcode
            // leaves the box blank rather than showing a stale barcode.
            if (PicboxBarcodeBitmap != null) {
                PicboxBarcodeBitmap.Dispose();
            }
            PicboxBarcodeBitmap = null;

            // A fresh Barcode is configured from txtConfig on every click. Settings are saved only
            // if both Configure and CreateBarcode succeed.
            try {
                Barcode csharpBarcode = new Barcode();
                csharpBarcode.Configure(txtConfig.Text);
                PicboxBarcodeBitmap = csharpBarcode.CreateBarcode(txtData.Text);

                SaveSettings();
            }
            catch (Exception ex) {
                MessageBox.Show(ex.ToString());
            }
            finally {
                // Invalidate runs in finally, so the box repaints both on success, showing the new
                // barcode, and on failure, showing the blank fill.
                pictureBox1.Invalidate();
            }
        }

        /// <summary>
        /// Persists the application settings through the shared MySettings default instance.
        /// </summary>
        private void SaveSettings() {
            My.MySettings.Default.Save();
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e) {
            float x;
            float y;
            float s;
            Graphics gr = e.Graphics;

            // With no bitmap, the whole box is filled with RoyalBlue.
            if (PicboxBarcodeBitmap == null) {
                gr.Clear(Color.RoyalBlue);
            }
            else {
                // The scale is the smaller of the width and height ratios, so the whole barcode
                // fits while keeping its aspect ratio. Example: a 416x96 box and an 832x96 bitmap
                // give x = 0.5, y = 1 and s = 0.5, so dst is 416x48 at (0, 24).
                x = pictureBox1.Size.Width / (float)PicboxBarcodeBitmap.Width;
                y = pictureBox1.Size.Height / (float)PicboxBarcodeBitmap.Height;
                s = Math.Min(x, y);
                System.Drawing.RectangleF dst = default(RectangleF);

                // The unused space is split evenly on both sides to center the image along the
                // axis that has room left over.
                dst.X = (pictureBox1.Size.Width - PicboxBarcodeBitmap.Width * s) / 2;
                dst.Y = (pictureBox1.Size.Height - PicboxBarcodeBitmap.Height * s) / 2;
                dst.Width = PicboxBarcodeBitmap.Width * s;
                dst.Height = PicboxBarcodeBitmap.Height * s;
                // The source rectangle covers the full bitmap in pixels, so the entire image is
                // drawn into dst.
                gr.DrawImage(PicboxBarcodeBitmap, dst,
                    new RectangleF(0, 0, PicboxBarcodeBitmap.Width, PicboxBarcodeBitmap.Height), GraphicsUnit.Pixel);
            }
        }

        private void btnToFile_Click(object sender, EventArgs e) {
            try {
                // Nothing is built if the dialog is cancelled. The image is created fresh rather
                // than taken from the preview, and the using block disposes it after it is written
                // to the chosen file name.
                if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
                    Barcode csharpBarcode = new Barcode();
                    csharpBarcode.Configure(txtConfig.Text);
                    using (System.Drawing.Bitmap theImage = csharpBarcode.CreateBarcode(txtData.Text)) {
                        theImage.Save(saveFileDialog1.FileName);
                    }
                    SaveSettings();
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Copies a freshly built barcode to the clipboard through Utility.BitmapToClipboard; the
        /// preview bitmap is not used.
        /// </summary>
        private void btnClipboard_Click(object sender, EventArgs e) {
            try {
                Barcode csharpBarcode = new Barcode();
                csharpBarcode.Configure(txtConfig.Text);
                System.Drawing.Bitmap theImage = csharpBarcode.CreateBarcode(txtData.Text);
                Utility.BitmapToClipboard(theImage);
                SaveSettings();
            }
            catch (Exception ex) {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
