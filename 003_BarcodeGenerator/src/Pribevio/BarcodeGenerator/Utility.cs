/*
 * Static helpers that read the OX and OY position values from a barcode text spec as doubles. It
 * also turns a Bitmap into a DIB through a temporary GDI handle, and FreeDib releases that DIB.
 */
using System.Drawing;

namespace Pribevio.BarcodeGenerator
{
	public class Utility
	{
		internal static double GetPosition(string sEnc, string code)
		{
			try
			{
				string text = sEnc.Trim();
				string directText = CiBarcodeTextSpec.ExtractDirectX(sEnc);
				if (directText != "")
				{
					text = directText;
				}
				CiBarcodeTextSpec textSpec = new CiBarcodeTextSpec(text);
				string dictValue;
				try
				{
					dictValue = textSpec.getDictValue(code);
					if (dictValue.Length <= 0)
					{
						return 0.0;
					}
					double position = System.Convert.ToDouble(dictValue);
					return position;
				}
				finally
				{
					if (textSpec != null)
					{
						((System.IDisposable)textSpec).Dispose();
					}
				}
			}
			catch (System.Exception)
			{
				return 0.0;
			}
		}

		public static double GetXPosition(string sEnc)
		{
			return Utility.GetPosition(sEnc, "OX");
		}

		public static double GetYPosition(string sEnc)
		{
			return Utility.GetPosition(sEnc, "OY");
		}

		/// <summary>
		/// Releases a DIB from BitmapToDib with GlobalFree, and ignores null.
		/// </summary>
		internal unsafe static void FreeDib(void* hDib)
		{
			if (hDib != null)
			{
				Native.GlobalFree(hDib);
			}
		}

		internal unsafe static void* BitmapToDib(System.Drawing.Bitmap bmp)
		{
			void* ptr = null;
			void* result;
			try
			{
				// GetHbitmap creates a GDI object the caller owns. The finally block deletes it
				// once BitmapToDIB has returned, and also when it throws.
				ptr = (void*)((int)bmp.GetHbitmap());
				if (ptr == null)
				{
					result = null;
				}
				else
				{
					result = Native.BitmapToDIB((HBITMAP__*)ptr, bmp.HorizontalResolution, bmp.VerticalResolution);
				}
			}
			finally
			{
				if (ptr != null)
				{
					Native.DeleteObject(ptr);
				}
			}
			return result;
		}
	}
}
