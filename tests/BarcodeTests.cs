/*
 * Checks the barcode library by drawing symbols and then reading the bitmaps back with
 * Helpers.Decode, measuring their sizes and counting dark pixels. Draw is the common path: a
 * Barcode is configured from a key string and then asked for a bitmap. Other tests set the fields
 * of Pdf417, DataMatrix and Barcodes1D objects directly. The rest cover the text-spec parser and
 * its cipher helpers, compression of the data inside a symbol, and the utility calls for
 * positions, the wrapper and the clipboard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pribevio.BarcodeGenerator;
using Pribevio.Compression;
using Xunit;

public class BarcodeTests
{
    /// <summary>
    /// Configure must run before CreateBarcode. A Barcode that was never configured throws, as the
    /// last check of the Smallest1D test shows.
    /// </summary>
    static Bitmap Draw(string config, string data)
    {
        Barcode barcode = new Barcode();
        barcode.Configure(config);
        return barcode.CreateBarcode(data);
    }

    // dark pixels along one row of the bitmap
    static int DarkInRow(Bitmap bmp, int y)
    {
        int n = 0;
        for (int x = 0; x < bmp.Width; x++)
            if (bmp.GetPixel(x, y).R < 128)
                n++;
        return n;
    }

    [Theory]
    [InlineData("SYPD|DX200|MW2|MH6|QZ10|EC2|", "PDF417 from a configuration")]
    [InlineData("SYDM|DX200|MW4|MH4|QZ16|SM1|", "DataMatrix 42")]
    [InlineData("SY1D|TY3|DX300|MW3|MH60|QZ20|", "Code 128 text")]
    [InlineData("SY1D|TY7|DX300|MW3|MH60|QZ20|", "CODE 93")]
    public void ConfigurationGivesTheSymbolAskedFor(string config, string data)
    {
        // Decoding with ZXing confirms both the symbology and the content. A null from Decode
        // fails the match as well.
        Assert.Equal(data, Helpers.Decode(Draw(config, data)));
    }

    [Fact]
    public void ConfigurationKeysSetTheDrawing()
    {
        Bitmap plain = Draw("SYPD|DX200|MW2|MH6|", "keys");
        // a later part overrides an earlier one, and an enciphered piece is expanded
        Bitmap wider = Draw("SYPD|DX200|MW2|MH6|" + Helpers.Encipher("MW3|MH9|") + "|QZ10|", "keys");
        // Worked case: plain has no quiet zone, so MW2 makes its width even. MW3 then gives
        // exactly width * 3 / 2, and QZ10 adds 20. The same ratio holds for the height, going from
        // MH6 to MH9.
        Assert.Equal(plain.Width * 3 / 2 + 20, wider.Width);
        Assert.Equal(plain.Height * 3 / 2 + 20, wider.Height);
        Assert.Equal("keys", Helpers.Decode(wider));

        Bitmap turned = Draw("SYPD|DX300|DY150|MW2|MH6|RT1|", "keys");
        // The turned bitmap has plain's size with its sides swapped, even at DX300. So DX and DY
        // set only the stored resolution here, not the pixel size.
        Assert.Equal(new Size(plain.Height, plain.Width), turned.Size);
        Assert.Equal(300, turned.HorizontalResolution);
        Assert.Equal(150, turned.VerticalResolution);

        // rows and columns kept as set: (17 * (3 + 4) + 1) modules a row
        Bitmap fixedSize = Draw("SYPD|MW1|MH2|SM2|RW10|CL3|", "keys");
        // 120 modules at MW1 give 120 pixels. The height is 10 rows of MH2, which is 20 pixels,
        // with no margin added at SM2.
        Assert.Equal(new Size(120, 20), fixedSize.Size);
        // With TR1 the rows come out narrower than the full 120 modules, at the same three
        // columns.
        Assert.True(Draw("SYPD|MW1|MH2|SM2|CL3|TR1|", "keys").Width < 120);
        // EC5 gives more rows than EC0 at the same three columns, so the symbol is taller.
        Assert.True(Draw("SYPD|MW1|MH2|SM1|CL3|EC5|", "keys").Height > Draw("SYPD|MW1|MH2|SM1|CL3|EC0|", "keys").Height);

        // The drawn size is 26 by 12 modules of 3 by 3 pixels, 78 by 36, with no border at SM0.
        Assert.Equal(new Size(26 * 3, 12 * 3), Draw("SYDM|MW3|MH3|SM0|SZ26|", "DM").Size);

        Bitmap noText = Draw("SY1D|TY2|MW2|MH40|TX0|CS0|", "CODE39");
        // With TX0 the height is exactly the 40 pixels of MH40; TX1 adds to it.
        Assert.Equal(40, noText.Height);
        Assert.True(Draw("SY1D|TY2|MW2|MH40|TX1|CS0|", "CODE39").Height > 40);
        // Worked Code 39 check: C12 + O24 + D13 + E14 + 3 + 9 = 75, and 75 mod 43 = 32, which is
        // W. So with CS1 the reader returns the check character after the data.
        Assert.Equal("CODE39W", Helpers.Decode(Draw("SY1D|TY2|MW2|MH40|QZ20|CS1|", "CODE39")));
    }

    [Fact]
    public void FixedRowsWithFreeColumnsGiveExactlyThoseRows()
    {
        string data = "Twelve rows of PDF417 please, with some text";
        Bitmap bmp = Draw("SYPD|MW2|MH6|SM0|RW12|", data);
        // Twelve rows of 6 pixels with SM0 give 72 pixels. The column count is chosen to fit the
        // data.
        Assert.Equal(12 * 6, bmp.Height);
        Assert.Equal(data, Helpers.Decode(bmp));
    }

    [Fact]
    public void PrecompWidensOrNarrowsTheDarkRunsInsideTheSameSize()
    {
        Bitmap none = Draw("SY1D|TY2|MW4|MH20|TX0|CS0|AX0|", "AB");
        Bitmap dark = Draw("SY1D|TY2|MW4|MH20|TX0|CS0|AX2|", "AB");
        // a sign makes no number in a configuration: the light side is set directly
        Barcodes1D bars = new Barcodes1D();
        bars.ConfigureDefault();
        bars.symbology = EBarcodeSymbology.Code39;
        bars.printSymbolText = false;
        bars.moduleWidthPix = 4;
        bars.moduleHeightPix = 20;
        bars.printPrecompX = -2;
        Bitmap light = bars.CreateBarcodeDirect("AB");
        // Precomp changes the bar widths inside the bitmap without changing its size, whether it
        // darkens or lightens.
        Assert.Equal(none.Size, dark.Size);
        Assert.Equal(none.Size, light.Size);
        // Code 39 "*AB*": 4 characters of 5 bars each; the outer bars don't grow past the edges
        Assert.Equal(DarkInRow(none, 10) + 20 * 2 - 2, DarkInRow(dark, 10));
        // Lightening has no edge case: each of the 20 bars loses 2 pixels in the row.
        Assert.Equal(DarkInRow(none, 10) - 20 * 2, DarkInRow(light, 10));
        // With AX1 and a QZ30 quiet zone the widened bars still decode.
        Assert.Equal("AB", Helpers.Decode(Draw("SY1D|TY2|MW4|MH20|QZ30|TX0|CS0|AX1|", "AB")));

        Bitmap dm = Draw("SYDM|MW6|MH6|SM1|QZ24|", "DM");
        Bitmap dmDark = Draw("SYDM|MW6|MH6|SM1|QZ24|AX2|AY2|", "DM");
        Assert.Equal(dm.Size, dmDark.Size);
        int column = 0, columnDark = 0;
        for (int y = 0; y < dm.Height; y++)
        {
            // x = 24 + 6 * 3 + 3 = 45 aims at the middle pixel of module column 3 (counting from
            // 0) past 24 pixels of quiet zone. Counting down that column compares the length of
            // the dark runs.
            column += dm.GetPixel(24 + 6 * 3 + 3, y).R < 128 ? 1 : 0;
            columnDark += dmDark.GetPixel(24 + 6 * 3 + 3, y).R < 128 ? 1 : 0;
        }
        // With AX2 and AY2 the same column holds more dark pixels, while the size and the decoded
        // text stay the same.
        Assert.True(columnDark > column);
        Assert.Equal("DM", Helpers.Decode(dmDark));
    }

    [Fact]
    public void SymbolsUsedDirectly()
    {
        Pdf417 pdf = new Pdf417();
        // ConfigureDefault returns a positive value. The fields set below then override the
        // defaults, with widths in mils and the resolution in dots per inch.
        Assert.True(pdf.ConfigureDefault() > 0);
        pdf.moduleWidth = 15;
        pdf.quietZoneWidth = 40;
        pdf.printDpi = 300;
        pdf.infoMode = EInfoMode.SizeInMils | EInfoMode.SizeInPixels | EInfoMode.MaxCapacityRandom;
        Bitmap bmp = pdf.CreateBarcode("direct pdf");
        // Worked case: 15 mils at 300 dpi is 4.5 pixels, drawn as 5, and the 40-mil quiet zone
        // becomes 12 pixels. The info line reports the width actually drawn: 5 / 300 inch = 16.67
        // mil.
        Assert.Equal(5, pdf.moduleWidthPix);
        Assert.Equal(12, pdf.quietZonePix);
        Assert.Equal(300, bmp.HorizontalResolution);
        Assert.Equal("direct pdf", Helpers.Decode(bmp));
        Assert.Contains("Module Width = 16.67mil = 5pix @ 300dpi", pdf.info);
        Assert.Contains("Characters = 10", pdf.info);
        // The estimate is the number after the 27-character label "Estimated max characters = ",
        // read up to the next space or line break.
        int estimated = int.Parse(pdf.info.Substring(pdf.info.IndexOf("Estimated max characters = ") + 27).Split(' ', '\r', '\n')[0]);
        Assert.True(estimated > 100);

        // the pixel values as they stand, or anew from the mils
        pdf.moduleWidthPix = 7;
        // CreateBarcodeDirect draws with the pixel fields as they stand. CreateBarcode recomputes
        // them from the mils and the dpi.
        int direct = pdf.CreateBarcodeDirect("direct pdf").Width;
        Assert.Equal(7, pdf.moduleWidthPix);
        int fromMils = pdf.CreateBarcode("direct pdf").Width;
        Assert.Equal(5, pdf.moduleWidthPix);
        // Subtracting the two 12-pixel quiet zones and dividing by the module width gives the
        // module count, which must agree between both drawings.
        Assert.Equal((direct - 24) / 7, (fromMils - 24) / 5);

        pdf.printerType = EPrinterType.Printer600Dpi;
        // Setting a printer type writes printDpi. A cast of a plain number is taken as a direct
        // resolution, and the type then reads back Direct.
        Assert.Equal(600, pdf.printDpi);
        pdf.printerType = (EPrinterType)400;
        Assert.Equal(400, pdf.printDpi);
        Assert.Equal(EPrinterType.Direct, pdf.printerType);
        // a resolution past printDpi's limit is refused and leaves the type as it was
        Assert.Throws<Exception>(() => pdf.printerType = (EPrinterType)5000);
        Assert.Equal(EPrinterType.Direct, pdf.printerType);
        Assert.Equal(400, pdf.printDpi);

        pdf.printPrecomp = EPrintPrecomp.Darker;
        pdf.CreateBarcode("direct pdf");
        // Darker is 2/10 of the module width, rounded up; for example, 6 pixels give ceil(1.2) =
        // 2.
        Assert.Equal((int)Math.Ceiling(2 * pdf.moduleWidthPix / 10.0), pdf.printPrecompX);
        // a wide module at a high resolution: the precomp stays within the 10 pixels it takes
        pdf.printDpi = 1200;
        // At 1200 dpi, 40 mils make 48 pixels per module.
        pdf.moduleWidth = 40;
        pdf.printPrecomp = EPrintPrecomp.Darkest;
        Assert.Equal("direct pdf", Helpers.Decode(pdf.CreateBarcode("direct pdf")));
        Assert.Equal(10, pdf.printPrecompX);

        DataMatrix dm = new DataMatrix();
        Assert.True(dm.ConfigureQuick("quick", true) > 0);
        // ConfigureQuick with true sets the FaxStd scanner type. With false, as the 1D check below
        // shows, it sets Unknown.
        Assert.Equal(EScannerType.FaxStd, dm.scannerType);
        dm.sizeMode = EDmSizeMode.OneSymFixedSize;
        dm.size = EDmSize.Dm16x48;
        // 16 by 48 modules at 4 pixels each with no border gives 192 by 64.
        Assert.Equal(new Size(48 * 4, 16 * 4), dm.CreateBarcode("quick").Size);
        Assert.True(dm.ConfigureToProcess("quick", -99999, -99999) > 0);
        // ConfigureToProcess returns 0 when the data can't be processed under the given arguments,
        // and a positive value when it can. Here 0.5 as the first argument fails, while 1.5 and
        // 1.0 pass.
        Assert.Equal(0, dm.ConfigureToProcess("quick", 0.5, -99999));
        Assert.True(dm.ConfigureToProcess("quick", 1.5, 1.0) > 0);
        dm.size = EDmSize.Dm10x10;
        Assert.Equal(0, dm.ConfigureToProcess("far too long for the smallest symbol", -99999, -99999));
        // The fixed 10x10 size can't hold this text, so both the check and the drawing fail.
        Assert.Throws<Exception>(() => dm.CreateBarcode("far too long for the smallest symbol"));
        // an explicit Dispose releases the encoder at once
        using (dm) {
        }
        // Reading a property after an explicit Dispose throws NullReferenceException.
        Assert.Throws<NullReferenceException>(() => dm.compression);

        Barcodes1D bars = new Barcodes1D();
        Assert.True(bars.ConfigureQuick("12345", true) > 0);
        Assert.Equal(EScannerType.FaxStd, bars.scannerType);
        bars.ConfigureQuick("12345", false);
        Assert.Equal(EScannerType.Unknown, bars.scannerType);
        bars.quietZoneWidth = 100;
        bars.moduleHeight = 300;
        bars.infoMode = EInfoMode.SizeInMils;
        // quietZoneWidth and moduleHeight are given in mils, as the info text echoing 300.00mil
        // shows.
        Assert.Equal("12345", Helpers.Decode(bars.CreateBarcode("12345")));
        Assert.Contains("Bar Height = 300.00mil", bars.info);
    }

    [Fact]
    public void Smallest1DTakesTheNarrowestAndUnknownOrUnfitDataIsAnError()
    {
        Barcodes1D bars = new Barcodes1D();
        bars.ConfigureDefault();
        bars.symbology = EBarcodeSymbology.Smallest1D;
        bars.CreateBarcodeDirect("A");
        // lastSymbology records the choice made: a single letter gives Code 39, while twelve
        // digits give Code 128, which packs digits in pairs.
        Assert.Equal(EBarcodeSymbology.Code39, bars.lastSymbology);
        bars.CreateBarcodeDirect("123456789012");
        Assert.Equal(EBarcodeSymbology.Code128, bars.lastSymbology);

        bars.symbology = EBarcodeSymbology.UnknowSymbology;
        Assert.Throws<Exception>(() => bars.CreateBarcodeDirect("A"));
        bars.symbology = EBarcodeSymbology.Code39;
        bars.optChecksum = true;
        // With optChecksum set, Code 39 refuses lower-case text both when drawing and in
        // ConfigureToProcess.
        Assert.Throws<Exception>(() => bars.CreateBarcodeDirect("lower case"));
        Assert.Equal(0, bars.ConfigureToProcess("lower case", -99999, -99999));

        // A Barcode that was never configured has no symbology and throws.
        Assert.Throws<Exception>(() => new Barcode().CreateBarcode("no symbology"));
    }

    [Fact]
    public void CompressionPacksTheDataAsStringCompressionDoes()
    {
        string data = new string('7', 300);
        string packed;
        // StringCompression gives the reference text: ComprType1 must place the same Deflate
        // output in the symbol, and the info line reports its length.
        StringCompression.CompressString(data, out packed, CompressionAlgorithm.Deflate);
        Pdf417 pdf = new Pdf417();
        pdf.ConfigureDefault();
        pdf.quietZonePix = 20;
        pdf.compression = EBcCompression.ComprType1;
        Assert.Equal(packed, Helpers.Decode(pdf.CreateBarcodeDirect(data)));
        Assert.Contains("Compressed = " + packed.Length, pdf.info);

        pdf.compression = EBcCompression.ComprSmallestSymbol;
        // ComprSmallestSymbol leaves the short text unpacked, yet packs the 300 sevens exactly as
        // ComprType1 did.
        Assert.Equal("short", Helpers.Decode(pdf.CreateBarcodeDirect("short")));
        Assert.Equal(packed, Helpers.Decode(pdf.CreateBarcodeDirect(data)));
    }

    [Fact]
    public void TextSpecParsesEscapesAndReadsNumbers()
    {
        CiBarcodeTextSpec spec = new CiBarcodeTextSpec("SYPD|TXa\\|b|MW2|MW3|NE-3|BI99999999999|SP 5");
        // A backslash escapes the separator inside a value, and getDictValue returns the value
        // unescaped.
        Assert.Equal("a|b", spec.getDictValue("TX"));
        // toString keeps only the first MW, writes values back in escaped form, and ends with a
        // separator.
        Assert.Equal("SYPD|TXa\\|b|MW2|NE-3|BI99999999999|SP 5|", spec.toString());
        Assert.Equal(2, spec.getDictValueInt("MW", 7));
        // getDictValueInt gives the default for a negative number, a number too large for int, a
        // value with a space, and a missing key.
        Assert.Equal(7, spec.getDictValueInt("NE", 7));
        Assert.Equal(7, spec.getDictValueInt("BI", 7));
        Assert.Equal(7, spec.getDictValueInt("SP", 7));
        Assert.Equal(7, spec.getDictValueInt("XX", 7));
        Assert.Equal("", spec.getDictValue("XX"));
    }

    [Fact]
    public void CipherAndCheckDigits()
    {
        string key = CiBarcodeTextSpec.scrypt;
        string crypted = CiBarcodeTextSpec.CryptSimple("OX1|OY2|", key);
        Assert.NotEqual("OX1|OY2|", crypted);
        byte[] bytes = new byte[crypted.Length];
        for (int i = 0; i < crypted.Length; i++)
            bytes[i] = (byte)crypted[i];
        // The cipher text is turned into bytes, one per char, before base64, which is the form
        // DecryptSimple64 expects.
        Assert.Equal("OX1|OY2|", CiBarcodeTextSpec.DecryptSimple64(Convert.ToBase64String(bytes), key));

        Assert.Equal((sbyte)'C', CiBarcodeTextSpec.Base64Checkdigit("AB", 20));
        Assert.Equal((sbyte)'E', CiBarcodeTextSpec.Base64Checkdigit("BBB", 2));
        // A character outside the base64 alphabet throws IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => CiBarcodeTextSpec.Base64Checkdigit("!", 20));

        string piece = Helpers.Encipher("MW3|MH9|");
        Assert.Equal("MW3|MH9|", CiBarcodeTextSpec.ExtractDirectX(piece));
        // ExtractDirectX returns "" for text without the enciphered form. Following
        // Helpers.Encipher, changing either check character, at index 3 or 4, also gives "".
        Assert.Equal("", CiBarcodeTextSpec.ExtractDirectX("MW3"));
        Assert.Equal("", CiBarcodeTextSpec.ExtractDirectX(piece.Substring(0, 3) + piece[3] + (piece[4] == 'A' ? 'B' : 'A') + piece.Substring(5)));
        Assert.Equal("", CiBarcodeTextSpec.ExtractDirectX(piece.Substring(0, 3) + (piece[3] == 'A' ? 'B' : 'A') + piece.Substring(4)));
    }

    [Fact]
    public void PositionsWrapperAndClipboard()
    {
        // OX and OY are read as doubles, from plain or enciphered configurations. A missing or
        // unreadable value gives 0.
        Assert.Equal(1.5, Utility.GetXPosition("SYPD|OX1.5|OY2|"));
        Assert.Equal(2, Utility.GetYPosition("SYPD|OX1.5|OY2|"));
        Assert.Equal(3, Utility.GetYPosition(Helpers.Encipher("OX4|OY3|")));
        Assert.Equal(0, Utility.GetXPosition("SYPD|"));
        Assert.Equal(0, Utility.GetXPosition("OXabc|"));

        Assert.Equal(0, ManagedWrapper.minitialize());
        // minitialize may be called twice, returning 0 each time.
        Assert.Equal(0, ManagedWrapper.minitialize());
        Assert.Equal(0, ManagedWrapper.mterminate());

        Utility.BitmapToClipboard(Draw("SY1D|TY3|MW3|MH60|QZ20|", "clipboard"));
        Assert.True(Clipboard.ContainsImage());
    }
}
