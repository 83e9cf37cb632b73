using System;
using Pribevio.BarcodeGenerator;

// Puts a barcode onto a page of a PDF file, at the position that the configuration's OX and OY give.
// usage: mono PdfBarcode.exe FILE.pdf PAGE CONFIG DATA
class Program {
    static int Main(string[] args) {
        if (args.Length != 4) {
            Console.WriteLine("usage: PdfBarcode FILE.pdf PAGE CONFIG DATA");
            return 2;
        }
        bool result = PdfEditor.AddBarcode(args[0], int.Parse(args[1]), args[2], args[3]);
        Console.WriteLine(result);
        return result ? 0 : 1;
    }
}
