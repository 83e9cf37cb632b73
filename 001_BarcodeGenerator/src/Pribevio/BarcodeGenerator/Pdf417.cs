using System;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.PDF417.Internal;

namespace Pribevio.BarcodeGenerator {
    public class CiBcEncPdf {
        public EBcCompression compression;
        public int cols;
        public int rows;
        public int eccLevel;
        public sbyte truncated;
    }
    public partial class Pdf417 : BarcodesBase {
        
        private  CiBcEncPdf m_bcEnc;
        private  EPdfSizeMode m_sizeMode;
        int m_symbols ;

        public Pdf417()  {
            m_bcEnc = null;
            m_bcEnc=new CiBcEncPdf();
            m_sizeMode=EPdfSizeMode.FixedRowsAndCols;
            m_info = "";
            return;
        }
        
        public EPdfSizeMode sizeMode { 
            get { return m_sizeMode;}
            set { m_sizeMode = value;}
        }
        
        public EBcCompression compression { 
            get { return m_bcEnc.compression;}
            set { m_bcEnc.compression = value; }
        }

        public int cols { 
            get { return m_bcEnc.cols;}
            set { m_bcEnc.cols = value; }
        }
        
        public int rows { 
            get { return m_bcEnc.rows;}
            set { m_bcEnc.rows = value; }
        }
        
        public int eccLevel { 
            get { return m_bcEnc.eccLevel;}
            set { m_bcEnc.eccLevel = value; }
        }

        public bool truncated { 
            // A stored byte of 0 reads as false and any other value as true.
            get { return (m_bcEnc.truncated!=0) ? true : false; }
            set { int tmp = ((value!=false) ? 1 : 0); m_bcEnc.truncated=(sbyte)tmp;}
        }
        
        /// <summary>
        /// Resets the Pdf417-specific options to fixed defaults before ConfigureToProcess applies
        /// data. Each Verify call checks the default against its range before it is stored.
        /// </summary>
        public override int ConfigureQuick(string data, [MarshalAs(UnmanagedType.U1)] bool ToBeFaxed)  {
            VerifyDouble(20, "moduleWidth", 2, 100);
            m_moduleWidth = 20;
            VerifyDouble(20, "moduleHeight", 2, 1000);
            m_moduleHeight = 20;
            VerifyDouble(0, "quietZoneWidth", 0, 200);
            m_quietZoneWidth = 0;

            VerifyInt(0, "printerType", 0, 10000);
            m_printerType = EPrinterType.Unknown;
            VerifyInt(200, "printDpi", 1, 3200);
            m_printDpi = 200;
            // A fax target selects the FaxStd scanner type; otherwise Unknown.
            scannerType = ToBeFaxed ? EScannerType.FaxStd : EScannerType.Unknown;
            m_bcEnc.truncated=0;
            m_bcEnc.compression=EBcCompression.ComprNone;
            VerifyInt(0, "printPrecomp", -3, 3);
            m_printPrecomp = CBcEnums.EBcPrintPrecomp.None;
            
            // -99999 is passed for both sizes, as ConfigureToProcess expects from quick
            // configuration.
            return ConfigureToProcess(data, -99999, -99999);
        }

        private void dtor()  {
            m_bcEnc = null;
            return;
        }

        /// <summary>
        /// The PDF417 modules from ZXing.Net, one pixel a module and a row. sizeMode decides which
        /// of rows and cols stay as set; 0 leaves that one free.
        /// </summary>
        protected override int Encode(string data, bool test)  {
            int minCols = 1, maxCols = 30, minRows = 3, maxRows = 90;
            if (m_bcEnc.cols > 0 && m_sizeMode != EPdfSizeMode.FixedRows) {
                minCols = maxCols = m_bcEnc.cols;
            }
            if (m_bcEnc.rows > 0 && m_sizeMode != EPdfSizeMode.FixedCols) {
                minRows = maxRows = m_bcEnc.rows;
            }
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            hints[EncodeHintType.PDF417_DIMENSIONS] = new Dimensions(minCols, maxCols, minRows, maxRows);
            hints[EncodeHintType.ERROR_CORRECTION] = (PDF417ErrorCorrectionLevel)m_bcEnc.eccLevel;
            hints[EncodeHintType.PDF417_COMPACT] = m_bcEnc.truncated != 0;
            hints[EncodeHintType.MARGIN] = 0;
            hints[EncodeHintType.PDF417_ASPECT_RATIO] = 1;
            try {
                VerifyInt(m_bcEnc.eccLevel, "eccLevel", 0, 8);
                // ZXing takes only a column count whose own row count equals the fixed rows; with the
                // columns free each count is tried in turn, and the first that fits is padded to them.
                bool freeCols = minRows == maxRows && minCols != maxCols;
                BitMatrix m = null;
                for (int c = minCols; m == null; c++) {
                    if (freeCols) {
                        hints[EncodeHintType.PDF417_DIMENSIONS] = new Dimensions(c, c, minRows, maxRows);
                    }
                    try {
                        m = new PDF417Writer().encode(GetBytes(data), BarcodeFormat.PDF_417, 0, 0, hints);
                    } catch (WriterException) when (freeCols && c < maxCols) {
                    }
                }
                // Every row starts with a dark module; ZXing turns a symbol taller than wide on its
                // side, and it is turned back here.
                bool turned = false;
                for (int y = 0; y < m.Height; y++) {
                    turned |= !m[0, y];
                }
                return KeepModules(m, turned, test);
            } catch (Exception ex) {
                m_encodeError = ex.Message;
                return 0;
            }
        }

        public override Bitmap CreateBarcodeDirect(string data)  {
            return CreateSymbol(data, m_bcEnc.compression, "Row Height", true, null, GetMaximumCapacity);
        }

        public override int ConfigureToProcess(string data, double widthInch, double heightInch)  {
            return ProcessSymbol(data, m_bcEnc.compression, widthInch, heightInch, true, null);
        }

        int GetMaximumCapacity(string data)  {
            int diff;
            int rnum;
            int i, minimum, maximum;
            string text = data;
            int num = data.Length;
            // The fixed seed makes the padding, and so the result, repeatable for the same input.
            Random random = new Random(1);
            // Pads the text with characters drawn from the input itself until it is longer than
            // 2711, so every prefix tried in the search is available. Empty data has nothing to
            // pad with, and gives no estimate (0), which PrintMaxSizes leaves out.
            if (num == 0) {
                return 0;
            }
            for (diff = 2711 - num; 0 <= diff; --diff) {
                rnum = random.Next(0, num);
                text = text + data.Substring(rnum, 1);
            }
            minimum = num;
            maximum = 2711;
            // Binary search for the longest prefix that Encode accepts. Invariant: the prefix of
            // length minimum is taken as encodable, the one of length maximum is not. Example with
            // num 100: the first probe is (2711+100)/2 = 1405.
            do {
                i = (maximum + minimum) / 2;
                if (Encode(text.Substring(0, i), true) <= 0) {
                    maximum = i;
                } else {
                    minimum = i;
                }
            } while (maximum - minimum > 1);
            // Never below data.Length, even when data itself does not encode.
            return minimum;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)  {
            // An explicit Dispose and the finalizer both release state and chain to the base.
            try {
                dtor();
            }
            finally { 
                base.Dispose(disposing);
            }
            return;
        }
    }
}
