/*
 * Data Matrix symbol class that owns a native encoder for its whole lifetime. It estimates how
 * many characters fit by binary search over Encode. The constructor allocates and constructs the
 * encoder and sets the symbol defaults, and Dispose destroys the encoder before the base releases
 * the generator.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Pribevio.BarcodeGenerator
{
	public partial class DataMatrix : BarcodesBase
	{
		private unsafe CiBcEncDM* m_bcEnc;

		private EDmSizeMode m_sizeMode;

		private EDmSize m_size;

		private int m_symbolCount;

		private int m_symbolGap;

		private int m_symbolsPerRow;

		private int m_symbols;

		public unsafe DataMatrix()
		{
			this.m_bcEnc = null;
			// Allocates a 1248-byte native block, which is freed and the exception rethrown if the
			// native constructor throws.
			CiBcEncDM* ptr = (CiBcEncDM*)Native.@new(1248uL);
			CiBcEncDM* encoder;
			try
			{
				if (ptr != null)
				{
					encoder = Native.CiBcEncDM_CiBcEncDM(ptr);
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
			// Defaults are one symbol, a gap of 4, four symbols per row, and the fixed 144x144
			// size.
			this.m_symbolCount = 1;
			this.m_symbolGap = 4;
			this.m_symbolsPerRow = 4;
			this.m_sizeMode = EDmSizeMode.OneSymFixedSize;
			this.m_size = EDmSize.Dm144x144;
			this.m_info = "";
		}

		private unsafe void ReleaseEncoder()
		{
			CiBcEncDM* bcEnc = this.m_bcEnc;
			if (bcEnc != null)
			{
				CiBcEncDM* ptr = bcEnc;
				Native.CiBcEncDM_Destruct(ptr);
				Native.delete((void*)ptr);
			}
			this.m_bcEnc = null;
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

		public EDmSizeMode sizeMode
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

		public EDmSize size
		{
			get
			{
				return this.m_size;
			}
			set
			{
				this.m_size = value;
			}
		}

		private int GetMaximumCapacity(string data)
		{
			string text = data;
			int length = data.Length;
			// Seed 1 makes the padding, and so the estimate, come out the same every time for the
			// same input.
			System.Random random = new System.Random(1);
			if (length == 0)
			{
				// Nothing to pad with, so no estimate.
				return 0;
			}
			// Pads with characters drawn from data itself so that every prefix up to 3117
			// characters exists. For example, length 10 adds 3108 characters, giving 3118.
			int padCount = 3117 - length;
			if (0 <= padCount)
			{
				for (int i = padCount + 1; i > 0; i--)
				{
					int index = random.Next(0, length);
					text += data.Substring(index, 1);
				}
			}
			int low = length;
			int high = 3117;
			// Binary search for the longest prefix that Encode(..., true) accepts with a positive
			// result. low starts at data.Length without being tested, so the result is never below
			// that length. Data longer than 3117 characters gets no padding, and the loop stops
			// after one pass.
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
	}
}
