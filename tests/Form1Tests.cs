/*
 * Drives the Form1 window by reflection on its private fields and click handlers. Open fills the
 * configuration and data boxes of a shown form, and Click calls a handler with a null sender.
 * Preview runs the Paint handler onto a lime bitmap. Each test closes its form in finally, so a
 * failed assert leaves no window open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BFD_VS2010_VB_1;
using Xunit;

public class Form1Tests
{
    /// <summary>
    /// Covers private and public instance members, since the fields and handlers aren't public.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    static object Member(Form1 form, string name)
    {
        return typeof(Form1).GetField(name, Any).GetValue(form);
    }

    static void Click(Form1 form, string handler)
    {
        typeof(Form1).GetMethod(handler, Any).Invoke(form, new object[] { null, EventArgs.Empty });
    }

    static Form1 Open(string config, string data)
    {
        Form1 form = new Form1();
        form.Show();
        ((TextBox)Member(form, "_txtConfig")).Text = config;
        ((TextBox)Member(form, "_txtData")).Text = data;
        return form;
    }

    // the preview box as its Paint handler draws it, on a green ground
    static Bitmap Preview(Form1 form)
    {
        PictureBox box = (PictureBox)Member(form, "_pictureBox1");
        Bitmap shown = new Bitmap(box.Width, box.Height);
        using (Graphics gr = Graphics.FromImage(shown))
        {
            gr.Clear(Color.Lime);
            // Lime marks every pixel the handler leaves untouched, so any other colour counts as
            // drawn.
            typeof(Form1).GetMethod("pictureBox1_Paint", Any).Invoke(form, new object[] { box, new PaintEventArgs(gr, box.ClientRectangle) });
        }
        return shown;
    }

    [Fact]
    public void GenerateShowsTheBarcodeScaledAndCentred()
    {
        Form1 form = Open("SYPD|DX200|MW2|MH6|EC2|QZ10|", "Generated");
        try
        {
            Click(form, "btnGenerate_Click");
            Bitmap bmp = (Bitmap)Member(form, "PicboxBarcodeBitmap");
            Assert.Equal("Generated", Helpers.Decode(bmp));

            Bitmap shown = Preview(form);
            Assert.Equal("Generated", Helpers.Decode(shown));
            // the drawn part fills one side of the box and leaves even margins on the other
            int left = shown.Width, right = -1, top = shown.Height, bottom = -1;
            for (int y = 0; y < shown.Height; y++)
                for (int x = 0; x < shown.Width; x++)
                    if (shown.GetPixel(x, y).ToArgb() != Color.Lime.ToArgb())
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
            // The left and right margins of the drawn area differ by at most one pixel, and so do
            // the top and bottom, so the picture is centred.
            Assert.True(Math.Abs(left - (shown.Width - 1 - right)) <= 1);
            Assert.True(Math.Abs(top - (shown.Height - 1 - bottom)) <= 1);
            // One axis is filled edge to edge within a pixel and the other isn't, so the image is
            // scaled with its proportions kept rather than stretched.
            Assert.True(left <= 1 || top <= 1);
            Assert.True(left > 1 || top > 1);
        }
        finally
        {
            form.Close();
        }
    }

    [Fact]
    public void AFailingConfigurationShowsItsErrorAndTheBlankFill()
    {
        Form1 form = Open("SYPD|DX200|MW2|MH6|EC2|", "Generated");
        try
        {
            Click(form, "btnGenerate_Click");
            ((TextBox)Member(form, "_txtConfig")).Text = "SYXX|";
            // The bad SYXX configuration opens exactly one modal dialog. The earlier good click
            // shows that the null bitmap comes from this failure.
            Assert.Single(Helpers.CloseDialogs(() => Click(form, "btnGenerate_Click")));
            Assert.Null(Member(form, "PicboxBarcodeBitmap"));
            // With no bitmap, the Paint handler fills the box with RoyalBlue.
            Assert.Equal(Color.RoyalBlue.ToArgb(), Preview(form).GetPixel(10, 10).ToArgb());
        }
        finally
        {
            form.Close();
        }
    }

    [Fact]
    public void ToFileSavesTheBarcodeToTheChosenFile()
    {
        string file = Path.Combine(Helpers.TempDir(), "code.bmp");
        Form1 form = Open("SY1D|TY3|DX300|MW3|MH60|QZ20|", "To a file");
        try
        {
            SaveFileDialog dialog = (SaveFileDialog)Member(form, "_saveFileDialog1");
            // answers the dialog through its own name box and button, once it is up
            using (Timer timer = new Timer() { Interval = 300 })
            {
                // The WinForms timer ticks inside the save dialog's modal message loop. Stopping
                // it first makes it answer just once.
                timer.Tick += delegate {
                    timer.Stop();
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = file;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
                };
                timer.Start();
                Click(form, "btnToFile_Click");
            }
            // Reading the written file back shows the barcode went to the chosen path.
            Assert.Equal("To a file", Helpers.Decode(new Bitmap(file)));
        }
        finally
        {
            form.Close();
        }
    }

    [Fact]
    public void ToClipboardPutsTheBarcodeOnTheClipboard()
    {
        // The clipboard is cleared first, so an image found afterwards must come from the click.
        Clipboard.Clear();
        Form1 form = Open("SY1D|TY3|DX300|MW3|MH60|QZ20|", "To the clipboard");
        try
        {
            Click(form, "btnClipboard_Click");
            Assert.True(Clipboard.ContainsImage());
        }
        finally
        {
            form.Close();
        }
    }
}
