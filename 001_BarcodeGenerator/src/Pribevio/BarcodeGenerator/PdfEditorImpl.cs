using System;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Pribevio.BarcodeGenerator {
    internal enum EPdfEditorFlags {
        None = 0
    }

    /// <summary>
    /// The PDF side of PdfEditor, on PDFsharp: one document opened for changes at a time.
    /// </summary>
    internal class PdfEditorImpl  {
        private PdfDocument m_document;

        public void Open(string fileIn)  {
            m_document = PdfReader.Open(fileIn, PdfDocumentOpenMode.Modify);
        }

        public void Save(string fileOut)  {
            m_document.Save(fileOut);
        }

        /// <summary>
        /// Draws the bitmap on page (1 is the first), its top-left corner left and top inches from
        /// the page's top-left corner, at the size its pixels and resolution give. False when the
        /// page does not exist.
        /// </summary>
        public bool DrawBitmap(int page, double left, double top, Bitmap bmp)  {
            if (page < 1 || page > m_document.PageCount) {
                return false;
            }
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;
            using (XGraphics gfx = XGraphics.FromPdfPage(m_document.Pages[page - 1], XGraphicsPdfPageOptions.Append))
            using (XImage image = XImage.FromStream(ms)) {
                gfx.DrawImage(image, left * 72, top * 72, bmp.Width * 72.0 / bmp.HorizontalResolution, bmp.Height * 72.0 / bmp.VerticalResolution);
            }
            return true;
        }
    }
}
