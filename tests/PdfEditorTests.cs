/*
 * Checks PdfEditor by adding a barcode to fresh blank PDFs and reading back where the image
 * landed. ImagePlace finds the image's placement operator in the page content and turns it into
 * inches from the top left. AssertPlace compares those to two decimals against the configured
 * position and the bitmap's size at DX200. Both the static file methods and the Open, AddBarcode,
 * Save instance path are covered.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Pribevio.BarcodeGenerator;
using Xunit;

public class PdfEditorTests
{
    const string Config = "SYPD|DX200|MW2|MH6|EC2|OX1|OY2|";

    static string MakePdf(int pages)
    {
        string file = Path.Combine(Helpers.TempDir(), "doc.pdf");
        PdfDocument doc = new PdfDocument();
        for (int i = 0; i < pages; i++)
            doc.AddPage();
        doc.Save(file);
        return file;
    }

    /// <summary>
    /// Left, top, width and height in inches of the images drawn on the page, from its content.
    /// </summary>
    static double[] ImagePlace(string file, int page)
    {
        PdfDocument doc = PdfReader.Open(file, PdfDocumentOpenMode.Import);
        PdfPage p = doc.Pages[page - 1];
        StringBuilder content = new StringBuilder();
        foreach (PdfItem item in p.Contents.Elements)
            content.Append(Encoding.ASCII.GetString(((PdfDictionary)((PdfReference)item).Value).Stream.UnfilteredValue));
        // Matches the first "q w 0 0 h x y cm /In Do Q" sequence; a page without an image gives
        // null.
        Match m = Regex.Match(content.ToString(), @"q ([\d.]+) 0 0 ([\d.]+) ([\d.]+) ([\d.]+) cm /I\d+ Do Q");
        if (!m.Success)
            return null;
        double[] v = new double[4];
        for (int i = 0; i < 4; i++)
            v[i] = double.Parse(m.Groups[i + 1].Value, CultureInfo.InvariantCulture);
        // PDF points are 1/72 inch, counted from the bottom left, so top = (page height - y - h) /
        // 72. For example, an image 72 points high placed 2 inches down has y = H - 144 - 72.
        return new[] { v[2] / 72, (p.Height.Point - v[3] - v[1]) / 72, v[0] / 72, v[1] / 72 };
    }

    static void AssertPlace(double[] expected, double[] actual)
    {
        Assert.NotNull(actual);
        for (int i = 0; i < 4; i++)
            Assert.Equal(expected[i], actual[i], 2);
    }

    [Fact]
    public void StaticFormTakesThePositionFromTheConfiguration()
    {
        string file = MakePdf(1);
        Assert.True(PdfEditor.AddBarcode(file, 1, Config, "Hello PDF"));
        System.Drawing.Bitmap bmp = Draw();
        // OX1 and OY2 place the image at 1 and 2 inches, and a 200-dpi bitmap W pixels wide covers
        // W / 200 inches.
        AssertPlace(new[] { 1.0, 2.0, bmp.Width / 200.0, bmp.Height / 200.0 }, ImagePlace(file, 1));
    }

    static System.Drawing.Bitmap Draw()
    {
        Barcode barcode = new Barcode();
        barcode.Configure(Config);
        return barcode.CreateBarcode("Hello PDF");
    }

    [Fact]
    public void StaticFormWithAGivenPosition()
    {
        string file = MakePdf(2);
        Assert.True(PdfEditor.AddBarcode(file, 2, 0.5, 3.25, Config, "Hello PDF"));
        System.Drawing.Bitmap bmp = Draw();
        AssertPlace(new[] { 0.5, 3.25, bmp.Width / 200.0, bmp.Height / 200.0 }, ImagePlace(file, 2));
        // Only the chosen page gets the image.
        Assert.Null(ImagePlace(file, 1));
    }

    [Fact]
    public void InstanceFormAndAPageThatDoesNotExist()
    {
        string file = MakePdf(1);
        long before = new FileInfo(file).Length;
        PdfEditor editor = new PdfEditor();
        editor.Open(file);
        Assert.False(editor.AddBarcode(3, Config, "Hello PDF"));
        // Pages count from 1, so 0 and 3 of a one-page file are refused with false.
        Assert.False(editor.AddBarcode(0, Config, "Hello PDF"));
        Assert.True(editor.AddBarcode(1, Config, "Hello PDF"));
        editor.Save(file);
        Assert.True(new FileInfo(file).Length > before);
        Assert.NotNull(ImagePlace(file, 1));

        // the static form overwrites the file in place, even when the page is missing
        File.SetLastWriteTimeUtc(file, new DateTime(2001, 1, 1));
        Assert.False(PdfEditor.AddBarcode(file, 5, Config, "Hello PDF"));
        // The time stamp, set far back, moves forward even though page 5 is missing and the call
        // returns false.
        Assert.True(File.GetLastWriteTimeUtc(file) > new DateTime(2001, 1, 2));
        Assert.Equal(1, PdfReader.Open(file, PdfDocumentOpenMode.Import).PageCount);
        // An unusable configuration throws rather than returning false.
        Assert.Throws<Exception>(() => PdfEditor.AddBarcode(file, 1, "SYXX|", "no symbol"));
    }
}
