using System;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Pribevio.BarcodeGenerator {
    public partial class PdfEditor  {

        private EPdfEditorFlags flags;
        private PdfEditorImpl m_editor;
        
        public PdfEditor()  {
            m_editor = null;
            flags =0;
            this.m_editor = new PdfEditorImpl();
            return;
        }
        
        private void dtor()  {
            m_editor = null;
            return;
        }

        public bool AddBarcode(int page, string config, string data)  {
            // -98765.0 for left and top is the value passed when no position is given.
            return this.AddBarcode(page, -98765.0, -98765.0, config, data);
        }

        /// <summary>
        /// The file is overwritten in place, even when AddBarcode returns false. The editor is not
        /// disposed.
        /// </summary>
        public static bool AddBarcode(string fileIn, int page, string config, string data)  {
            PdfEditor d1 = new PdfEditor();

            d1.Open(fileIn);
            bool result = d1.AddBarcode(page, -98765.0, -98765.0, config, data);
            d1.Save(fileIn);
            return result;
        }

        public static bool AddBarcode(string fileIn, int page, double left, double top, string config, string data)  {
            PdfEditor d1 = new PdfEditor();
            d1.Open(fileIn);
            bool result = d1.AddBarcode(page, left, top, config, data);
            d1.Save(fileIn);
            return result;
        }

        private void InitErrors()  {
            // nicht benutzt
            return;
        }

        private void AddError(string s)  {
            throw new Exception(s);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)  {
            // Only the finalizer path drops the editor reference.
            if( disposing ){
            }else {
                dtor();
            }
            return;
        }
    }
}
