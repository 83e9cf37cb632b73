using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using Pribevio.Compression;

namespace Pribevio.BarcodeGenerator
{
    /// <summary>
    /// The generator half of BarcodesBase: the native settings it owns, and the drawing of the
    /// module pattern that each symbology's Encode leaves in m_modules.
    /// </summary>
    unsafe abstract public partial class BarcodesBase
    {
        // rows by columns of modules, dark where true
        protected bool[,] m_modules;
        // why the last Encode failed
        protected string m_encodeError = "";

        protected BarcodesBase()
        {
            m_bcGen = (BcGenImage*)Native.@new((uint)sizeof(BcGenImage));
            // 20 mil modules printed and scanned at 200 dpi
            m_moduleWidth = 20;
            m_moduleHeight = 20;
            m_printDpi = 200;
            m_scanDpi = 200;
            m_scanDpiX = 200;
            m_scanDpiY = 200;
            m_bcGen->pr_resX = 200;
            m_bcGen->pr_resY = 200;
            m_bcGen->mwidth = 4;
            m_bcGen->mheight = 4;
        }

        ~BarcodesBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Frees the native memory at once; the finalizer then has nothing left to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Destructor()
        {
            if (m_bcGen != null)
                Native.delete(m_bcGen);
            m_bcGen = null;
        }

        /// <summary>
        /// Positive when the data fits the symbol as configured, 0 when it does not. Unless test is
        /// set, the modules are kept in m_modules for drawing.
        /// </summary>
        protected abstract int Encode(string data, bool test);

        /// <summary>
        /// The data's bytes as the encoders take them, one char a byte: from GetCharArray, a byte a
        /// char, or UTF-16 with its signature when a char is 256 or more.
        /// </summary>
        protected static string GetBytes(string data)
        {
            int lng;
            byte* p = Utility.GetCharArray(data, &lng);
            try
            {
                char[] chars = new char[lng];
                for (int i = 0; i < lng; i++)
                    chars[i] = (char)p[i];
                return new string(chars);
            }
            finally
            {
                Native.delete(p);
            }
        }

        /// <summary>
        /// The data as the compression asks: ComprType1 packs it as StringCompression does
        /// (Deflate), ComprSmallestSymbol takes the shorter of packed and plain. comprLength is
        /// the packed length, 0 without compression.
        /// </summary>
        protected static string Pack(string data, EBcCompression compression, out int comprLength)
        {
            comprLength = 0;
            if (compression == EBcCompression.ComprNone)
                return data;

            string packed;
            StringCompression.CompressString(data, out packed, CompressionAlgorithm.Deflate);
            comprLength = packed.Length;
            if (compression == EBcCompression.ComprSmallestSymbol && data.Length <= packed.Length)
                return data;
            return packed;
        }

        /// <summary>
        /// Draws m_modules: each module mwidth by mheight pixels inside the quiet zones, each dark
        /// run widened or narrowed by the precomp within the symbol's size, the text under a 1D
        /// symbol, then turned 90 degrees when rotate is set. Black on white at pr_resX by pr_resY.
        /// </summary>
        protected Bitmap DrawModules(bool twoD, string text)
        {
            BcGenImage* img = m_bcGen;
            int rows = m_modules.GetLength(0), cols = m_modules.GetLength(1);
            int symW = cols * img->mwidth, symH = rows * img->mheight;

            Font font = null;
            int textH = 0;
            if (text != null)
            {
                font = new Font(FontFamily.GenericSansSerif, Math.Max(8, img->mwidth * 6), GraphicsUnit.Pixel);
                textH = (int)Math.Ceiling(font.GetHeight());
            }

            int w = img->qzone_left + symW + img->qzone_right;
            int h = img->qzone_top + symH + textH + img->qzone_bot;
            int[] px = new int[w * h];
            for (int i = 0; i < px.Length; i++)
                px[i] = -1;

            bool[] line = new bool[symW];
            for (int r = 0; r < rows; r++)
            {
                for (int x = 0; x < symW; x++)
                    line[x] = m_modules[r, x / img->mwidth];
                line = Precomp(line, img->preComp_X);
                for (int y = 0; y < img->mheight; y++)
                    for (int x = 0; x < symW; x++)
                        if (line[x])
                            px[(img->qzone_top + r * img->mheight + y) * w + img->qzone_left + x] = unchecked((int)0xFF000000);
            }

            if (twoD && img->preComp_Y != 0)
            {
                bool[] col = new bool[symH];
                for (int x = 0; x < symW; x++)
                {
                    int at = img->qzone_top * w + img->qzone_left + x;
                    for (int y = 0; y < symH; y++)
                        col[y] = px[at + y * w] != -1;
                    bool[] done = Precomp(col, img->preComp_Y);
                    for (int y = 0; y < symH; y++)
                        px[at + y * w] = done[y] ? unchecked((int)0xFF000000) : -1;
                }
            }

            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < h; y++)
                Marshal.Copy(px, y * w, data.Scan0 + y * data.Stride, w);
            bmp.UnlockBits(data);

