// Stand-in for PdfSharp.Xps's XpsConverter: turns an XPS document into a PDF. The XPS rendering engine is not rebuilt:
// each fixed page of the XPS package becomes one PDF page of its size, carrying the page's text runs (Glyphs) at their
// places; the served PDFsharp package writes the PDF, in the font its FailsafeFontResolver gives.
using System;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        /// <summary>Converts the XPS file to a PDF file; docIndex picks the fixed document (0 is the first).</summary>
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
            using (var pdf = new PdfDocument { Options = { CompressContentStreams = false } })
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

                    // XPS units are 1/96 inch; PDF points are 1/72 inch.
                    var root = page.Root;
                    var pdfPage = pdf.AddPage();
                    pdfPage.Width = XUnit.FromPoint(Number(root?.Attribute("Width")?.Value, 816) * 0.75);
                    pdfPage.Height = XUnit.FromPoint(Number(root?.Attribute("Height")?.Value, 1056) * 0.75);
                    using (var graphics = XGraphics.FromPdfPage(pdfPage))
                    {
                        foreach (var glyphs in page.Descendants().Where(e => e.Name.LocalName == "Glyphs"))
                        {
                            var text = glyphs.Attribute("UnicodeString")?.Value;
                            if (!string.IsNullOrEmpty(text))
                            {
                                var font = new XFont("Arial", Number(glyphs.Attribute("FontRenderingEmSize")?.Value, 12) * 0.75);
                                graphics.DrawString(text, font, XBrushes.Black, Number(glyphs.Attribute("OriginX")?.Value, 0) * 0.75,
                                    Number(glyphs.Attribute("OriginY")?.Value, 0) * 0.75, XStringFormats.BaseLineLeft);
                            }
                        }
                    }
                }

                pdf.Save(pdfFilename);
            }
        }

        private static double Number(string value, double fallback) =>
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : fallback;
    }
}
