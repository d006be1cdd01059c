// Stand-in for Syncfusion's DocToPDFConverter: lays a Word document's paragraphs out as lines of text on A4 pages.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf;

namespace Syncfusion.DocToPDFConverter
{
    public class DocToPDFConverter
    {
        private const int LinesPerPage = 50;

        public PdfDocument ConvertToPDF(WordDocument document)
        {
            var pages = new List<string>();
            var content = new StringBuilder();
            var line = 0;
            foreach (var paragraph in document.Paragraphs)
            {
                if (line == LinesPerPage)
                {
                    pages.Add(content.ToString());
                    content.Clear();
                    line = 0;
                }

                // 12pt lines from the top of an A4 page (595 x 842 points), 50 points in from the edges.
                content.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 11 Tf 50 {0} Td ({1}) Tj ET\n", 792 - line * 14, PdfDocument.Escape(paragraph));
                line++;
            }

            pages.Add(content.ToString());
            return new PdfDocument(pages);
        }
    }
}
