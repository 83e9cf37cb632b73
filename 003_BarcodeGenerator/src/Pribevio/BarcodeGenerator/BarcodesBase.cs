/*
 * Shared base for the symbol classes. It holds print and scan resolution, module and quiet-zone
 * sizes, printer, scanner, precompensation and position settings, and the accumulated info text.
 * Most setters reject out-of-range values by throwing System.Exception with the same message
 * format that VerifyInt and VerifyDouble use. Subclasses supply the encoding through
 * ConfigureQuick, ConfigureToProcess and CreateBarcodeDirect. Dispose releases the native
 * generator through ReleaseGenerator.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Pribevio.BarcodeGenerator
{
	[Serializable]
	public abstract partial class BarcodesBase
	{
		/// <summary>
		/// One static Mutex, shared by every instance of every subclass in the process.
		/// </summary>
		protected static Mutex SyncLock = new Mutex();

		protected int m_quietZone;

		protected string m_info;

		protected unsafe BcGenImage* m_bcGen;

		protected int m_scanDpiY;

		protected int m_scanDpiX;

		protected int m_scanDpi;

		protected int m_printDpi;

		protected double m_moduleWidth;

		protected double m_moduleHeight;

		protected double m_quietZoneWidth;

		protected CBcEnums.EBcScannerType m_scannerType;

		protected EPrinterType m_printerType;

		protected CBcEnums.EBcPrintPrecomp m_printPrecomp;

		protected EPositionMode m_positionMode;

		protected EPositionMode m_positionMode1;

		protected EInfoMode m_infoMode;

		protected bool m_minimizeSize;

		public double moduleWidth
		{
			get
			{
				return this.m_moduleWidth;
			}
			set
			{
				// Accepts 2.0 to 100.0 inclusive. When the check throws, the field keeps its old
				// value.
				this.VerifyDouble(value, "moduleWidth", 2.0, 100.0);
				this.m_moduleWidth = value;
			}
		}

		public double moduleHeight
		{
			get
			{
				return this.m_moduleHeight;
			}
			set
			{
				this.VerifyDouble(value, "moduleHeight", 2.0, 1000.0);
				this.m_moduleHeight = value;
			}
		}

		public double quietZoneWidth
		{
			get
			{
				return this.m_quietZoneWidth;
			}
			set
			{
				this.VerifyDouble(value, "quietZoneWidth", 0.0, 200.0);
				this.m_quietZoneWidth = value;
			}
		}

		public EScannerType scannerType
		{
			get
			{
				// The public EScannerType is cast directly to and from the internal
				// CBcEnums.EBcScannerType, so the two enums' numeric values must line up. Only 0
				// to 3 are accepted.
				return (EScannerType)this.m_scannerType;
			}
			set
			{
				string text = "scannerType";
				if ((int)value < 0)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, 0, (int)value));
				}
				if ((int)value > 3)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 3, (int)value));
				}
				this.m_scannerType = (CBcEnums.EBcScannerType)value;
			}
		}

		public EPositionMode positionMode
		{
			get
			{
				return this.m_positionMode;
			}
			set
			{
				string text = "positionMode";
				if ((int)value < 0)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, 0, (int)value));
				}
				if ((int)value > 9)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 9, (int)value));
				}
				// m_positionMode1 advances one step per assignment along the sequence 0, TopRight,
				// TopLeft, BottomLeft, BottomRight. Any other assignment resets it to Tight,
				// except once it has reached BottomRight, where it stays. m_positionMode always
				// takes the new value.
				EPositionMode positionMode = this.m_positionMode1;
				if ((int)positionMode == 0 && value == EPositionMode.TopRight)
				{
					this.m_positionMode1 = value;
				}
				else if (positionMode == EPositionMode.TopRight && value == EPositionMode.TopLeft)
				{
					this.m_positionMode1 = value;
				}
				else if (positionMode == EPositionMode.TopLeft && value == EPositionMode.BottomLeft)
				{
					this.m_positionMode1 = value;
				}
				else if (positionMode == EPositionMode.BottomLeft && value == EPositionMode.BottomRight)
				{
					this.m_positionMode1 = value;
				}
				else if (positionMode != EPositionMode.BottomRight)
				{
					this.m_positionMode1 = EPositionMode.Tight;
				}
				this.m_positionMode = value;
			}
		}

		public EInfoMode infoMode
		{
			get
			{
				return this.m_infoMode;
			}
			set
			{
				this.m_infoMode = value;
			}
		}

		public EPrinterType printerType
		{
			get
			{
				return this.m_printerType;
			}
			set
			{
				string text = "printerType";
				if ((int)value < 0)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, 0, (int)value));
				}
				if ((int)value > 10000)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 10000, (int)value));
				}
				// Named printer types map to a fixed printDpi, and Unknown and PrinterPdf both use
				// 200.
				switch (value)
				{
				case EPrinterType.Unknown:
				case EPrinterType.PrinterPdf:
				case EPrinterType.Printer200Dpi:
					this.m_printDpi = 200;
					break;
				case EPrinterType.Printer150Dpi:
					this.m_printDpi = 150;
					break;
				case EPrinterType.Printer300Dpi:
					this.m_printDpi = 300;
					break;
				case EPrinterType.Printer600Dpi:
					this.m_printDpi = 600;
					break;
				case EPrinterType.Printer1200Dpi:
					this.m_printDpi = 1200;
					break;
				default:
					// Other values above 2 are taken as a raw resolution: 400 sets printDpi to 400
					// and stores the type as Direct. Values of 2 or less that match no case keep
					// the current printDpi.
					if ((int)value > 2)
					{
						// Goes through the property setter, so a value above 3200 throws before
						// m_printerType is assigned.
						this.printDpi = (int)value;
						value = EPrinterType.Direct;
					}
					break;
				}
				this.m_printerType = value;
			}
		}

		public EPrintPrecomp printPrecomp
		{
			get
			{
				return (EPrintPrecomp)this.m_printPrecomp;
			}
			set
			{
				string text = "printPrecomp";
				// Accepts -3 to 3, and the public value is cast directly to the internal enum, as
				// with scannerType.
				if ((int)value < -3)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, -3, (int)value));
				}
				if ((int)value > 3)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 3, (int)value));
				}
				this.m_printPrecomp = (CBcEnums.EBcPrintPrecomp)value;
			}
		}

		public int printDpi
		{
			get
			{
				return this.m_printDpi;
			}
			set
			{
				string text = "printDpi";
				if (value < 1)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, 1, value));
				}
				if (value > 3200)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 3200, value));
				}
				this.m_printDpi = value;
			}
		}

		public int scanDpi
		{
			get
			{
				return this.m_scanDpi;
			}
			set
			{
				string text = "scanDpi";
				if (value < 1)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, 1, value));
				}
				if (value > 3200)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 3200, value));
				}
				this.m_scanDpi = value;
			}
		}

		public virtual System.Drawing.Bitmap CreateBarcode(string data)
		{
			// CreateBarcodeDirect called on its own leaves out this MilsToPixels(true) step.
			this.MilsToPixels(true);
			return this.CreateBarcodeDirect(data);
		}

		public abstract System.Drawing.Bitmap CreateBarcodeDirect(string data);

		public virtual int ConfigureDefault()
		{
			// Uses a fixed 19-character sample string with ToBeFaxed false, and returns whatever
			// the subclass's ConfigureQuick returns.
			return this.ConfigureQuick("1234566789ABCDEFGHI", false);
		}

		public abstract int ConfigureToProcess(string data, double widthInch, double heightInch);

		public abstract int ConfigureQuick(string data, bool ToBeFaxed);

		public string info
		{
			get
			{
				return this.m_info;
			}
		}

		public int quietZonePix
		{
			get
			{
				return this.m_quietZone;
			}
			set
			{
				// Stored without a range check, unlike the DPI setters.
				this.m_quietZone = value;
			}
		}

		public bool minimizeSize
		{
			get
			{
				return this.m_minimizeSize;
			}
			set
			{
				this.m_minimizeSize = value;
			}
		}

		public int scanDpiX
		{
			get
			{
				return this.m_scanDpiX;
			}
			set
			{
				string text = "scanDpiX";
				if (value < 1)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, 1, value));
				}
				if (value > 3200)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 3200, value));
				}
				this.m_scanDpiX = value;
			}
		}

		public int scanDpiY
		{
			get
			{
				return this.m_scanDpiY;
			}
			set
			{
				string text = "scanDpiY";
				if (value < 1)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, 1, value));
				}
				if (value > 3200)
				{
					throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, 3200, value));
				}
				this.m_scanDpiY = value;
			}
		}

		protected void DpiToXY()
		{
			// Assigns through the property setters. If m_scanDpi is outside 1 to 3200, the scan
			// setters throw after the print values have already been assigned.
			this.printDpiX = this.m_printDpi;
			this.printDpiY = this.m_printDpi;
			this.scanDpiX = this.m_scanDpi;
			this.scanDpiY = this.m_scanDpi;
		}

		/// <summary>
		/// 999999 works as a sentinel that turns a bound off: VerifyInt(5, "x", 999999, 3) checks
		/// only the maximum, and it throws because 5 &gt; 3.
		/// </summary>
		protected void VerifyInt(int val, string text, int dMin, int dMax)
		{
			if (dMin != 999999 && val < dMin)
			{
				throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, dMin, val));
			}
			if (dMax != 999999 && val > dMax)
			{
				throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, dMax, val));
			}
		}

		protected void VerifyDouble(double val, string text, double dMin, double dMax)
		{
			if (dMin != 999999.0 && val < dMin)
			{
				throw new System.Exception(string.Format("Invalid value of '{0}'.  Min Limit={1}.  Value={2}", text, dMin, val));
			}
			if (dMax != 999999.0 && val > dMax)
			{
				throw new System.Exception(string.Format("Invalid value of '{0}'.  Max Limit={1}.  Value={2}", text, dMax, val));
			}
		}

		protected void PrintMaxSizes(System.Drawing.Bitmap bmp, string data, int comprLength, int nLastGood)
		{
			// Pixel sizes are added only when the SizeInPixels flag is set in m_infoMode. The text
			// is appended to m_info, and this method never clears it.
			bool showPixels = ((this.m_infoMode & EInfoMode.SizeInPixels) == EInfoMode.SizeInPixels) ? true : false;
			if (nLastGood > 0)
			{
				string str = string.Format(" Estimated max characters = {0}", nLastGood);
				this.m_info += str;
				if (comprLength > 0)
				{
					// Scales the estimate by the compression ratio. With 10 data characters
					// compressing to 8 and nLastGood of 500, integer arithmetic gives 10*500/8 =
					// 625.
					str = string.Format("  Compressed = {0}", data.Length * nLastGood / comprLength);
					this.m_info += str;
				}
				this.m_info += System.Environment.NewLine;
			}
			double height = bmp.Height;
			double width = bmp.Width;
			// Converts pixels to inches with the bitmap's own resolution, so 600 pixels wide at
			// 200 dpi reads 3.00in.
			string sizeText = string.Format(" Maximum WxH = {0:0.00}in x {1:0.00}in", width / bmp.HorizontalResolution, height / bmp.VerticalResolution);
			this.m_info += sizeText;
			if (showPixels)
			{
				sizeText = string.Format(" = {0}pix x {1}pix", bmp.Width, bmp.Height);
				this.m_info += sizeText;
			}
		}

		protected void InitErrors()
		{
		}

		protected void AddError(string s)
		{
			// Never returns, because it always throws the message as System.Exception.
			throw new System.Exception(s);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Native resources are freed on both paths, an explicit Dispose and the finalizer.
			this.ReleaseGenerator();
		}
	}
}
