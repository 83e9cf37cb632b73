using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Pribevio.BarcodeGenerator;

/// <summary>
/// The native half of the library: unmanaged memory for the generator and encoder structs, and
/// the bitmap handle functions that Utility uses.
/// </summary>
unsafe internal class Native
{
    // set by ManagedWrapper.minitialize
    public static bool isInitialized;

    /// <summary>
    /// Zeroed unmanaged memory; release it with delete.
    /// </summary>
    public static void* @new(uint size)
    {
        IntPtr p = Marshal.AllocHGlobal((int)size);
        byte* b = (byte*)p;
        for (uint i = 0; i < size; i++)
            b[i] = 0;
        return (void*)p;
    }

    public static void delete(void* p)
    {
        if (p != null)
            Marshal.FreeHGlobal((IntPtr)p);
    }

    public static BCEncoderImpl* BCEncoderImplConstructor(BCEncoderImpl* _this)
    {
        _this->symbology = (int)EBarcodeSymbology.Code128;
        _this->optChecksum = 0;
        _this->lastSymbology = (int)EBarcodeSymbology.UnknowSymbology;
        return _this;
    }

    public static void BCEncoderImplDestructor(BCEncoderImpl* _this)
    {
        _this->symbology = (int)EBarcodeSymbology.UnknowSymbology;
    }

    public static void GlobalFree(void* hMem)
    {
        delete(hMem);
    }

    /// <summary>
    /// Releases a bitmap handle made by Bitmap.GetHbitmap: a GDI object on Windows, a GDI+ image
    /// under Mono.
    /// </summary>
    public static int DeleteObject(void* hObject)
    {
        if (Type.GetType("Mono.Runtime") != null)
            return GdipDisposeImage((IntPtr)hObject) == 0 ? 1 : 0;
        return DeleteObjectGdi((IntPtr)hObject) ? 1 : 0;
    }

    [DllImport("gdiplus.dll")]
    static extern int GdipDisposeImage(IntPtr image);

    [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    static extern bool DeleteObjectGdi(IntPtr hObject);

    /// <summary>
    /// A packed DIB of the bitmap: a BITMAPINFOHEADER and bottom-up 32-bit rows, with the given
    /// resolution in pixels per meter. Release it with GlobalFree.
    /// </summary>
    public static void* BitmapToDIB(HBITMAP__* hBmp, float resX, float resY)
    {
        using (Bitmap bmp = Image.FromHbitmap((IntPtr)hBmp))
        {
            int w = bmp.Width, h = bmp.Height;
            byte* dib = (byte*)@new((uint)(40 + w * h * 4));
            int* hdr = (int*)dib;
            hdr[0] = 40;
            hdr[1] = w;
            hdr[2] = h;
            *(short*)(dib + 12) = 1;
            *(short*)(dib + 14) = 32;
            hdr[5] = w * h * 4;
            hdr[6] = (int)Math.Round(resX / 0.0254);
            hdr[7] = (int)Math.Round(resY / 0.0254);

            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < h; y++)
                    Buffer.MemoryCopy((byte*)data.Scan0 + y * data.Stride, dib + 40 + (h - 1 - y) * w * 4, w * 4, w * 4);
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            return dib;
        }
    }
}

namespace Pribevio.BarcodeGenerator
{
    /// <summary>
    /// The generator's image settings, in pixels and dots per inch.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BcGenImage
    {
        public int mwidth;
        public int mheight;
        public int qzone_left;
        public int qzone_right;
        public int qzone_top;
        public int qzone_bot;
        public int preComp_X;
        public int preComp_Y;
        public int pr_resX;
        public int pr_resY;
        public byte rotate;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct BCEncoderImpl
    {
        public int symbology;
        public byte optChecksum;
        public int lastSymbology;
    }

    public struct HBITMAP__
    {
        public int unused;
    }

    public class CBcEnums
    {
        public enum EBcScannerType
        {
            Unknown = 0,
            ColorGS = 1,
            BW = 2,
            FaxStd = 3
        }

        public enum EBcPrintPrecomp
        {
            Lightest = -3,
            Lighter = -2,
            Light = -1,
            None = 0,
            Dark = 1,
            Darker = 2,
            Darkest = 3
        }
    }
}