            if (font != null)
            {
                using (Graphics gr = Graphics.FromImage(bmp))
                using (StringFormat sf = new StringFormat())
                {
                    sf.Alignment = StringAlignment.Center;
                    gr.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    gr.DrawString(text, font, Brushes.Black, new RectangleF(img->qzone_left, img->qzone_top + symH, symW, textH), sf);
                }
                font.Dispose();
            }

            if (img->rotate != 0)
                bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
            bmp.SetResolution(img->pr_resX, img->pr_resY);
            return bmp;
        }

        /// <summary>
        /// Each dark run of the line grows (amount > 0) or shrinks (amount < 0) by amount pixels,
        /// half on each side, and stays within the line.
        /// </summary>
        static bool[] Precomp(bool[] line, int amount)
        {
            if (amount == 0)
                return line;
            bool[] done = new bool[line.Length];
            int start = 0;
            while (start < line.Length)
            {
                if (!line[start])
                {
                    start++;
                    continue;
                }
                int end = start;
                while (end < line.Length && line[end])
                    end++;
                int from = Math.Max(0, start - amount / 2);
                int to = Math.Min(line.Length, end + amount - amount / 2);
                for (int x = from; x < to; x++)
                    done[x] = true;
                start = end;
            }
            return done;
        }

        /// <summary>
        /// Draws the data, packed as compression asks, with the pixel values as they stand and
        /// fills m_info anew; with MaxCapacityRandom in infoMode also the capacity that
        /// maxCapacity estimates.
        /// </summary>
        protected Bitmap CreateSymbol(string data, EBcCompression compression, string sHeight, bool twoD, string text, Func<string, int> maxCapacity)
        {
            int comprLength;
            if (Encode(Pack(data, compression, out comprLength), false) <= 0)
                AddError("The data can not be encoded with these settings: " + m_encodeError);
            Bitmap bmp = DrawModules(twoD, text);
            int qzX = m_bcGen->rotate != 0 ? m_bcGen->qzone_top + m_bcGen->qzone_bot : m_bcGen->qzone_left + m_bcGen->qzone_right;
            int qzY = m_bcGen->rotate != 0 ? m_bcGen->qzone_left + m_bcGen->qzone_right : m_bcGen->qzone_top + m_bcGen->qzone_bot;
            m_info = "";
            PrintSizes(sHeight, bmp, bmp.Width - qzX, bmp.Height - qzY, data, comprLength);
            if (maxCapacity != null && (m_infoMode & EInfoMode.MaxCapacityRandom) != 0)
            {
                m_info = m_info + System.Environment.NewLine;
                PrintMaxSizes(bmp, data, comprLength, maxCapacity(data));
            }
            return bmp;
        }

        /// <summary>
        /// Pixel values from the settings in mils, then 1 when the data, packed as compression
        /// asks, can be drawn and fits in the size in inches (-99999 leaves a side free), else 0.
        /// </summary>
        protected int ProcessSymbol(string data, EBcCompression compression, double widthInch, double heightInch, bool twoD, string text)
        {
            int comprLength;
            MilsToPixels(true);
            if (Encode(Pack(data, compression, out comprLength), false) <= 0)
                return 0;
            Bitmap bmp = DrawModules(twoD, text);
            if (widthInch != -99999 && bmp.Width / bmp.HorizontalResolution > widthInch)
                return 0;
            if (heightInch != -99999 && bmp.Height / bmp.VerticalResolution > heightInch)
                return 0;
            return 1;
        }

        /// <summary>
        /// Keeps a writer's modules in m_modules; returns the number of module columns.
        /// </summary>
        protected int KeepModules(bool[,] modules, bool test)
        {
            if (!test)
                m_modules = modules;
            return modules.GetLength(1);
        }

        /// <summary>
        /// Keeps a 2D writer's matrix, one pixel a module, as modules; turned undoes a quarter
        /// turn of the writer's.
        /// </summary>
        protected int KeepModules(ZXing.Common.BitMatrix m, bool turned, bool test)
        {
            int rows = turned ? m.Width : m.Height;
            int cols = turned ? m.Height : m.Width;
            bool[,] modules = new bool[rows, cols];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    modules[r, c] = turned ? m[rows - 1 - r, c] : m[c, r];
            return KeepModules(modules, test);
        }
    }
}
