/*
 * Builds a small Windows Forms window holding a text box, a check box, a three-colour combo box
 * and a counter. It adds a CiFormSettingsCtrl after them and runs the window as the application's
 * main form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

// A short window whose values a CiFormSettingsCtrl keeps in SettingsForm.xml beside the program.
class SettingsForm : Form {
    SettingsForm() {
        // The settings control files values under this Name, so forms with different names keep
        // separate settings, as the FormOne and FormTwo test shows.
        Name = "SettingsForm";
        Text = "Settings example";
        ClientSize = new Size(320, 190);
        TextBox txtName = new TextBox() { Name = "txtName", Location = new Point(12, 12), Width = 290 };
        CheckBox chkOption = new CheckBox() { Name = "chkOption", Text = "Option", Location = new Point(12, 44) };
        ComboBox cbColorMRU = new ComboBox() { Name = "cbColorMRU", Location = new Point(12, 76), Width = 140 };
        cbColorMRU.Items.AddRange(new object[] { "red", "green", "blue" });
        NumericUpDown numCount = new NumericUpDown() { Name = "numCount", Location = new Point(12, 108), Maximum = 1000 };
        Label lblHint = new Label() { Text = "Right click for Load/Save Settings...", Location = new Point(12, 150), AutoSize = true };
        Controls.AddRange(new Control[] { txtName, chkOption, cbColorMRU, numCount, lblHint, new Pribevio.CiFormSettingsCtrl() });
    }

    [STAThread]
    static void Main() {
        Application.Run(new SettingsForm());
    }
}
