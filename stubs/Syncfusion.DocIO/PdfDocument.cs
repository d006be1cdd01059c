// Stand-in for Syncfusion's PdfDocument: the pages' content streams, saved as a PDF file in a standard font.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        private readonly IList<string> _pages;

        internal PdfDocument(IList<string> pages)
        {
            _pages = pages;
        }

        internal static string Escape(string text) =>
            new string(text.Select(c => c < 256 ? c : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        public void Save(Stream stream)
        {
            var latin1 = Encoding.GetEncoding(28591);
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            foreach (var page in _pages)
            {
                objects.Add(string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {0} 0 R >>", objects.Count + 2));
                kids.Add(objects.Count + " 0 R");
                objects.Add("<< /Length " + latin1.GetByteCount(page) + " >>\nstream\n" + page + "endstream");
            }

            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + _pages.Count + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(latin1.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }

            var xref = latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }

            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            var bytes = latin1.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
