/*
 * Builds barcodes from managed code over native structures. BarcodesBase keeps physical sizes in
 * mils together with one print and one scan resolution, and CreateBarcode turns them into pixel
 * sizes in the native image settings behind m_bcGen before the subclass draws. Barcodes1D owns a
 * native encoder block, tries one or more 1D symbologies through ZXing.Net writers and passes the
 * winning row of bars on for rendering. Utility helps pass strings and bitmaps to native code and
 * reads position values from spec strings. Setters check ranges and throw before storing, and
 * PrintSizes and PrintMaxSizes append a size report to info.
 */
using System;
using System.Drawing;
using System.Threading;

namespace Pribevio.BarcodeGenerator
{
    /// <summary>
    /// Static helpers at the managed/native boundary; GetCharArray and BitmapToDib return memory
    /// whose release is left to the caller.
    /// </summary>
    unsafe public class Utility
    {
        /// <summary>
        /// Builds zero-terminated copies of data as one byte per character and as UTF-16LE, then
        /// keeps only one and frees the other: the UTF-16 buffer, headed by the FF FE byte-order
        /// mark, when any character is 256 or above, else the one-byte buffer. *dataLng gets the
        /// byte count without the terminator, the mark included. For "AB" it returns 41 42 00 with
        /// length 2; for "A€" (U+20AC) it returns FF FE 41 00 AC 20 00 with length 6. The buffer
        /// comes from Native.@new and is not freed here.
        /// </summary>
        unsafe internal static byte* GetCharArray(string data, int* dataLng)
        {
            *dataLng = 0;

            int i;
            byte* ch;    // original ansi data
            byte* us;    // original unicode data

            // One byte per character plus the terminator, and two per character plus the two mark
            // bytes and a single trailing zero byte.
            ch = (byte*)Native.@new((uint)(data.Length + 1));
            us = (byte*)Native.@new((uint)(data.Length * 2 + 3));

            // First two bytes are unicode signature or header.
            *(us + 0) = 0xFF;
            *(us + 1) = 0xFE;

            uint uniVal;
            bool bRet = false;

            // Copy all chars in both encodings
            for (i = 0; i < data.Length; i++)
            {
                // Each char is a UTF-16 code unit, so a surrogate pair counts as two units, both
                // above 255. The one-byte copy keeps only the low byte, which is lost only when
                // the UTF-16 buffer is returned anyway.
                uniVal = data[i];

                // hold on to fact that we found unicode character
                if (uniVal >= 256)
                    bRet = true;

                *((us + i * 2) + 2) = (byte)(uniVal);
                *((us + i * 2) + 3) = (byte)(uniVal >> 8);

                *((ch + i)) = (byte)(data[i]);
            }

            *(us + 2 + data.Length * 2) = 0x00;
            *(ch + data.Length) = 0x00;

            // Deciding after the loop means one character at or above 256 anywhere switches the
            // whole string to UTF-16.
            if (bRet)
            {
                Native.delete(ch);

                *dataLng = data.Length * 2 + 2;
                // The length counts the two mark bytes and two per character, but not the trailing
                // zero.
                return us;
            }

            Native.delete(us);

            *dataLng = data.Length;
            return ch;
        }

