/*
 * Declares the option values for barcode generation: symbology, an internal barcode kind,
 * compression, Data Matrix sizes, sizing and info modes, placement, printer, print darkness and
 * scanner type. Warning 1591 (missing XML documentation) is turned off for these public enums and
 * turned back on after the namespace.
 */
#pragma warning disable 1591

namespace Pribevio.BarcodeGenerator
{
    public enum EBarcodeSymbology
    {
        /// <summary>
        /// Values are explicit and not in declaration order, so casts to int give these numbers;
        /// default(EBarcodeSymbology) is UnknowSymbology because it is 0.
        /// </summary>
        Code128 = 3, 
        Code39 = 2, 
        Code93 = 7, 
        Smallest1D = 100, 
        UnknowSymbology = 0
    }

    internal enum EBarcodeType
    {
        bcDataMatrix = 3, 
        bcNone = 0, 
        bcPdf417 = 2, 
        bc1D = 1
    }

    public enum EBcCompression
    {
        ComprNone = 0, 
        ComprSmallestSymbol = 2, 
        ComprType1 = 1
    }

    public enum EDmSize
    {
        /// <summary>
        /// Values 0 to 23 are the square sizes in ascending order and 24 to 29 the rectangular
        /// ones, so numeric order tracks size only within the square range.
        /// </summary>
        Dm10x10 = 0, 
        Dm12x12 = 1, 
        Dm14x14 = 2, 
        Dm16x16 = 3, 
        Dm18x18 = 4, 
        Dm20x20 = 5, 
        Dm22x22 = 6, 
        Dm24x24 = 7, 
        Dm26x26 = 8, 
        Dm32x32 = 9, 
        Dm36x36 = 10, 
        Dm40x40 = 11, 
        Dm44x44 = 12, 
        Dm48x48 = 13, 
        Dm52x52 = 14, 
        Dm64x64 = 15, 
        Dm72x72 = 16, 
        Dm80x80 = 17, 
        Dm88x88 = 18, 
        Dm96x96 = 19, 
        Dm104x104 = 20, 
        Dm120x120 = 21, 
        Dm132x132 = 22, 
        Dm144x144 = 23, 
        Dm8x18 = 24, 
        Dm8x32 = 25, 
        Dm12x26 = 26, 
        Dm12x36 = 27, 
        Dm16x36 = 28, 
        Dm16x48 = 29
    }

    public enum EDmSizeMode
    {
        OneSymFixedSize = 0, 
        OneSymMinSize = 1
    }

    public enum EInfoMode
    {
        SizeInMils = 2, 
        SizeInPixels = 1,
        /// <summary>
        /// These are the single bits 2^13 and 2^14, which do not overlap 1 or 2, although the enum
        /// has no Flags attribute.
        /// </summary>
        MaxCapacityRandom = 8192,
        MaxCapacityRepeat = 16384
    }

    public enum EPdfSizeMode
    {
        FixedRowsAndCols = 2, 
        FixedCols = 1, 
        FixedRows = 0
    }

    public enum EPositionMode
    {
        /// <summary>
        /// Tight is 0 and is therefore the default position.
        /// </summary>
        BottomCenter = 6, 
        BottomLeft = 4, 
        BottomRight = 5, 
        Center = 9, 
        LeftCenter = 7, 
        RightCenter = 8, 
        TopCenter = 3, 
        TopLeft = 1, 
        TopRight = 2, 
        Tight = 0
    }

    public enum EPrinterType
    {
        /// <summary>
        /// The DPI members equal their dots per inch, while Direct, PrinterPdf and Unknown use
        /// codes 0 to 2, below any DPI value.
        /// </summary>
        Direct = 2, 
        Printer1200Dpi = 1200, 
        Printer150Dpi = 150, 
        Printer200Dpi = 200, 
        Printer300Dpi = 300, 
        Printer600Dpi = 600, 
        PrinterPdf = 1, 
        Unknown = 0
    }

    public enum EPrintPrecomp
    {
        /// <summary>
        /// Signed scale: positive values darken, negative values lighten, and None (0) is the
        /// default.
        /// </summary>
        Darkest = 3, 
        Darker = 2, 
        Dark = 1, 
        None = 0, 
        Light = -1, 
        Lighter = -2, 
        Lightest = -3
    }

    public enum EScannerType
    {
        BW = 2, 
        ColorGS = 1, 
        FaxStd = 3, 
        Unknown = 0
    }
}
#pragma warning restore 1591
