/*
 * Parses a '|'-separated configuration string and routes each entry to one of three symbol objects
 * (Pdf417, DataMatrix or Barcodes1D), each created the first time it is needed. Configure trims
 * the parts and splices in any direct text that CiBarcodeTextSpec.ExtractDirectX finds in a part.
 * It then splits the result again and hands each piece to ConfigurePair. ConfigurePair reads key
 * codes from a CiBarcodeTextSpec, chooses the active symbol from the SY key, and copies only the
 * keys that are present onto that symbol. The active type is kept in m_bcType between pieces, so a
 * later piece without SY keeps configuring the last chosen symbol.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Pribevio.BarcodeGenerator
{
	/// <summary>
	/// Holds at most one instance of each symbol kind, and later Configure calls reuse the instance
	/// that already exists.
	/// </summary>
	public class Barcode
	{
		private Pdf417 m_Pdf417;

		private DataMatrix m_DataMatrix;

		private Barcodes1D m_Barcodes1D;

		/// <summary>
		/// Set by the most recent recognised SY code, and holds the enum's zero value until a pair
		/// sets it.
		/// </summary>
		private EBarcodeType m_bcType;

		public Barcode()
		{
			this.m_Pdf417 = null;
			this.m_DataMatrix = null;
			this.m_Barcodes1D = null;
		}

		/// <summary>
		/// Only clears the references and does not call Dispose on the symbol objects.
		/// </summary>
		private void ReleaseBarcodes()
		{
			this.m_Pdf417 = null;
			this.m_DataMatrix = null;
			this.m_Barcodes1D = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				this.ReleaseBarcodes();
			}
		}

		/// <summary>
		/// Returns true whatever the pieces contain, because the ConfigurePair results are not
		/// checked. Example: " A | | B " with no direct text in either part builds "A|B|". The
		/// second split then yields "A", "B" and a trailing empty piece, and the empty piece is
		/// also passed to ConfigurePair.
		/// </summary>
		public bool Configure(string config)
		{
			string[] array = config.Trim().Split(new char[] { '|' });
			int i = 0;
			string text = "";
			while (i < array.Length)
			{
				string part = array[i];
				part = part.Trim();
				if (!(part == ""))
				{
					string directText = CiBarcodeTextSpec.ExtractDirectX(part);
					// A part with no direct text is kept and ended with '|'. Direct text is
					// appended with no separator, so it joins the next kept part: "A|" followed by
					// direct text "D" and part "B" gives "A|DB|".
					if (directText == "")
					{
						text = text + part + "|";
					}
					else
					{
						text += directText;
					}
				}
				i++;
			}
			array = text.Split(new char[] { '|' });
			for (int j = 0; j < array.Length; j++)
			{
				string pair = array[j];
				this.ConfigurePair(pair);
			}
			return true;
		}

		private void InitErrors()
		{
		}

		private void AddError(string s)
		{
			throw new System.Exception(s);
		}

		/// <summary>
		/// Returns true when an instance of the active type exists and its keys were applied. It
		/// returns false otherwise, for example after the XX code. Exceptions from the spec or from
		/// a property setter propagate after the spec is disposed.
		/// </summary>
		private bool ConfigurePair(string config)
		{
			CiBarcodeTextSpec textSpec = new CiBarcodeTextSpec(config);
			try
			{
				// An SY code other than PD, DM, 1D or XX, or a missing one, leaves m_bcType as it
				// was, so the pair configures the previously chosen symbol.
				string symbol = textSpec.getDictValue("SY");
				if (symbol == "PD")
				{
					if (this.m_Pdf417 == null)
					{
						this.m_Pdf417 = new Pdf417();
					}
					this.m_bcType = EBarcodeType.bcPdf417;
					// ConfigureDefault runs every time a pair names this symbol, before that
					// pair's own keys are applied below, so repeating SY re-applies defaults to
					// the existing instance.
					this.m_Pdf417.ConfigureDefault();
				}
				else if (symbol == "DM")
				{
					if (this.m_DataMatrix == null)
					{
						this.m_DataMatrix = new DataMatrix();
					}
					this.m_bcType = EBarcodeType.bcDataMatrix;
					this.m_DataMatrix.ConfigureDefault();
				}
				else if (symbol == "1D")
				{
					if (this.m_Barcodes1D == null)
					{
						this.m_Barcodes1D = new Barcodes1D();
					}
					this.m_bcType = EBarcodeType.bc1D;
					this.m_Barcodes1D.ConfigureDefault();
				}
				else if (symbol == "XX")
				{
					this.m_bcType = EBarcodeType.bcNone;
				}
				// Each key is read with a default but applied only when IsPresent reports it, so
				// absent keys leave the symbol's current setting untouched. The defaults matter
				// only in the fallbacks below.
				int dpiX = textSpec.getDictValueInt("DX", 200);
				bool hasDpiX = textSpec.IsPresent("DX");
				int dpiY = textSpec.getDictValueInt("DY", 200);
				bool hasDpiY = textSpec.IsPresent("DY");
				// DY falls back to DX: a DX of 300 with no DY sets both axes to 300.
				if (!hasDpiY && hasDpiX)
				{
					hasDpiY = true;
					dpiY = dpiX;
				}
				int moduleWidth = textSpec.getDictValueInt("MW", 0);
				bool hasModuleWidth = textSpec.IsPresent("MW");
				int moduleHeight = textSpec.getDictValueInt("MH", 0);
				bool hasModuleHeight = textSpec.IsPresent("MH");
				int quietZone = textSpec.getDictValueInt("QZ", 0);
				bool hasQuietZone = textSpec.IsPresent("QZ");
				int precompX = textSpec.getDictValueInt("AX", 0);
				bool hasPrecompX = textSpec.IsPresent("AX");
				int precompY = textSpec.getDictValueInt("AY", 0);
				bool hasPrecompY = textSpec.IsPresent("AY");
				// AY copies AX only when AX is non-zero. An AX of 0 with no AY leaves the Y
				// precompensation unapplied.
				if (!hasPrecompY && precompX != 0)
				{
					hasPrecompY = true;
					precompY = precompX;
				}
				bool rotated = (textSpec.getDictValueInt("RT", 0) != 0) ? true : false;
				bool hasRotated = textSpec.IsPresent("RT");
				int rows = textSpec.getDictValueInt("RW", 0);
				bool hasRows = textSpec.IsPresent("RW");
				int cols = textSpec.getDictValueInt("CL", 0);
				bool hasCols = textSpec.IsPresent("CL");
				int eccLevel = textSpec.getDictValueInt("EC", 0);
				bool hasEccLevel = textSpec.IsPresent("EC");
				bool truncated = (textSpec.getDictValueInt("TR", 0) != 0) ? true : false;
				bool hasTruncated = textSpec.IsPresent("TR");
				int size = textSpec.getDictValueInt("SZ", 0);
				bool hasSize = textSpec.IsPresent("SZ");
				int sizeMode = textSpec.getDictValueInt("SM", 0);
				bool hasSizeMode = textSpec.IsPresent("SM");
				textSpec.getDictValueInt("CP", 0);
				textSpec.IsPresent("CP");
				// TX and CS default to 1, so their flags are true unless the key gives 0. They are
				// applied only to 1D symbols.
				bool printText = (textSpec.getDictValueInt("TX", 1) != 0) ? true : false;
				bool hasPrintText = textSpec.IsPresent("TX");
				bool checksum = (textSpec.getDictValueInt("CS", 1) != 0) ? true : false;
				bool hasChecksum = textSpec.IsPresent("CS");
				int symbology = textSpec.getDictValueInt("TY", 0);
				bool hasSymbology = textSpec.IsPresent("TY");
				// Keys that do not belong to the active type are ignored, for example RW or EC on
				// a Data Matrix, or SZ on a PDF417.
				if (this.m_bcType == EBarcodeType.bcPdf417 && this.m_Pdf417 != null)
				{
					if (hasDpiX)
					{
						this.m_Pdf417.printDpiX = dpiX;
					}
					if (hasDpiY)
					{
						this.m_Pdf417.printDpiY = dpiY;
					}
					if (hasModuleHeight)
					{
						this.m_Pdf417.moduleHeightPix = moduleHeight;
					}
					if (hasModuleWidth)
					{
						this.m_Pdf417.moduleWidthPix = moduleWidth;
					}
					if (hasRotated)
					{
						this.m_Pdf417.rotated = rotated;
					}
					if (hasQuietZone)
					{
						this.m_Pdf417.quietZonePix = quietZone;
					}
					if (hasPrecompX)
					{
						this.m_Pdf417.printPrecompX = precompX;
					}
					if (hasPrecompY)
					{
						this.m_Pdf417.printPrecompY = precompY;
					}
					if (hasSizeMode)
					{
						this.m_Pdf417.sizeMode = (EPdfSizeMode)sizeMode;
					}
					if (hasRows)
					{
						this.m_Pdf417.rows = rows;
					}
					if (hasCols)
					{
						this.m_Pdf417.cols = cols;
					}
					if (hasEccLevel)
					{
						this.m_Pdf417.eccLevel = eccLevel;
					}
					if (hasTruncated)
					{
						this.m_Pdf417.truncated = truncated;
					}
					return true;
				}
				if (this.m_bcType == EBarcodeType.bcDataMatrix && this.m_DataMatrix != null)
				{
					if (hasDpiX)
					{
						this.m_DataMatrix.printDpiX = dpiX;
					}
					if (hasDpiY)
					{
						this.m_DataMatrix.printDpiY = dpiY;
					}
					if (hasModuleHeight)
					{
						this.m_DataMatrix.moduleHeightPix = moduleHeight;
					}
					if (hasModuleWidth)
					{
						this.m_DataMatrix.moduleWidthPix = moduleWidth;
					}
					if (hasRotated)
					{
						this.m_DataMatrix.rotated = rotated;
					}
					if (hasQuietZone)
					{
						this.m_DataMatrix.quietZonePix = quietZone;
					}
					if (hasPrecompX)
					{
						this.m_DataMatrix.printPrecompX = precompX;
					}
					if (hasPrecompY)
					{
						this.m_DataMatrix.printPrecompY = precompY;
					}
					if (hasSizeMode)
					{
						this.m_DataMatrix.sizeMode = (EDmSizeMode)sizeMode;
					}
					if (hasSize)
					{
						this.m_DataMatrix.size = (EDmSize)size;
					}
					return true;
				}
				if (this.m_bcType == EBarcodeType.bc1D && this.m_Barcodes1D != null)
				{
					if (hasDpiX)
					{
						this.m_Barcodes1D.printDpiX = dpiX;
					}
					if (hasDpiY)
					{
						this.m_Barcodes1D.printDpiY = dpiY;
					}
					if (hasModuleHeight)
					{
						this.m_Barcodes1D.moduleHeightPix = moduleHeight;
					}
					if (hasModuleWidth)
					{
						this.m_Barcodes1D.moduleWidthPix = moduleWidth;
					}
					if (hasRotated)
					{
						this.m_Barcodes1D.rotated = rotated;
					}
					if (hasQuietZone)
					{
						this.m_Barcodes1D.quietZonePix = quietZone;
					}
					if (hasPrecompX)
					{
						this.m_Barcodes1D.printPrecompX = precompX;
					}
					if (hasPrecompY)
					{
						this.m_Barcodes1D.printPrecompY = precompY;
					}
					if (hasPrintText)
					{
						this.m_Barcodes1D.printSymbolText = printText;
					}
					if (hasChecksum)
					{
						this.m_Barcodes1D.optChecksum = checksum;
					}
					if (hasSymbology)
					{
						this.m_Barcodes1D.symbology = (EBarcodeSymbology)symbology;
					}
					return true;
				}
			}
			finally
			{
				// Runs on every path, including the early returns and exceptions, so the spec is
				// always disposed.
				if (textSpec != null)
				{
					((System.IDisposable)textSpec).Dispose();
				}
			}
			return false;
		}
	}
}
