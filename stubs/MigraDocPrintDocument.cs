// Stand-in for MigraDoc.Rendering.Printing.MigraDocPrintDocument, the printer of MigraDoc's GDI build, which no
// registry here serves (the core build of PDFsharp-MigraDoc has no printing). A printer stand-in: instead of a
// printer, Print() writes the pages the renderer prepared into a PDF file in the temp folder.
using System;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace MigraDoc.Rendering.Printing
{
    public class MigraDocPrintDocument
    {
        public DocumentRenderer Renderer { get; set; }

        public void Print()
        {
            PdfDocument pdf = new PdfDocument();
            for (int pageNo = 1; pageNo <= Renderer.FormattedDocument.PageCount; pageNo++)
            {
                PageInfo info = Renderer.FormattedDocument.GetPageInfo(pageNo);
                PdfPage page = pdf.AddPage();
                page.Width = info.Width;
                page.Height = info.Height;
                using (XGraphics gfx = XGraphics.FromPdfPage(page))
                {
                    Renderer.RenderPage(gfx, pageNo);
                }
            }
            pdf.Save(Path.Combine(Path.GetTempPath(), "ValneFen-print-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".pdf"));
        }
    }
}
