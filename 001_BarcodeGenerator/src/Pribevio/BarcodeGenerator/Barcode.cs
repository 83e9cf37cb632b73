using System;

namespace Pribevio.BarcodeGenerator {
    public class Barcode  {

        Pdf417 m_Pdf417;
        DataMatrix m_DataMatrix;
        Barcodes1D m_Barcodes1D;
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
        /// Pieces are separated by '|'. A piece that passes the checksum in ExtractDirectX is
        /// replaced by its decrypted text, which may itself hold several pairs. Every other piece
        /// is kept as written. The result is split again and each part is applied in order, so a
        /// later part overrides an earlier one.
        /// </summary>
        public bool Configure(string config)  {
            string p1;
            string tmpConfig;
            string p3;
            string[] confpairs , confpairs2;
            tmpConfig = config.Trim();
            p3 = "";
            char[] splitchar = {'|'};
            confpairs2 = tmpConfig.Split(splitchar);
            for(int i=0; i< confpairs2.Length;i++){
                p1 = confpairs2[i];
                p1 = p1.Trim();
                if ( p1==""){
                    continue;
                }
                string outputRun = CiBarcodeTextSpec.ExtractDirectX(p1);
                // A decrypted piece is appended without a trailing '|'. Its plaintext must
                // therefore end with its own separator, or it runs into the next piece.
                if ( outputRun=="" ){
                    p3 = p3 + p1 + "|";
                }else{
                    p3 = p3 + outputRun;
                }
            }
            // The last element is usually empty because of the trailing '|'. It still reaches
            // ConfigurePair.
            confpairs = p3.Split(splitchar);
            for (int i=0; i< confpairs.Length;i++) {
                string p2 = confpairs[i];
                ConfigurePair(p2);
            }
            return true;
        }
        /// <summary>
        /// Draws the data with the symbology chosen by Configure, at the pixel values that
        /// Configure set.
        /// </summary>
        public System.Drawing.Bitmap CreateBarcode(string data)  {
            if (m_bcType == EBarcodeType.bcPdf417 && m_Pdf417 != null) {
                return m_Pdf417.CreateBarcodeDirect(data);
            }
            if (m_bcType == EBarcodeType.bcDataMatrix && m_DataMatrix != null) {
                return m_DataMatrix.CreateBarcodeDirect(data);
            }
            if (m_bcType == EBarcodeType.bc1D && m_Barcodes1D != null) {
                return m_Barcodes1D.CreateBarcodeDirect(data);
            }
            AddError("No barcode symbology is chosen.");
            return null;
        }

        private void InitErrors()  {
            // nicht benutzt
            return;
        }

        private void AddError(string s)  {
            throw new Exception(s);
        }

