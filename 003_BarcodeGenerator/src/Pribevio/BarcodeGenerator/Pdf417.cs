/*
 * PDF417 symbol class that owns a native encoder. It uses the same padded binary-search capacity
 * estimate as DataMatrix, capped at 2711 characters instead.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Pribevio.BarcodeGenerator
{
	public partial class Pdf417 : BarcodesBase
	{
		private unsafe CiBcEncPdf* m_bcEnc;

		private EPdfSizeMode m_sizeMode;

		private int m_symbols;

		public unsafe Pdf417()
		{
			this.m_bcEnc = null;
			// Allocates a 1216-byte native block, which is freed and the exception rethrown if the
			// native constructor throws. The size mode defaults to fixed rows and columns.
			CiBcEncPdf* ptr = (CiBcEncPdf*)Native.@new(1216uL);
			CiBcEncPdf* encoder;
			try
			{
				if (ptr != null)
				{
					encoder = Native.CiBcEncPdf_CiBcEncPdf(ptr);
				}
				else
				{
					encoder = null;
				}
			}
			catch
			{
				Native.delete((void*)ptr);
				throw;
			}
			this.m_bcEnc = encoder;
			this.m_sizeMode = EPdfSizeMode.FixedRowsAndCols;
			this.m_info = "";
		}

		public EPdfSizeMode sizeMode
		{
			get
			{
				return this.m_sizeMode;
			}
			set
			{
				this.m_sizeMode = value;
			}
		}

		private int GetMaximumCapacity(string data)
		{
			string text = data;
			int length = data.Length;
			System.Random random = new System.Random(1);
			if (length == 0)
			{
				// Nothing to pad with, so no estimate.
				return 0;
			}
			// Length 10 adds 2702 characters drawn from data, giving 2712, and the search then
			// narrows between 10 and 2711.
			int padCount = 2711 - length;
			if (0 <= padCount)
			{
				for (int i = padCount + 1; i > 0; i--)
				{
					int index = random.Next(0, length);
					text += data.Substring(index, 1);
				}
			}
			int low = length;
			int high = 2711;
			// Returns the largest tested prefix length that encoded, or data.Length if none of the
			// tested prefixes did.
			do
			{
				int mid = (high + low) / 2;
				if (this.Encode(text.Substring(0, mid), true) <= 0)
				{
					high = mid;
				}
				else
				{
					low = mid;
				}
			}
			while (high - low > 1);
			return low;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// An explicit Dispose and the finalizer both release the encoder, then the base.
			try
			{
				this.ReleaseEncoder();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
