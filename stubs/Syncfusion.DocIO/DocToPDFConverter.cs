// Stand-in for Syncfusion's DocToPDFConverter: lays a Word document's paragraphs out as lines of text on A4 pages,
// drawn with the served PDFsharp package in the font its FailsafeFontResolver gives.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Snippets.Font;
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf;

namespace Syncfusion.DocToPDFConverter
{
    public class DocToPDFConverter
    {
        private const int LinesPerPage = 50;

        public PdfDocument ConvertToPDF(WordDocument document)
        {
            GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
            var pdf = new PdfSharp.Pdf.PdfDocument();
            // Page content left unpacked: the lines read plainly in the file.
            pdf.Options.CompressContentStreams = false;
            var font = new XFont("Arial", 11);
            var paragraphs = document.Paragraphs;
            for (var first = 0; first == 0 || first < paragraphs.Count; first += LinesPerPage)
            {
                var page = pdf.AddPage();
                page.Size = PdfSharp.PageSize.A4;
                using (var graphics = XGraphics.FromPdfPage(page))
                {
                    // 11pt lines 14 points apart, 50 points in from the top and left edges.
                    for (var line = 0; line < LinesPerPage && first + line < paragraphs.Count; line++)
                    {
                        graphics.DrawString(paragraphs[first + line], font, XBrushes.Black, 50, 50 + line * 14, XStringFormats.BaseLineLeft);
                    }
                }
            }

            return new PdfDocument(pdf);
        }
    }
}