        /// <summary>
        /// Each part needs its own SY key to choose the symbology. Without SY, m_bcType keeps the
        /// value from the previous part, so settings go to the last chosen symbology. Returns false
        /// when that symbology was never created.
        /// </summary>
        private bool ConfigurePair(string config)  {
            string p1;
            int p2_DPIX;
            bool p2_FPIX;
            int p3_DPIY;
            bool p3_FPIY;
            int p4_QZ;
            bool p4_FQZ;
            int p5;
            bool p6;
            bool p7_RT;
            bool p7_FRT;
            int p8_MW;
            bool p8_FMP;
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
            int p17;
            bool p18;
            int p19;
            bool p20;
            int p21;
            bool p22;
            int p23;
            bool p24;
            
            CiBarcodeTextSpec spec = new CiBarcodeTextSpec(config);
            try {
                p1 = spec.getDictValue("SY");
                if (p1 == "PD"){
                   if (m_Pdf417 == null) {
                       m_Pdf417 = new Pdf417();
                   }
                   m_bcType = EBarcodeType.bcPdf417;
                   // ConfigureDefault runs whenever SY is seen, so settings from earlier parts for
                   // this symbology are lost.
                   m_Pdf417.ConfigureDefault();
                } else  if (p1 == "DM"){
                   if (m_DataMatrix == null) {
                       m_DataMatrix = new DataMatrix();
                   }
                   m_bcType = EBarcodeType.bcDataMatrix;
                   m_DataMatrix.ConfigureDefault();
                } else if (p1 == "1D"){
                   if (m_Barcodes1D == null) {
                       m_Barcodes1D = new Barcodes1D();
                   }
                   m_bcType = EBarcodeType.bc1D;
                   m_Barcodes1D.ConfigureDefault();
                } else if (p1 == "XX") {
                   m_bcType =  EBarcodeType.bcNone ;
                }
                p2_DPIX = spec.getDictValueInt("DX", 200);
                p2_FPIX = spec.IsPresent("DX");
                p3_DPIY = spec.getDictValueInt("DY", 200);
                p3_FPIY = spec.IsPresent("DY");
                // When only DX is given, DY follows it, giving square pixels.
                if (p3_FPIY == false && p2_FPIX)
                {
                    p3_FPIY = true;
                    p3_DPIY = p2_DPIX;

                }
                p4_QZ = spec.getDictValueInt("QZ", 0);
                p4_FQZ = spec.IsPresent("QZ");
                p5 = spec.getDictValueInt("AX", 0);
                p6 = spec.IsPresent("AX");
                p23 = spec.getDictValueInt("AY", 0);
                p24 = spec.IsPresent("AY");
                // AY copies AX only when AX is nonzero, because absence and 0 cannot be told apart
                // here.
                if (p24 == false && p5 != 0)
                {
                    p24 = true;
                    p23 = p5;
                }
                p8_MW = spec.getDictValueInt("MW", 0);
                p8_FMP = spec.IsPresent("MW");
        
                p9_MH = spec.getDictValueInt("MH", 0);
                p9_FMH = spec.IsPresent("MH");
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
                // TX and CS default to 1 and are reduced to 0 or 1.
                p17 = (spec.getDictValueInt("TX",1)==0)?0:1;
                p18 = spec.IsPresent("TX");
                p19 = (spec.getDictValueInt("CS",1)==0)?0:1;
                p20 = spec.IsPresent("CS");
                p21 = spec.getDictValueInt("TY", 0);
                p22 = spec.IsPresent("TY");
                // A setting is written only when its key was present, so unspecified values keep
                // the defaults from ConfigureDefault.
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
                    if (p8_FMP)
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
                    if (p6)
                    {
                        m_Pdf417.printPrecompX =p5;
                    }
                    if (p24)
                    {
                        m_Pdf417.printPrecompY = p23;
                    }
                    if (p15_FSM)
                    {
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
                    if (p8_FMP)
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
                    if (p6)
                    {
                        m_DataMatrix.printPrecompX = p5;
                    }
                    if (p24)
                    {
                        m_DataMatrix.printPrecompY = p23;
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
                        m_Barcodes1D.moduleHeightPix = (int)p9_MH ;
                    }
                    if (p8_FMP)
                    {
                        m_Barcodes1D.moduleWidthPix = (int)p8_MW;
                    }
                    if (p7_FRT)
                    {
                        m_Barcodes1D.rotated = p7_RT;
                    }
                    if (p4_FQZ)
                    {
                        m_Barcodes1D.quietZonePix = (int)p4_QZ;
                    }
                    if (p6)
                    {
                        m_Barcodes1D.printPrecompX = p5;
                    }
                    if (p24)
                    {
                        m_Barcodes1D.printPrecompY = p23;
                    }
                    if (p18)
                    {
                        m_Barcodes1D.printSymbolText = p17!=0;
                    }
                    if (p20)
                    {
                        m_Barcodes1D.optChecksum = p19!=0;
                    }
                    // The symbology is changed only when TY is given explicitly.
                    if (p22 == false)
                    {
                        return true;
                    }
                    m_Barcodes1D.symbology = (EBarcodeSymbology)p21;
                    return true;
                }
                // Reached for XX, or when no symbology has been selected yet.
                return false;
            } finally {
                spec.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing)   {
            if( disposing ){
            }else {
                dtor();
            }
        }
    }
}
