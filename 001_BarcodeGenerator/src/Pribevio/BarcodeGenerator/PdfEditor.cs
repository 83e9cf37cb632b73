/*
 * Places a barcode image on a PDF page through PdfEditorImpl. AddBarcode configures a new Barcode
 * from the configuration string, draws the data to a bitmap, and passes it with a position in
 * inches to DrawBitmap. Open must come before AddBarcode and Save after it. The static overloads
 * do all three on one file and write it back in place.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Pribevio.BarcodeGenerator {
    public partial class PdfEditor  {

        private EPdfEditorFlags flags;
        private PdfEditorImpl m_editor;
        
        public PdfEditor()  {
            m_editor = null;
            flags =EPdfEditorFlags.None;
            this.m_editor = new PdfEditorImpl();
            return;
        }
        
        private void dtor()  {
            m_editor = null;
            return;
        }

        public bool AddBarcode(int page, string config, string data)  {
            return this.AddBarcode(page, -98765.0, -98765.0, config, data);
        }

        /// <summary>
        /// The file is saved even when AddBarcode returns false. An exception from Configure or
        /// CreateBarcode skips the save.
        /// </summary>
        public static bool AddBarcode(string fileIn, int page, string config, string data)  {
            PdfEditor editor = new PdfEditor();

            editor.Open(fileIn);
            bool result = editor.AddBarcode(page, -98765.0, -98765.0, config, data);
            editor.Save(fileIn);
            return result;
        }

        public static bool AddBarcode(string fileIn, int page, double left, double top, string config, string data)  {
            PdfEditor editor = new PdfEditor();
            editor.Open(fileIn);
            bool result = editor.AddBarcode(page, left, top, config, data);
            editor.Save(fileIn);
            return result;
        }

        public void Open(string fileIn)  {
            m_editor.Open(fileIn);
        }

        public void Save(string fileOut)  {
            m_editor.Save(fileOut);
        }

        /// <summary>
        /// Draws the barcode of config and data on page (1 is the first), left and top inches from
        /// the page's top-left corner. -98765.0 takes the position from the configuration's OX or
        /// OY. False when the page does not exist.
        /// </summary>
        public bool AddBarcode(int page, double left, double top, string config, string data)  {
            // Only the exact sentinel triggers a lookup. Each axis is checked on its own, so one
            // position can come from the caller and the other from the configuration.
            if (left == -98765.0) {
                left = Utility.GetXPosition(config);
            }
            if (top == -98765.0) {
                top = Utility.GetYPosition(config);
            }
            Barcode barcode = new Barcode();
            barcode.Configure(config);
            return m_editor.DrawBitmap(page, left, top, barcode.CreateBarcode(data));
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
            if( disposing ){
            }else {
                dtor();
            }
            return;
        }
    }
}