        internal static double GetPosition(string sEnc, string code)
        {
            try
            {
                string text = sEnc.Trim();
                // Extract the x or y position if it exists
                string directText = Pribevio.BarcodeGenerator.CiBarcodeTextSpec.ExtractDirectX(sEnc);
                if (directText != "")
                    text = directText;

                // The using block disposes the spec object on every exit, the early return
                // included.
                using (Pribevio.BarcodeGenerator.CiBarcodeTextSpec gettext = new Pribevio.BarcodeGenerator.CiBarcodeTextSpec(text))
                {
                    string val = gettext.getDictValue(code);
                    if (val.Length > 0)
                        return Convert.ToDouble(val);

                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Releases hDib with GlobalFree; a null handle is skipped.
        /// </summary>
        unsafe internal static void FreeDib(void* hDib)
        {
            if (hDib != null)
                Native.GlobalFree(hDib);
        }

        /// <summary>
        /// Converts a Bitmap through a temporary GDI bitmap: GetHbitmap creates it,
        /// Native.BitmapToDIB copies it with the bitmap's own horizontal and vertical resolution,
        /// and the finally block deletes the GDI handle whether the copy succeeds or throws. The
        /// returned pointer is left to the caller.
        /// </summary>
        unsafe internal static void* BitmapToDib(System.Drawing.Bitmap bmp)
        {
            void* hBmp = null;
            void* retVal;

            try
            {
                hBmp = (void*)bmp.GetHbitmap();
                if (hBmp == null)
                    return null;

                retVal = (void*)Native.BitmapToDIB((HBITMAP__*)hBmp, bmp.HorizontalResolution, bmp.VerticalResolution);
            }
            finally
            {
                if (hBmp != null)
                    Native.DeleteObject(hBmp);
            }

            return retVal;
        }

        /// <summary>
        /// Value of key OX in sEnc, or 0 when it is empty or won't parse.
        /// </summary>
        public static double GetXPosition(string sEnc)
        {
            return GetPosition(sEnc, "OX");
        }

        /// <summary>
        /// Same lookup as GetXPosition with key OY.
        /// </summary>
        public static double GetYPosition(string sEnc)
        {
            return GetPosition(sEnc, "OY");
        }

        /// <summary>
        /// Clipboard.SetImage needs a single-threaded apartment thread and throws
        /// ThreadStateException otherwise.
        /// </summary>
        public static void BitmapToClipboard(System.Drawing.Bitmap bmp)
        {
            System.Windows.Forms.Clipboard.SetImage(bmp);
        }
    }

    [Serializable]
    unsafe abstract public partial class BarcodesBase : IDisposable
    {
        /// <summary>
        /// Static, so one Mutex is shared by every instance of every subclass.
        /// </summary>
        static protected Mutex sharedMutex = new Mutex();

        /// <summary>
        /// Quiet zone in pixels, kept next to the four native qzone sides so PixelsToMils and
        /// PrintSizes read it from here.
        /// </summary>
        protected int m_quietZone;
        protected string m_info;
        /// <summary>
        /// Native image settings: pixel module sizes, quiet zones, print resolutions, rotation and
        /// precompensation live here rather than in managed fields, so rotated and the pixel
        /// properties dereference it and need it non-null.
        /// </summary>
        protected BcGenImage *m_bcGen;
        protected int m_scanDpiY;
        protected int m_scanDpiX;
        /// <summary>
        /// m_scanDpi and m_printDpi each hold one resolution for both axes; DpiToXY copies them
        /// into the per-axis values before sizes are converted.
        /// </summary>
        protected int m_scanDpi;
        protected int m_printDpi;
        /// <summary>
        /// Physical sizes in mils, thousandths of an inch: MilsToPixels multiplies them by dpi and
        /// divides by 1000.
        /// </summary>
        protected double m_moduleWidth;
        protected double m_moduleHeight;
        protected double m_quietZoneWidth;
        protected CBcEnums.EBcScannerType m_scannerType;
        protected Pribevio.BarcodeGenerator.EPrinterType m_printerType;
        protected CBcEnums.EBcPrintPrecomp m_printPrecomp;
        protected EPositionMode m_positionMode;
        protected EPositionMode m_positionMode1;
        protected EInfoMode m_infoMode;
        protected bool m_minimizeSize;

        /// <summary>
        /// Range 2 to 100 mils. Only the managed value changes; the pixel width follows on the next
        /// MilsToPixels.
        /// </summary>
        public double moduleWidth
        {
            get { return m_moduleWidth; }
            set
            {
                VerifyDouble(value, "moduleWidth", 2.0, 100.0);
                m_moduleWidth = value;
            }
        }

        /// <summary>
        /// Range 2 to 1000 mils, converted with the Y resolution in MilsToPixels.
        /// </summary>
        public double moduleHeight
        {
            get { return m_moduleHeight; }
            set
            {
                VerifyDouble(value, "moduleHeight", 2.0, 1000.0);
                m_moduleHeight = value;
            }
        }

        /// <summary>
        /// Range 0 to 200 mils; 0 converts to 0 pixels.
        /// </summary>
        public double quietZoneWidth
        {
            get
            {
                return m_quietZoneWidth;
            }
            set
            {
                VerifyDouble(value, "quietZoneWidth", 0, 200.0);
                m_quietZoneWidth = value;
            }
        }

        /// <summary>
        /// A byte flag in the native image. When set, MilsToPixels, PixelsToMils and PrintSizes
        /// swap the X and Y print resolutions, so widths use pr_resY and heights use pr_resX.
        /// </summary>
        public System.Boolean rotated
        {
            get { return (m_bcGen->rotate != 0); }
            set { m_bcGen->rotate = (byte)(value ? 1 : 0); }
        }

        /// <summary>
        /// Accepts 0 to 3; the cast keeps the number, so the stored native value equals the managed
        /// one as an int.
        /// </summary>
        public Pribevio.BarcodeGenerator.EScannerType scannerType
        {
            get
            {
                return (Pribevio.BarcodeGenerator.EScannerType)m_scannerType;
            }
            set
            {
                string s = "scannerType";
                if ((int)value < 0)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 0, (int)value));
                if ((int)value > 3)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3, (int)value));
 
                m_scannerType = (CBcEnums.EBcScannerType)value;
            }
        }

