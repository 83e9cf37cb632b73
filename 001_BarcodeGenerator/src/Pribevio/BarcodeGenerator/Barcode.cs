/*
 * Turns a '|'-separated configuration into settings on one of three generators (PDF417, DataMatrix
 * or 1D), then draws data with the generator last chosen. Configure first replaces each part that
 * ExtractDirectX can decrypt with its plaintext. It then passes every resulting key-value pair on
 * its own to ConfigurePair. Each pair is parsed by a fresh CiBarcodeTextSpec, so a pair sees only
 * its own key. SY picks a generator and calls its ConfigureDefault, and every other key is written
 * to the generator chosen by an earlier SY. On a fresh Barcode, keys that come before any SY are
 * dropped.
 */
using System;

namespace Pribevio.BarcodeGenerator {
    public class Barcode  {

        Pdf417 m_Pdf417;
        DataMatrix m_DataMatrix;
        Barcodes1D m_Barcodes1D;
        /// <summary>
        /// Decides which generator CreateBarcode uses. Only an SY pair changes it.
        /// </summary>
        EBarcodeType m_bcType;

        public Barcode()  {
          m_Pdf417 = null;
          m_DataMatrix = null;
          m_Barcodes1D = null ;
          return;
        }
        
        private void dtor()  {
            m_Pdf417 = null;
            m_DataMatrix = null;
            m_Barcodes1D = null;
            return;
        }

        /// <summary>
        /// Always returns true; the result of ConfigurePair is ignored. Example: 'SY1D|DX300' gives
        /// parts 'SY1D' and 'DX300', neither decrypts, so expanded becomes 'SY1D|DX300|'. The
        /// trailing empty pair changes nothing. A part with the prefix but an invalid Base64
        /// payload makes Configure throw.
        /// </summary>
        public bool Configure(string config)  {
            string part;
            string tmpConfig;
            string expanded;
            string[] confpairs , parts;
            tmpConfig = config.Trim();
            expanded = "";
            char[] splitchar = {'|'};
            parts = tmpConfig.Split(splitchar);
            for(int i=0; i< parts.Length;i++){
                part = parts[i];
                part = part.Trim();
                if ( part==""){
                    continue;
                }
                string directText = CiBarcodeTextSpec.ExtractDirectX(part);
                // A decrypted part is appended without a trailing '|'. Its plaintext must
                // therefore end with its own separator, or it runs into the next part.
                if ( directText=="" ){
                    expanded = expanded + part + "|";
                }else{
                    expanded = expanded + directText;
                }
            }
            // Splitting again lets one decrypted part carry several pairs.
            confpairs = expanded.Split(splitchar);
            for (int i=0; i< confpairs.Length;i++) {
                string pair = confpairs[i];
                ConfigurePair(pair);
            }
            return true;
        }
        /// <summary>
        /// Draws the data with the symbology chosen by Configure, at the pixel values that
        /// Configure set.
        /// </summary>
        public System.Drawing.Bitmap CreateBarcode(string data)  {
            // Only the generator for m_bcType draws, even when earlier SY pairs built the others.
            if (m_bcType == EBarcodeType.bcPdf417 && m_Pdf417 != null) {
                return m_Pdf417.CreateBarcodeDirect(data);
            }
            if (m_bcType == EBarcodeType.bcDataMatrix && m_DataMatrix != null) {
                return m_DataMatrix.CreateBarcodeDirect(data);
            }
            if (m_bcType == EBarcodeType.bc1D && m_Barcodes1D != null) {
                return m_Barcodes1D.CreateBarcodeDirect(data);
            }
            // AddError throws, so with bcNone or no generator the caller gets an exception rather
            // than null.
            AddError("No barcode symbology is chosen.");
            return null;
        }

        private void InitErrors()  {
            // nicht benutzt
            return;
        }

        /// <summary>
        /// Errors are raised as a plain Exception that carries the message.
        /// </summary>
        private void AddError(string s)  {
            throw new Exception(s);
        }

