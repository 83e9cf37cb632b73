/*
 * Makes DataMatrix symbols through ZXing.Net on top of BarcodesBase, which supplies CreateSymbol
 * and ProcessSymbol. Encode builds the module matrix and hands it to KeepModules. With
 * OneSymFixedSize it pins the symbol size from s_sizes. GetMaximumCapacity estimates the longest
 * input that still encodes, by a binary search over Encode, and is passed to CreateSymbol.
 * ConfigureQuick sets module, quiet-zone, printer and precompensation values to fixed defaults,
 * then calls ConfigureToProcess.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;

namespace Pribevio.BarcodeGenerator {
    /// <summary>
    /// Holds the encoding options apart from the generator; here that is only compression.
    /// </summary>
    public class CiBcEncDM {
        public EBcCompression compression;
    }
    public class DataMatrix : BarcodesBase {
        
        private  CiBcEncDM m_bcEnc;
        
        private  EDmSizeMode m_sizeMode;

        private EDmSize m_size;
        
        private int m_symbolCount ;
        private int m_symbolGap ;
        private int m_symbolsPerRow ;
        
        int m_symbols;
        
        public DataMatrix() : base() {
            m_bcEnc = null;
            m_bcEnc=new CiBcEncDM();
            m_symbolCount=1;
            m_symbolGap=4;
            m_symbolsPerRow=4;
            m_sizeMode=EDmSizeMode.OneSymFixedSize;
            m_size = EDmSize.Dm144x144;
            m_info = "";
            return;
        }
        
        private void dtor()  {
            m_bcEnc = null;
            return;
        }
        
        public EDmSizeMode sizeMode {
            get { return m_sizeMode;}
            set { m_sizeMode = value;}
        }

        public EDmSize size {
            get { return m_size;}
            set { m_size = value;}
        }
        
        public EBcCompression compression {
            get { return m_bcEnc.compression;}
            set { m_bcEnc.compression = value; }
        }

        /// <summary>
        /// Each Verify call gets, with its bounds, the same constant that is then stored. Width and
        /// height of -99999 go on to ProcessSymbol. ToBeFaxed only switches the scanner type.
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
            scannerType = ToBeFaxed ? EScannerType.FaxStd : EScannerType.Unknown;
            m_bcEnc.compression=EBcCompression.ComprNone;
            VerifyInt(0, "printPrecomp", -3, 3);
            m_printPrecomp = CBcEnums.EBcPrintPrecomp.None;
            
            return ConfigureToProcess(data, -99999, -99999);
        }

        // rows by columns of each EDmSize, in its order
        static readonly int[,] s_sizes = {
            {10,10}, {12,12}, {14,14}, {16,16}, {18,18}, {20,20}, {22,22}, {24,24}, {26,26},
            {32,32}, {36,36}, {40,40}, {44,44}, {48,48}, {52,52}, {64,64}, {72,72}, {80,80},
            {88,88}, {96,96}, {104,104}, {120,120}, {132,132}, {144,144},
            {8,18}, {8,32}, {12,26}, {12,36}, {16,36}, {16,48}
        };

        /// <summary>
        /// The DataMatrix modules from ZXing.Net: exactly size with OneSymFixedSize, else the
        /// smallest symbol that holds the data.
        /// </summary>
        protected override int Encode(string data, bool test)  {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            if (m_sizeMode == EDmSizeMode.OneSymFixedSize) {
                // Dimension takes width then height, so the column count goes first. Dm144x144
                // picks {144,144}; a rectangular {8,18} entry gives width 18 and height 8. Setting
                // MIN and MAX to the same value pins the symbol to that one size.
                Dimension dim = new Dimension(s_sizes[(int)m_size, 1], s_sizes[(int)m_size, 0]);
                hints[EncodeHintType.MIN_SIZE] = dim;
                hints[EncodeHintType.MAX_SIZE] = dim;
            }
            try {
                // Any encoder exception is stored in m_encodeError and reported as 0, which
                // GetMaximumCapacity treats as not fitting.
                BitMatrix m = new DataMatrixWriter().encode(GetBytes(data), BarcodeFormat.DATA_MATRIX, 0, 0, hints);
                // DataMatrix symbols are never turned, so KeepModules gets false.
                return KeepModules(m, false, test);
            } catch (Exception ex) {
                m_encodeError = ex.Message;
                return 0;
            }
        }

        public override Bitmap CreateBarcodeDirect(string data)  {
            return CreateSymbol(data, m_bcEnc.compression, "Module Height", true, null, GetMaximumCapacity);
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
            // Seed 1 makes the padding, and so the estimate, the same on every call with the same
            // data.
            Random random = new Random(1);
            // Same padding as in Pdf417, to a length above 3117. An empty input has nothing to pad
            // with, and gives no estimate.
            if (num == 0) {
                return 0;
            }
            // Appends 3118 - num characters, so the text is 3118 long when num is at most 3117.
            // Ten input characters get 3108 more.
            for (diff = 3117 - num; 0 <= diff; --diff) {
                rnum = random.Next(0, num);
                text = text + data.Substring(rnum, 1);
            }
            // minimum is assumed to encode and maximum to fail, without either being tried. Each
            // step halves the gap, and the longest length found to encode is returned. With num 10
            // the first probe is (3117 + 10) / 2 = 1563.
            minimum = num;
            maximum = 3117;
            do {
                i = (maximum + minimum) / 2;
                if (Encode(text.Substring(0, i), true) <= 0) {
                    maximum = i;
                } else {
                    minimum = i;
                }
            } while (maximum - minimum > 1);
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