        public Pribevio.BarcodeGenerator.EPositionMode positionMode
        {
            get
            {
                return m_positionMode;
            }
            set
            {
                // Values 0 to 9 are accepted before the sequence check below.
                string s = "positionMode";
                if ((int)value < 0)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 0, (int)value));
                if ((int)value > 9)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 9, (int)value));

                // m_positionMode1 advances only along TopRight, TopLeft, BottomLeft, BottomRight,
                // the first step taken from the value 0; any value out of that order sets it to
                // Tight, and once it holds BottomRight later values leave it there. Setting
                // TopRight then TopLeft from 0 leaves TopLeft; setting TopLeft straight from 0
                // gives Tight.
                EPositionMode x = m_positionMode1;
                if (((int)x == 0 && value == EPositionMode.TopRight) ||
                    (x == EPositionMode.TopRight && value == EPositionMode.TopLeft) ||
                    (x == EPositionMode.TopLeft && value == EPositionMode.BottomLeft) ||
                    (x == EPositionMode.BottomLeft && value == EPositionMode.BottomRight))
                    m_positionMode1 = value;
                else if (x != EPositionMode.BottomRight)
                    m_positionMode1 = EPositionMode.Tight;

                m_positionMode = value;
            }
        }

        /// <summary>
        /// Bit flags; PrintSizes and PrintMaxSizes test SizeInPixels and SizeInMils in it.
        /// </summary>
        public Pribevio.BarcodeGenerator.EInfoMode infoMode
        {
            get { return m_infoMode; }
            set { m_infoMode = value; }
        }

        public Pribevio.BarcodeGenerator.EPrinterType printerType
        {
            get
            {
                return m_printerType;
            }
            set
            {
                string s = "printerType";
                if ((int)value < 0)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 0, (int)value));
                if ((int)value > 10000)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 10000, (int)value));

                // The named printer types map to fixed resolutions, and Unknown and PrinterPdf
                // both use 200 dpi. Any other value above 2 is taken as a resolution in dpi and
                // the type becomes Direct. printDpi checks that resolution, so a value such as
                // 5000 passes the 10000 limit here but throws there, before the type is stored.
                switch (value)
                {
                    case Pribevio.BarcodeGenerator.EPrinterType.Printer200Dpi:
                        m_printDpi = 200;
                        break;
                    case Pribevio.BarcodeGenerator.EPrinterType.Unknown:
                        m_printDpi = 200;
                        break;
                    case Pribevio.BarcodeGenerator.EPrinterType.PrinterPdf:
                        m_printDpi = 200;
                        break;
                    case Pribevio.BarcodeGenerator.EPrinterType.Printer150Dpi:
                        m_printDpi = 150;
                        break;
                    case Pribevio.BarcodeGenerator.EPrinterType.Printer300Dpi:
                        m_printDpi = 300;
                        break;
                    case Pribevio.BarcodeGenerator.EPrinterType.Printer600Dpi:
                        m_printDpi = 600;
                        break;
                    case Pribevio.BarcodeGenerator.EPrinterType.Printer1200Dpi:
                        m_printDpi = 1200;
                        break;
                    // A value of 2 or less that matches none of the cases above is stored as given
                    // and leaves m_printDpi as it was.
                    default:
                        if ((int)value > 2)
                        {
                            printDpi = (int)value;
                            value = Pribevio.BarcodeGenerator.EPrinterType.Direct;
                        }
                        break;
                }
                m_printerType = value;
            }
        }

        public Pribevio.BarcodeGenerator.EPrintPrecomp printPrecomp
        {
            get
            {
                return (Pribevio.BarcodeGenerator.EPrintPrecomp)m_printPrecomp;
            }
            // Range -3 to 3; MilsToPixels turns each step into a tenth of the module width and
            // keeps the sign.
            set
            {
                string s = "printPrecomp";
                if ((int)value < -3)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, -3, (int)value));
                if ((int)value > 3)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3, (int)value));

                m_printPrecomp = (CBcEnums.EBcPrintPrecomp)value;
            }
        }

        /// <summary>
        /// Single print resolution, 1 to 3200; it reaches the native image only when DpiToXY runs.
        /// </summary>
        public int printDpi
        {
            get { return m_printDpi; }
            set
            {
                string s = "printDpi";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 3200)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3200, value));

                m_printDpi = value;
            }
        }

        /// <summary>
        /// Scan resolution, 1 to 3200, copied to scanDpiX and scanDpiY by DpiToXY.
        /// </summary>
        public int scanDpi
        {
            get { return m_scanDpi; }
            set
            {
                string s = "scanDpi";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 3200)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3200, value));

                m_scanDpi = value;
            }
        }

        /// <summary>
        /// Converts the mil sizes to pixels at the current resolutions, then draws; calling
        /// CreateBarcodeDirect alone skips the conversion and uses whatever pixel values the native
        /// image already holds.
        /// </summary>
        virtual public Bitmap CreateBarcode(string data)
        {
            MilsToPixels(true);

            return CreateBarcodeDirect(data);
        }

        abstract public Bitmap CreateBarcodeDirect(string data);

        /// <summary>
        /// Applies the quick defaults, not faxed, with a fixed sample string as the data.
        /// </summary>
        virtual public int ConfigureDefault()
        {
            return ConfigureQuick("1234566789ABCDEFGHI", false);
        }

        abstract public int ConfigureToProcess(string data, double widthInch, double heightInch);

        abstract public int ConfigureQuick(string data, bool ToBeFaxed);

        /// <summary>
        /// Report text that PrintSizes and PrintMaxSizes append to; read-only from outside.
        /// </summary>
        public string info
        {
            get { return m_info; }
        }

        /// <summary>
        /// Pixel module width, 1 to 100, stored straight into the native image. MilsToPixels writes
        /// it too, so a mil width that comes out above 100 pixels throws there: 100 mils at 1200
        /// dpi gives 120.
        /// </summary>
        public int moduleWidthPix
        {
            get { return m_bcGen->mwidth; }
            set
            {
                string s = "moduleWidthPix";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 100)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 100, value));

                m_bcGen->mwidth = value;
            }
        }

        /// <summary>
        /// 1 to 1000 pixels in the native image; MilsToPixels throws through here when the
        /// converted height comes out larger.
        /// </summary>
        public int moduleHeightPix
        {
            get { return m_bcGen->mheight; }
            set
            {
                string s = "moduleHeightPix";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 1000)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 1000, value));

                m_bcGen->mheight = value;
            }
        }

        /// <summary>
        /// Writes the same width to all four sides and keeps a copy in m_quietZone, so any per-side
        /// values set elsewhere are overwritten.
        /// </summary>
        public int quietZonePix
        {
            get { return m_quietZone; }
            set
            {
                string s = "quietZonePix";
                if (value < 0)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 0, value));
                if (value > 200)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 200, value));

                m_quietZone = value;
                m_bcGen->qzone_bot = value;
                m_bcGen->qzone_top = value;
                m_bcGen->qzone_right = value;
                m_bcGen->qzone_left = value;
            }
        }

        /// <summary>
        /// Precompensation in pixels, -10 to 10; MilsToPixels sets X and Y to the same value.
        /// </summary>
        public int printPrecompX
        {
            get { return m_bcGen->preComp_X; }
            set
            {
                string s = "set_printPrecompX";
                if (value < -10)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, -10, value));
                if (value > 10)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 10, value));

                m_bcGen->preComp_X = value;
            }
        }

        public int printPrecompY
        {
            get { return m_bcGen->preComp_Y; }
            set
            {
                string s = "set_printPrecompY";
                if (value < -10)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, -10, value));
                if (value > 10)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 10, value));

                m_bcGen->preComp_Y = value;
            }
        }

        /// <summary>
        /// Per-axis print resolution in the native image, 1 to 3200; DpiToXY overwrites it from
        /// printDpi.
        /// </summary>
        public int printDpiX
        {
            get { return m_bcGen->pr_resX; }
            set
            {
                string s = "printDpiX";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 3200)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3200, value));

                m_bcGen->pr_resX = value;
            }
        }

        /// <summary>
        /// Y counterpart of printDpiX, also overwritten by DpiToXY.
        /// </summary>
        public int printDpiY
        {
            get { return m_bcGen->pr_resY; }
            set
            {
                string s = "printDpiY";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 3200)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3200, value));

                m_bcGen->pr_resY = value;
            }
        }

        public bool minimizeSize
        {
            get { return m_minimizeSize; }
            set { m_minimizeSize = value; }
        }

        /// <summary>
        /// Held only in managed fields; PixelsToMils copies scanDpiX back into scanDpi.
        /// </summary>
        public int scanDpiX
        {
            get { return m_scanDpiX; }
            set
            {
                string s = "scanDpiX";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 3200)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3200, value));

                m_scanDpiX = value;
            }
        }

        public int scanDpiY
        {
            get { return m_scanDpiY; }
            set
            {
                string s = "scanDpiY";
                if (value < 1)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", s, 1, value));
                if (value > 3200)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", s, 3200, value));

                m_scanDpiY = value;
            }
        }

        /// <summary>
        /// Turns the mil sizes into pixels in the native image; with useMils false it does nothing.
        /// It first pushes printDpi and scanDpi to the per-axis values, then rounds each size up:
        /// 20 mils at 200 dpi is 20*200/1000 = 4 pixels, and 15 mils at 300 dpi is 4.5, which
        /// becomes 5. Each result goes through a range-checked pixel setter, so an out-of-range
        /// size throws part way, after the earlier sizes are already written.
        /// </summary>
        protected void MilsToPixels(bool useMils)
        {
            if (useMils)
            {
                DpiToXY();

                BcGenImage* img = m_bcGen;
                int resY, resX, rX;
                double res;

                // With rotate set the X and Y resolutions swap, so width and quiet zone use
                // pr_resY and height uses pr_resX.
                if (img->rotate != 0)
                    resX = img->pr_resY;
                else
                    resX = img->pr_resX;

                res = resX;

                if (img->rotate != 0)
                    resY = img->pr_resX;
                else
                    resY = img->pr_resY;

                moduleWidthPix = (int)Math.Ceiling((m_moduleWidth * res) / 1000);
                moduleHeightPix = (int)Math.Ceiling((m_moduleHeight * resY) / 1000);
                // The quiet zone uses the width's resolution, res, not resY.
                quietZonePix = (int)Math.Ceiling((m_quietZoneWidth * res) / 1000);

                rX = m_bcGen->mwidth;
                Pribevio.BarcodeGenerator.EPrintPrecomp x = (Pribevio.BarcodeGenerator.EPrintPrecomp)m_printPrecomp;
                // Each precomp step is 10% of the module width, rounded up: step 2 with an 8 pixel
                // module gives ceil(2*80/100) = ceil(1.6) = 2, and step -3 with a 4 pixel module
                // gives ceil(1.2) = 2, applied as -2 by the sign below.
                int precomp = (int)Math.Ceiling(Math.Abs((int)x) * (rX * 10.0) / 100.0);
                // The precomp is capped one pixel below the module width, so a bar can never
                // shrink to zero, and at the 10 pixels that printPrecompX and printPrecompY take.
                // A 1 pixel module therefore always gets 0.
                precomp = Math.Min(Math.Min(m_bcGen->mwidth - 1, precomp), 10);

                // Both axes get the same signed value; a step of 0 gives a sign of 0 and so 0
                // pixels.
                printPrecompX = Math.Sign((int)x) * precomp;
                printPrecompY = Math.Sign((int)x) * precomp;
            }
        }

        /// <summary>
        /// Copies the single resolutions into the per-axis ones through their setters, so a value
        /// outside 1 to 3200 throws here.
        /// </summary>
        protected void DpiToXY()
        {
            printDpiX = m_printDpi;
            printDpiY = m_printDpi;
            scanDpiX = m_scanDpi;
            scanDpiY = m_scanDpi;
        }

        /// <summary>
        /// Inverse of MilsToPixels: reads the pixel sizes back as mils, checking each against the
        /// mil setters' range before storing it, so a failure leaves that field and the ones after
        /// it unchanged. 4 pixels at 200 dpi gives 4*1000/200 = 20 mils; 1 pixel at 600 dpi gives
        /// 1.67 mils, below 2, and throws.
        /// </summary>
        protected void PixelsToMils()
        {
            BcGenImage* img = m_bcGen;
            double res;

            int resY, resX;

            double tmp;

            if (img->rotate != 0)
                resX = img->pr_resY;
            else
                resX = img->pr_resX;

            res = resX;

            if (img->rotate != 0)
                resY = img->pr_resX;
            else
                resY = img->pr_resY;

            // mwidth * 1000 is integer arithmetic but is then divided by the double res, so the
            // result keeps its fraction.
            tmp = (m_bcGen->mwidth * 1000) / res;
            VerifyDouble(tmp, "moduleWidth", 2.0, 100.0);
            m_moduleWidth = tmp;

            tmp = (m_bcGen->mheight * 1000.0) / resY;
            VerifyDouble(tmp, "moduleHeight", 2.0, 1000.0);
            m_moduleHeight = tmp;

            tmp = (m_quietZone * 1000) / res;
            VerifyDouble(tmp, "quietZoneWidth", 0, 200.0);
            m_quietZoneWidth = tmp;

            // printDpi takes pr_resX as stored, without the rotation swap used for the sizes
            // above.
            printDpi = m_bcGen->pr_resX;
            scanDpi = m_scanDpiX;
        }

        /// <summary>
        /// Throws with the same message format as the property setters; a limit of 999999 turns
        /// that side of the check off.
        /// </summary>
        protected void VerifyInt(int val, string text, int dMin, int dMax)
        {
            if (dMin != 999999)
                if (val < dMin)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, dMin, val));

            if (dMax != 999999)
                if (val > dMax)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, dMax, val));   
        }

        /// <summary>
        /// Double version of VerifyInt with the same 999999 rule; NaN passes both checks because
        /// every comparison with it is false.
        /// </summary>
        protected void VerifyDouble(double val, string text, double dMin, double dMax)
        {
            if (dMin != 999999)
                if (val < dMin)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, dMin, val));

            if (dMax != 999999)
                if (val > dMax)
                    throw new Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, dMax, val));   
        }

        /// <summary>
        /// Appends a size report to m_info without clearing it: a Rotated line when rotation is on,
        /// then, if infoMode has SizeInMils or SizeInPixels, lines for module width, height
        /// labelled by sHeight, quiet zone and a nonzero precomp, then the character count and the
        /// symbol size. Mil figures are pixels*1000/dpi with the rotation swap, so a 4 pixel module
        /// at 200 dpi reads " Module Width = 20.00mil = 4pix @ 200dpi" when both flags are set.
        /// </summary>
        protected void PrintSizes(string sHeight, Bitmap bmp, int widthTight, int heightTight,
            string data, int comprLength)
        {
            // A flag counts only when all of its bits are set in m_infoMode.
            bool bShowPixels = ((int)this.m_infoMode & (int)Pribevio.BarcodeGenerator.EInfoMode.SizeInPixels) == (int)Pribevio.BarcodeGenerator.EInfoMode.SizeInPixels;

            bool bShowMils = ((int)this.m_infoMode & (int)Pribevio.BarcodeGenerator.EInfoMode.SizeInMils) == (int)Pribevio.BarcodeGenerator.EInfoMode.SizeInMils;

            bool bShowSize = bShowPixels || bShowMils;

            if (m_bcGen->rotate != 0)
            {
                m_info = m_info + " Rotated";

                m_info = m_info + System.Environment.NewLine;
            }

            if (bShowSize)
            {
                int mwidth, pr_resX, mheight, pr_resY, qzone_left;
                string tmp;

                BcGenImage *img = m_bcGen;
                if (img->rotate != 0)
                    pr_resX = img->pr_resY;
                else
                    pr_resX = img->pr_resX;

                mwidth = img->mwidth;

                tmp = string.Format(" Module Width{0}{1}", bShowMils == true ? string.Format(" = {0:0.00}mil", mwidth * 1000.0 / pr_resX) : "", bShowPixels == true ? string.Format(" = {0}pix @ {1}dpi", mwidth, pr_resX) : "");

                m_info = m_info + tmp;

                m_info = m_info + System.Environment.NewLine;

                img = m_bcGen;
                if (img->rotate != 0)
                    pr_resY = img->pr_resX;
                else
                    pr_resY = img->pr_resY;

                mheight = img->mheight;

                tmp = string.Format(" {0}{1}{2}", sHeight, bShowMils == true ? string.Format(" = {0:0.00}mil", mheight * 1000.0 / pr_resY) : "", bShowPixels == true ? string.Format(" = {0}pix @ {1}dpi", mheight, pr_resY) : "");

                m_info = m_info + tmp;

                m_info = m_info + System.Environment.NewLine;

                img = m_bcGen;
                if (img->rotate != 0)
                    pr_resX = img->pr_resY;
                else
                    pr_resX = img->pr_resX;

                qzone_left = m_quietZone;

                tmp = string.Format(" Quiet Zone{0}{1}", bShowMils == true ? string.Format(" = {0:0.00}mil", qzone_left * 1000.0 / pr_resX) : "", bShowPixels == true ? string.Format(" = {0}pix @ {1}dpi", qzone_left, pr_resX) : "");

                m_info = m_info + tmp;

                m_info = m_info + System.Environment.NewLine;

                img = m_bcGen;
                if (img->rotate != 0)
                    pr_resX = img->pr_resY;
                else
                    pr_resX = img->pr_resX;

                int precomp = m_bcGen->preComp_X;

                // Only preComp_X is reported, and its line is left out when it is 0.
                if (precomp != 0)
                {
                    tmp = string.Format(" Print Precomp{0}{1}", bShowMils == true ? string.Format(" = {0:0.00}mil", precomp * 1000.0 / pr_resX) : "", bShowPixels == true ? string.Format(" = {0}pix @ {1}dpi", precomp, pr_resX) : "");

                    m_info = m_info + tmp;

                    m_info = m_info + System.Environment.NewLine;
                }
            }

            string str = string.Format(" Characters = {0}", data.Length);

            m_info = m_info + str;

            // Compressed is shown only for a positive comprLength, so 0 means no compression
            // figure.
            if (comprLength > 0)
            {
                str = string.Format("  Compressed = {0}", comprLength);

                m_info = m_info + str;
            }

            m_info = m_info + System.Environment.NewLine;

            // Inches are the tight pixel size over the bitmap's own resolution, so 400 pixels at
            // 200 dpi gives 2.00in; this last line gets no trailing newline.
            str = string.Format(" Symbol Size = {0:0.00}in x {1:0.00}in", widthTight / (double)bmp.HorizontalResolution, heightTight / (double)bmp.VerticalResolution);

            m_info = m_info + str;

            if (bShowPixels)
            {
                str = string.Format(" = {0}pix x {1}pix", widthTight, heightTight);

                m_info = m_info + str;
            }
        }

        /// <summary>
        /// Appends an estimate of capacity and the full bitmap size to m_info. The compressed
        /// estimate scales nLastGood by the observed ratio with integer division: 100 characters
        /// compressed to 40 with nLastGood 200 gives 100*200/40 = 500.
        /// </summary>
        protected void PrintMaxSizes(Bitmap bmp, string data, int comprLength, int nLastGood)
        {
            bool bShowPixels = ((int)this.m_infoMode & (int)Pribevio.BarcodeGenerator.EInfoMode.SizeInPixels) == (int)Pribevio.BarcodeGenerator.EInfoMode.SizeInPixels;

            // The character lines are skipped when nLastGood is 0 or less.
            if (nLastGood > 0)
            {
                string str;

                str = string.Format(" Estimated max characters = {0}", nLastGood);
                m_info = m_info + str;

                if (comprLength > 0)
                {
                    str = string.Format("  Compressed = {0}", (data.Length * nLastGood) / comprLength);
                    m_info = m_info + str;
                }

                m_info = m_info + System.Environment.NewLine;
            }

            double height, width;

            height = bmp.Height;
            width = bmp.Width;

            string tmp;

            // Uses the whole bitmap, where PrintSizes uses the tight size.
            tmp = string.Format(" Maximum WxH = {0:0.00}in x {1:0.00}in", width / bmp.HorizontalResolution, height / bmp.VerticalResolution);
            m_info = m_info + tmp;

            if (bShowPixels)
            {
                tmp = string.Format(" = {0}pix x {1}pix", bmp.Width, bmp.Height);
                m_info = m_info + tmp;
            }
        }

        protected void InitErrors()
        {
        }

        /// <summary>
        /// Throws at once, so the first error ends the caller's work and nothing is collected.
        /// </summary>
        protected void AddError(string s)
        {
            throw new Exception(s);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Native cleanup runs on both paths, an explicit Dispose and the finalizer.
            Destructor();
        }
   }


    /// <summary>
    /// 1D barcodes: owns a native encoder object holding the symbology settings and the last
    /// symbology used, and encodes through ZXing.Net writers.
    /// </summary>
    [Serializable]
    unsafe public class Barcodes1D : BarcodesBase
    {
        private bool m_printSymbolText;
        /// <summary>
        /// Created in the constructor and freed by Destructor, which sets it to null; symbology,
        /// optChecksum, lastSymbology, ConfigureQuick and Encode dereference it without a null
        /// check.
        /// </summary>
        private BCEncoderImpl* m_bcEnc;

        public Barcodes1D()
        {
            m_bcEnc = null;

            // A raw block from Native.@new, built in place by BCEncoderImplConstructor. If the
            // constructor throws, bAlloced stays false and the finally frees the block; a null
            // allocation leaves m_bcEnc null without an exception.
            BCEncoderImpl* tmp = (BCEncoderImpl*)Native.@new(1096);
            bool bAlloced = false;
            try
            {
                m_bcEnc = tmp != null ? Native.BCEncoderImplConstructor(tmp) : null;
                bAlloced = true;
            }
            finally
            {
                if (bAlloced == false)
                    Native.delete(tmp);
            }

            m_printSymbolText = false;
            m_info = "";
        }

        /// <summary>
        /// Runs the native destructor before freeing the memory, then nulls the pointer so a second
        /// call does nothing.
        /// </summary>
        private void Destructor()
        {
            BCEncoderImpl* tmp = m_bcEnc;
            if (tmp != null)
            {
                Native.BCEncoderImplDestructor(tmp);
                Native.delete(tmp);
            }

            m_bcEnc = null;
        }

        /// <summary>
        /// Stored as an int with no range check; a number with no matching case makes Encode return
        /// 0 through EncodeBars.
        /// </summary>
        public Pribevio.BarcodeGenerator.EBarcodeSymbology symbology
        {
            get { return (Pribevio.BarcodeGenerator.EBarcodeSymbology)m_bcEnc->symbology; }
            set { m_bcEnc->symbology = (int)value; }
        }

        /// <summary>
        /// EncodeBars reads it only for Code 39.
        /// </summary>
        public bool optChecksum
        {
            get { return m_bcEnc->optChecksum != 0; }
            set { m_bcEnc->optChecksum = (byte)(value ? 1 : 0); }
        }

        public bool printSymbolText
        {
            get { return m_printSymbolText; }
            set { m_printSymbolText = value; }
        }

        /// <summary>
        /// Resets every size and device setting to fixed defaults and then configures for data: 20
        /// mil modules, no quiet zone, printer Unknown at 200 dpi, no precomp, text printed and
        /// Code 128. ToBeFaxed only picks the scanner type. Most fields are written directly after
        /// Verify calls on the constants, so the printerType setter's mapping is bypassed, while
        /// scannerType goes through its setter.
        /// </summary>
        public override int ConfigureQuick(string data, bool ToBeFaxed)
        {
            VerifyDouble(20, "moduleWidth", 2.0, 100.0);
            m_moduleWidth = 20;

            VerifyDouble(20, "moduleHeight", 2.0, 1000.0);
            m_moduleHeight = 20;

            VerifyDouble(0, "quietZoneWidth", 0, 200);
            m_quietZoneWidth = 0;

            VerifyInt((int)Pribevio.BarcodeGenerator.EPrinterType.Unknown, "printerType", 0, 10000);
            m_printerType = Pribevio.BarcodeGenerator.EPrinterType.Unknown;

            VerifyInt(200, "printDpi", 1, 3200);
            m_printDpi = 200;

            Pribevio.BarcodeGenerator.EScannerType x;
            if (ToBeFaxed == false)
                x = Pribevio.BarcodeGenerator.EScannerType.Unknown;
            else
                x = Pribevio.BarcodeGenerator.EScannerType.FaxStd;

            scannerType = x;

            VerifyInt(0, "printPrecomp", -3, 3);
            m_printPrecomp = CBcEnums.EBcPrintPrecomp.None;

            m_printSymbolText = true;

            m_bcEnc->symbology = (int)Pribevio.BarcodeGenerator.EBarcodeSymbology.Code128;

            return ConfigureToProcess(data, -99999, -99999);
        }

        /// <summary>
        /// Symbology picked by the last non-test Encode that produced bars: the setting itself for
        /// a fixed symbology, the winner for Smallest1D; it is left unchanged when nothing could
        /// encode.
        /// </summary>
        public Pribevio.BarcodeGenerator.EBarcodeSymbology lastSymbology
        {
            get { return (Pribevio.BarcodeGenerator.EBarcodeSymbology)m_bcEnc->lastSymbology; }
        }

        /// <summary>
        /// The bars of one symbology from ZXing.Net, with Code 39's modulo-43 check character
        /// when optChecksum is set; null when the symbology can't hold the data.
        /// </summary>
        private bool[] EncodeBars(string data, Pribevio.BarcodeGenerator.EBarcodeSymbology symbology)
        {
            try
            {
                switch (symbology)
                {
                    case Pribevio.BarcodeGenerator.EBarcodeSymbology.Code128:
                        return new ZXing.OneD.Code128Writer().encode(data);
                    case Pribevio.BarcodeGenerator.EBarcodeSymbology.Code93:
                        return new ZXing.OneD.Code93Writer().encode(data);
                    case Pribevio.BarcodeGenerator.EBarcodeSymbology.Code39:
                        if (m_bcEnc->optChecksum != 0)
                        {
                            // Position in this string is each character's Code 39 value, 0 to 42.
                            const string alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
                            int sum = 0;
                            foreach (char c in data)
                            {
                                // Lowercase and every other character outside the 43 throw, and
                                // the catch below keeps the message.
                                if (alphabet.IndexOf(c) < 0)
                                    throw new Exception("Code 39 has no check character for '" + c + "'.");
                                sum += alphabet.IndexOf(c);
                            }
                            // The check character is the value sum mod 43: "AB" sums 10 + 11 = 21
                            // and appends 'L'.
                            data = data + alphabet[sum % 43];
                        }
                        return new ZXing.OneD.Code39Writer().encode(data);
                }
                // Symbologies without a case fall through to here.
                m_encodeError = "Unknown symbology " + (int)symbology + ".";
            }
            catch (Exception ex)
            {
                // Writer errors, such as content a symbology can't hold, end up here with their
                // message kept.
                m_encodeError = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Smallest1D takes the narrowest of Code 128, Code 39 and Code 93 that holds the data;
        /// lastSymbology tells which one was taken.
        /// </summary>
        protected override int Encode(string data, bool test)
        {
            string bytes = GetBytes(data);
            Pribevio.BarcodeGenerator.EBarcodeSymbology symbology = (Pribevio.BarcodeGenerator.EBarcodeSymbology)m_bcEnc->symbology;
            // A fixed symbology is tried alone; Smallest1D expands to three tries.
            Pribevio.BarcodeGenerator.EBarcodeSymbology[] tries = { symbology };
            if (symbology == Pribevio.BarcodeGenerator.EBarcodeSymbology.Smallest1D)
                tries = new Pribevio.BarcodeGenerator.EBarcodeSymbology[] { Pribevio.BarcodeGenerator.EBarcodeSymbology.Code128, Pribevio.BarcodeGenerator.EBarcodeSymbology.Code39, Pribevio.BarcodeGenerator.EBarcodeSymbology.Code93 };

            bool[] best = null;
            foreach (Pribevio.BarcodeGenerator.EBarcodeSymbology tryOne in tries)
            {
                bool[] bars = EncodeBars(bytes, tryOne);
                // The strict < keeps the earlier symbology on a tie, so at equal width Code 128
                // wins over Code 39 and Code 39 over Code 93.
                if (bars != null && (best == null || bars.Length < best.Length))
                {
                    best = bars;
                    // A test run never changes lastSymbology.
                    if (!test)
                        m_bcEnc->lastSymbology = (int)tryOne;
                }
            }
            // No symbology could encode the data; m_encodeError holds the message of the last one
            // that failed.
            if (best == null)
                return 0;

            // The bars become a one-row module grid, the form KeepModules takes.
            bool[,] modules = new bool[1, best.Length];
            for (int i = 0; i < best.Length; i++)
                modules[0, i] = best[i];
            return KeepModules(modules, test);
        }

        /// <summary>
        /// Draws at the current pixel sizes; the data is passed as text only when printSymbolText
        /// is set, and null otherwise.
        /// </summary>
        public override Bitmap CreateBarcodeDirect(string data)
        {
            return CreateSymbol(data, EBcCompression.ComprNone, "Bar Height", false, m_printSymbolText ? data : null, null);
        }

        /// <summary>
        /// Same text rule as CreateBarcodeDirect, with the target size in inches.
        /// </summary>
        public override int ConfigureToProcess(string data, double widthInch, double heightInch)
        {
            return ProcessSymbol(data, EBcCompression.ComprNone, widthInch, heightInch, false, m_printSymbolText ? data : null);
        }

        /// <summary>
        /// Frees the encoder first; the finally block makes sure base.Dispose still runs if that
        /// throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                Destructor();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

    };
}
