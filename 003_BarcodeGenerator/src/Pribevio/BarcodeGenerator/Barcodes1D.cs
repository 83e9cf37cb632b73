/*
 * Wraps a native 1D encoder that is allocated and constructed in the constructor and destroyed in
 * Dispose. It adds the printSymbolText option on top of BarcodesBase.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Pribevio.BarcodeGenerator
{
	[Serializable]
	public class Barcodes1D : BarcodesBase
	{
		private bool m_printSymbolText;

		private unsafe BCEncoderImpl* m_bcEnc;

		public unsafe Barcodes1D()
		{
			this.m_bcEnc = null;
			// Allocates 1104 bytes natively and runs the native constructor on them. If that
			// constructor throws, the block is freed and the exception is rethrown. A null
			// allocation leaves m_bcEnc null.
			BCEncoderImpl* ptr = (BCEncoderImpl*)Native.@new(1104uL);
			BCEncoderImpl* encoder;
			try
			{
				if (ptr != null)
				{
					encoder = Native.BCEncoderImpl_BCEncoderImpl(ptr);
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
			this.m_printSymbolText = false;
			this.m_info = "";
		}

		/// <summary>
		/// Destructs and then frees the encoder, and nulls the pointer so that a second call does
		/// nothing.
		/// </summary>
		private unsafe void ReleaseEncoder()
		{
			BCEncoderImpl* bcEnc = this.m_bcEnc;
			if (bcEnc != null)
			{
				BCEncoderImpl* ptr = bcEnc;
				Native.BCEncoderImpl_Destruct(ptr);
				Native.delete((void*)ptr);
			}
			this.m_bcEnc = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				this.ReleaseEncoder();
			}
			finally
			{
				// Runs in finally so the base generator is released even if releasing the encoder
				// throws.
				base.Dispose(disposing);
			}
		}

		public bool printSymbolText
		{
			get
			{
				return this.m_printSymbolText;
			}
			set
			{
				this.m_printSymbolText = value;
			}
		}
	}
}