        /// <summary>
        /// Returns false only when no generator matches m_bcType, for example on a fresh Barcode
        /// before any SY pair. Otherwise it returns true, even when the key was unknown and nothing
        /// changed.
        /// </summary>
        private bool ConfigurePair(string config)  {
            string p1_SY;
            int p2_DPIX;
            bool p2_FPIX;
            int p3_DPIY;
            bool p3_FPIY;
            int p4_QZ;
            bool p4_FQZ;
            int p5_AX;
            bool p6_FAX;
            bool p7_RT;
            bool p7_FRT;
            int p8_MW;
            bool p8_FMW;
            int p9_MH;
            bool p9_FMH;
            int p10_RW;
            bool p10_FRW;
            int p11_CL;
            bool p11_FCL;
            int p12_EC;
            bool p12_FEC;
            int p13_TR;
            bool p13_FTR;
            int p14_SZ;
            bool p14_FSZ;
            int p15_SM;
            bool p15_FSM;
            int p17_TX;
            bool p18_FTX;
            int p19_CS;
            bool p20_FCS;
            int p21_TY;
            bool p22_FTY;
            int p23_AY;
            bool p24_FAY;
            
            // The spec holds at most one key here, because Configure has already split the text on
            // '|'.
            CiBarcodeTextSpec spec = new CiBarcodeTextSpec(config);
            try {
                p1_SY = spec.getDictValue("SY");
                // An existing generator is reused, and ConfigureDefault runs on every SY pair,
                // even a repeated SY for the same type. An SY value other than these four leaves
                // m_bcType unchanged.
                if (p1_SY == "PD"){
                   if (m_Pdf417 == null) {
                       m_Pdf417 = new Pdf417();
                   }
                   m_bcType = EBarcodeType.bcPdf417;
                   m_Pdf417.ConfigureDefault();
                } else  if (p1_SY == "DM"){
                   if (m_DataMatrix == null) {
                       m_DataMatrix = new DataMatrix();
                   }
                   m_bcType = EBarcodeType.bcDataMatrix;
                   m_DataMatrix.ConfigureDefault();
                } else if (p1_SY == "1D"){
                   if (m_Barcodes1D == null) {
                       m_Barcodes1D = new Barcodes1D();
                   }
                   m_bcType = EBarcodeType.bc1D;
                   m_Barcodes1D.ConfigureDefault();
                } else if (p1_SY == "XX") {
                   m_bcType =  EBarcodeType.bcNone ;
                }
                // A present value that is not all digits still counts as present and writes the
                // default: 'DXabc' stores 200.
                p2_DPIX = spec.getDictValueInt("DX", 200);
                p2_FPIX = spec.IsPresent("DX");
                p3_DPIY = spec.getDictValueInt("DY", 200);
                p3_FPIY = spec.IsPresent("DY");
                // Because every pair is parsed alone, 'DX300' also sets DY to 300, so a different
                // DY must come after DX. 'DX300|DY600' gives 300 by 600, while 'DY600|DX300' gives
                // 300 by 300.
                if (p3_FPIY == false && p2_FPIX)
                {
                    p3_FPIY = true;
                    p3_DPIY = p2_DPIX;

                }
                p4_QZ = spec.getDictValueInt("QZ", 0);
                p4_FQZ = spec.IsPresent("QZ");
                p5_AX = spec.getDictValueInt("AX", 0);
                p6_FAX = spec.IsPresent("AX");
                p23_AY = spec.getDictValueInt("AY", 0);
                p24_FAY = spec.IsPresent("AY");
                // AY copies AX only when AX is nonzero, not merely present: 'AX2' also sets AY to
                // 2, while 'AX0' leaves AY as it was.
                if (p24_FAY == false && p5_AX != 0)
                {
                    p24_FAY = true;
                    p23_AY = p5_AX;
                }
                p8_MW = spec.getDictValueInt("MW", 0);
                p8_FMW = spec.IsPresent("MW");
        
                p9_MH = spec.getDictValueInt("MH", 0);
                p9_FMH = spec.IsPresent("MH");
                // RT, TX and CS are flags, and any nonzero number means true. A non-numeric value
                // falls back to the default: false for RT, true for TX and CS.
                p7_RT = (spec.getDictValueInt("RT",0)==0)?false:true;
                p7_FRT = spec.IsPresent("RT");
                p10_RW = spec.getDictValueInt("RW", 0);
                p10_FRW = spec.IsPresent("RW");
                p11_CL = spec.getDictValueInt("CL", 0);
                p11_FCL = spec.IsPresent("CL");
                p12_EC = spec.getDictValueInt("EC", 0);
                p12_FEC = spec.IsPresent("EC");
                p13_TR = spec.getDictValueInt("TR", 0);
                p13_FTR = spec.IsPresent("TR");
                p14_SZ = spec.getDictValueInt("SZ", 0);
                p14_FSZ = spec.IsPresent("SZ");
                p15_SM = spec.getDictValueInt("SM", 0);
                p15_FSM = spec.IsPresent("SM");
                p17_TX = (spec.getDictValueInt("TX",1)==0)?0:1;
                p18_FTX = spec.IsPresent("TX");
                p19_CS = (spec.getDictValueInt("CS",1)==0)?0:1;
                p20_FCS = spec.IsPresent("CS");
                p21_TY = spec.getDictValueInt("TY", 0);
                p22_FTY = spec.IsPresent("TY");
                // Each setting is written only when its key was present, so earlier values survive
                // pairs that do not name them. RW, CL, EC and TR reach only the PDF417 generator.
                if (m_bcType == EBarcodeType.bcPdf417 && m_Pdf417 != null)
                {
                    if (p2_FPIX)
                    {
                        m_Pdf417.printDpiX = p2_DPIX;
                    }
                    if (p3_FPIY)
                    {
                        m_Pdf417.printDpiY = p3_DPIY;
                    }
                    if (p9_FMH)
                    {
                        m_Pdf417.moduleHeightPix = p9_MH;
                    }
                    if (p8_FMW)
                    {
                        m_Pdf417.moduleWidthPix = p8_MW;
                    }
                    if (p7_FRT)
                    {
                        m_Pdf417.rotated = p7_RT;
                    }
                    if (p4_FQZ)
                    {
                        m_Pdf417.quietZonePix = p4_QZ;
                    }
                    if (p6_FAX)
                    {
                        m_Pdf417.printPrecompX =p5_AX;
                    }
                    if (p24_FAY)
                    {
                        m_Pdf417.printPrecompY = p23_AY;
                    }
                    if (p15_FSM)
                    {
                        // The number is cast to EPdfSizeMode without a range check.
                        m_Pdf417.sizeMode = (EPdfSizeMode)p15_SM;
                    }
                    if (p10_FRW)
                    {
                        m_Pdf417.rows = p10_RW;
                    }
                    if (p11_FCL)
                    {
                        m_Pdf417.cols = p11_CL;
                    }
                    if (p12_FEC)
                    {
                        m_Pdf417.eccLevel = p12_EC;
                    }
                    if (p13_FTR)
                    {
                        m_Pdf417.truncated = p13_TR!=0;
                    }
                    return true;
                }
                // SZ reaches only the DataMatrix generator, cast to EDmSize, whose values index
                // DataMatrix's size table.
                if (m_bcType == EBarcodeType.bcDataMatrix && m_DataMatrix != null)
                {
                    if (p2_FPIX)
                    {
                        m_DataMatrix.printDpiX = p2_DPIX;
                    }
                    if (p3_FPIY)
                    {
                        m_DataMatrix.printDpiY = p3_DPIY;
                    }
                    if (p9_FMH)
                    {
                        m_DataMatrix.moduleHeightPix = p9_MH;
                    }
                    if (p8_FMW)
                    {
                        m_DataMatrix.moduleWidthPix = p8_MW;
                    }
                    if (p7_FRT)
                    {
                        m_DataMatrix.rotated = p7_RT;
                    }
                    if (p4_FQZ)
                    {
                        m_DataMatrix.quietZonePix = p4_QZ;
                    }
                    if (p6_FAX)
                    {
                        m_DataMatrix.printPrecompX = p5_AX;
                    }
                    if (p24_FAY)
                    {
                        m_DataMatrix.printPrecompY = p23_AY;
                    }
                    if (p15_FSM)
                    {
                        m_DataMatrix.sizeMode = (EDmSizeMode)p15_SM;
                    }
                    if (p14_FSZ)
                    {
                        m_DataMatrix.size = (EDmSize)p14_SZ;
                    }
                    return true;
                }
                // TX, CS and TY reach only the 1D generator.
                if (m_bcType == EBarcodeType.bc1D && m_Barcodes1D != null)
                {
                    if (p2_FPIX)
                    {
                        m_Barcodes1D.printDpiX = p2_DPIX;
                    }
                    if (p3_FPIY)
                    {
                        m_Barcodes1D.printDpiY = p3_DPIY;
                    }
                    if (p9_FMH)
                    {
                        m_Barcodes1D.moduleHeightPix = p9_MH ;
                    }
                    if (p8_FMW)
                    {
                        m_Barcodes1D.moduleWidthPix = p8_MW;
                    }
                    if (p7_FRT)
                    {
                        m_Barcodes1D.rotated = p7_RT;
                    }
                    if (p4_FQZ)
                    {
                        m_Barcodes1D.quietZonePix = p4_QZ;
                    }
                    if (p6_FAX)
                    {
                        m_Barcodes1D.printPrecompX = p5_AX;
                    }
                    if (p24_FAY)
                    {
                        m_Barcodes1D.printPrecompY = p23_AY;
                    }
                    if (p18_FTX)
                    {
                        m_Barcodes1D.printSymbolText = p17_TX!=0;
                    }
                    if (p20_FCS)
                    {
                        m_Barcodes1D.optChecksum = p19_CS!=0;
                    }
                    // Without TY, the symbology stays as it was.
                    if (p22_FTY == false)
                    {
                        return true;
                    }
                    m_Barcodes1D.symbology = (EBarcodeSymbology)p21_TY;
                    return true;
                }
                return false;
            } finally {
                // The spec is disposed even when a generator setter throws.
                spec.Dispose();
            }
        }

        /// <summary>
        /// Generator references are cleared only on the false path; with true nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)   {
            if( disposing ){
            }else {
                dtor();
            }
        }
    }
}
