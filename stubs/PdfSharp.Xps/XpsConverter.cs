// Stand-in for PdfSharp.Xps's XpsConverter: turns an XPS document into a PDF. The XPS rendering engine is not rebuilt:
// each fixed page of the XPS package becomes one PDF page of its size, carrying the page's text runs (Glyphs) at their
// places in a standard font.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        /// <summary>Converts the XPS file to a PDF file; docIndex picks the fixed document (0 is the first).</summary>
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            var pages = new List<string>();
            var sizes = new List<double[]>();
            using (var zip = ZipFile.OpenRead(xpsFilename))
            {
                var pageEntries = zip.Entries.Where(e => e.FullName.EndsWith(".fpage", StringComparison.OrdinalIgnoreCase))
                    .Where(e => e.FullName.Contains("Documents/" + (docIndex + 1) + "/") || !e.FullName.Contains("Documents/"))
                    .OrderBy(e => e.FullName.Length).ThenBy(e => e.FullName, StringComparer.Ordinal);
                foreach (var entry in pageEntries)
                {
                    XDocument page;
                    using (var stream = entry.Open())
                    {
                        page = XDocument.Load(stream);
                    }

                    var root = page.Root;
                    double width = Number(root?.Attribute("Width")?.Value, 816), height = Number(root?.Attribute("Height")?.Value, 1056);
                    var content = new StringBuilder();
                    foreach (var glyphs in page.Descendants().Where(e => e.Name.LocalName == "Glyphs"))
                    {
                        var text = glyphs.Attribute("UnicodeString")?.Value;
                        if (string.IsNullOrEmpty(text))
                        {
                            continue;
                        }

                        // XPS units are 1/96 inch from the top left; PDF points are 1/72 inch from the bottom left.
                        var x = Number(glyphs.Attribute("OriginX")?.Value, 0) * 0.75;
                        var y = (height - Number(glyphs.Attribute("OriginY")?.Value, 0)) * 0.75;
                        var size = Number(glyphs.Attribute("FontRenderingEmSize")?.Value, 12) * 0.75;
                        content.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 {0:0.##} Tf {1:0.##} {2:0.##} Td ({3}) Tj ET\n", size, x, y, Escape(text));
                    }

                    pages.Add(content.ToString());
                    sizes.Add(new[] { width * 0.75, height * 0.75 });
                }
            }

            WritePdf(pdfFilename, pages, sizes);
        }

        private static double Number(string value, double fallback) =>
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : fallback;

        private static string Escape(string text) =>
            new string(text.Select(c => c < 256 ? c : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        private static void WritePdf(string path, IList<string> pages, IList<double[]> sizes)
        {
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            for (var i = 0; i < pages.Count; i++)
            {
                var stream = pages[i];
                objects.Add(string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    sizes[i][0], sizes[i][1], objects.Count + 2));
                kids.Add(objects.Count + " 0 R");
                objects.Add("<< /Length " + Encoding.GetEncoding(28591).GetByteCount(stream) + " >>\nstream\n" + stream + "endstream");
            }

            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + pages.Count + " >>";
            var latin1 = Encoding.GetEncoding(28591);
            using (var output = new MemoryStream())
            {
                void Write(string s)
                {
                    var bytes = latin1.GetBytes(s);
                    output.Write(bytes, 0, bytes.Length);
                }

                Write("%PDF-1.4\n");
                var offsets = new List<long>();
                for (var i = 0; i < objects.Count; i++)
                {
                    offsets.Add(output.Position);
                    Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }

                var xref = output.Position;
                Write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (var offset in offsets)
                {
                    Write(offset.ToString("D10") + " 00000 n \n");
                }

                Write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                File.WriteAllBytes(path, output.ToArray());
            }
        }
    }
}
