// Stand-in for PdfSharp.Xps's XpsConverter: turns an XPS document into a PDF. The XPS rendering engine is not rebuilt:
// each fixed page of the XPS package becomes one PDF page of its size, carrying the page's text runs (Glyphs), its
// paths (solid fills and strokes) and its images (paths filled with an ImageBrush, drawn at the brush's viewport),
// under the canvases' render transforms; the served PDFsharp package writes the PDF, in the font its
// FailsafeFontResolver gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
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
                // Pages are picked by part name and ordered by name length, then ordinally, so
                // ".../Pages/9.fpage" comes before ".../Pages/10.fpage". PdfSharp.Xps instead
                // follows the package's fixed document sequence and the chosen fixed document's
                // page list.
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
                        graphics.ScaleTransform(0.75);
                        if (root != null)
                        {
                            Draw(graphics, root, zip, entry.FullName);
                        }
                    }
                }

                pdf.Save(pdfFilename);
            }
        }

        /// <summary>
        /// Draws the element's children in order, each under its own render transform.
        /// </summary>
        private static void Draw(XGraphics graphics, XElement element, ZipArchive zip, string pagePart)
        {
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                // Only Canvas, Path and Glyphs children are drawn, and their Clip, Opacity and
                // OpacityMask are never applied. PdfSharp.Xps renders clipping and opacity as
                // well.
                if (name != "Canvas" && name != "Path" && name != "Glyphs")
                {
                    continue;
                }

                var state = graphics.Save();
                var transform = child.Attribute("RenderTransform")?.Value ?? Property(child, "RenderTransform")?.Attribute("Matrix")?.Value;
                if (transform != null)
                {
                    var m = Numbers(transform);
                    graphics.MultiplyTransform(new XMatrix(m[0], m[1], m[2], m[3], m[4], m[5]));
                }

                if (name == "Canvas")
                {
                    Draw(graphics, child, zip, pagePart);
                }
                else if (name == "Path")
                {
                    DrawPath(graphics, child, zip, pagePart);
                }
                else
                {
                    DrawGlyphs(graphics, child);
                }
                graphics.Restore(state);
            }
        }

        private static void DrawGlyphs(XGraphics graphics, XElement glyphs)
        {
            var text = glyphs.Attribute("UnicodeString")?.Value;
            if (!string.IsNullOrEmpty(text))
            {
                // Text is drawn from UnicodeString in Arial at the em size; the element's FontUri,
                // Indices and style simulations are not read. PdfSharp.Xps draws glyphs with the
                // font the package carries.
                var font = new XFont("Arial", Number(glyphs.Attribute("FontRenderingEmSize")?.Value, 12));
                var brush = new XSolidBrush(Color(glyphs.Attribute("Fill")?.Value) ?? XColors.Black);
                graphics.DrawString(text, font, brush, Number(glyphs.Attribute("OriginX")?.Value, 0),
                    Number(glyphs.Attribute("OriginY")?.Value, 0), XStringFormats.BaseLineLeft);
            }
        }

        private static void DrawPath(XGraphics graphics, XElement path, ZipArchive zip, string pagePart)
        {
            var geometry = Geometry(path);
            if (geometry == null)
            {
                return;
            }

            var fill = path.Attribute("Fill")?.Value;
            var fillBrush = Property(path, "Fill");
            if (fillBrush?.Name.LocalName == "ImageBrush")
            {
                DrawImage(graphics, fillBrush, zip, pagePart);
            }
            else
            {
                // Only a solid colour fills the path here: a Fill attribute, or a brush's Color
                // attribute. A gradient or visual brush leaves the path unfilled, whereas
                // PdfSharp.Xps turns gradient brushes into PDF shadings.
                var fillColor = Color(fill ?? fillBrush?.Attribute("Color")?.Value);
                if (fillColor != null)
                {
                    graphics.DrawPath(new XSolidBrush(fillColor.Value), geometry);
                }
            }

            var strokeColor = Color(path.Attribute("Stroke")?.Value ?? Property(path, "Stroke")?.Attribute("Color")?.Value);
            if (strokeColor != null)
            {
                // The stroke takes only its colour and thickness; the dash array, caps, joins and
                // miter limit are not read, unlike PdfSharp.Xps.
                graphics.DrawPath(new XPen(strokeColor.Value, Number(path.Attribute("StrokeThickness")?.Value, 1)), geometry);
            }
        }

        /// <summary>
        /// An image brush's picture, a part of the package, drawn over the brush's viewport (under the brush's transform).
        /// </summary>
        private static void DrawImage(XGraphics graphics, XElement brush, ZipArchive zip, string pagePart)
        {
            var source = brush.Attribute("ImageSource")?.Value;
            var viewport = Numbers(brush.Attribute("Viewport")?.Value ?? string.Empty);
            var entry = source == null ? null : zip.GetEntry(Part(pagePart, source));
            if (entry == null || viewport.Length < 4)
            {
                return;
            }

            using (var stream = entry.Open())
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                copy.Position = 0;
                using (var image = XImage.FromStream(copy))
                {
                    var transform = brush.Attribute("Transform")?.Value ?? Property(brush, "Transform")?.Attribute("Matrix")?.Value;
                    if (transform != null)
                    {
                        var m = Numbers(transform);
                        graphics.MultiplyTransform(new XMatrix(m[0], m[1], m[2], m[3], m[4], m[5]));
                    }
                    // The picture is stretched over the whole viewport, and the path's outline
                    // does not clip it. PdfSharp.Xps paints the image brush only inside the path.
                    graphics.DrawImage(image, viewport[0], viewport[1], viewport[2], viewport[3]);
                }
            }
        }

        /// <summary>
        /// The path's geometry: its Data (abbreviated syntax), or its Path.Data's PathGeometry by Figures or by
        /// PathFigure elements with poly line and poly Bézier segments.
        /// </summary>
        private static XGraphicsPath Geometry(XElement path)
        {
            var data = path.Attribute("Data")?.Value;
            var pathGeometry = Property(path, "Data");
            data = data ?? pathGeometry?.Attribute("Figures")?.Value;
            if (data != null)
            {
                return Parse(data);
            }
            if (pathGeometry == null)
            {
                return null;
            }

            var result = new XGraphicsPath { FillMode = pathGeometry.Attribute("FillRule")?.Value == "NonZero" ? XFillMode.Winding : XFillMode.Alternate };
            foreach (var figure in pathGeometry.Elements().Where(e => e.Name.LocalName == "PathFigure"))
            {
                result.StartFigure();
                var start = Numbers(figure.Attribute("StartPoint")?.Value ?? "0,0");
                var current = new XPoint(start[0], start[1]);
                foreach (var segment in figure.Elements())
                {
                    var p = Numbers(segment.Attribute("Points")?.Value ?? string.Empty);
                    var points = Enumerable.Range(0, p.Length / 2).Select(i => new XPoint(p[2 * i], p[2 * i + 1])).ToList();
                    if (segment.Name.LocalName == "PolyBezierSegment")
                    {
                        for (var i = 0; i + 2 < points.Count; i += 3)
                        {
                            result.AddBezier(current, points[i], points[i + 1], points[i + 2]);
                            current = points[i + 2];
                        }
                    }
                    else
                    {
                        foreach (var point in points)
                        {
                            result.AddLine(current, point);
                            current = point;
                        }
                    }
                }
                if (figure.Attribute("IsClosed")?.Value == "true")
                {
                    result.CloseFigure();
                }
            }
            return result;
        }

        /// <summary>
        /// The abbreviated geometry syntax: F, M, L, H, V, C, Q, S, Z (absolute and relative); an arc's end point is
        /// reached by a line.
        /// </summary>
        private static XGraphicsPath Parse(string data)
        {
            var result = new XGraphicsPath();
            var tokens = Regex.Matches(data, @"[A-Za-z]|[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?").Cast<Match>().Select(m => m.Value).ToList();
            var index = 0;
            var command = 'M';
            var current = new XPoint();
            var start = current;
            var control = current;
            double Next() => double.Parse(tokens[index++], CultureInfo.InvariantCulture);
            XPoint Point(bool relative) => relative ? new XPoint(current.X + Next(), current.Y + Next()) : new XPoint(Next(), Next());
            while (index < tokens.Count)
            {
                if (char.IsLetter(tokens[index][0]) && tokens[index] != "e" && tokens[index] != "E")
                {
                    command = tokens[index++][0];
                    if (char.ToUpperInvariant(command) == 'Z')
                    {
                        result.CloseFigure();
                        current = start;
                        continue;
                    }
                }
                if (index >= tokens.Count)
                {
                    break;
                }

                var relative = char.IsLower(command);
                switch (char.ToUpperInvariant(command))
                {
                    case 'F':
                        result.FillMode = Next() == 1 ? XFillMode.Winding : XFillMode.Alternate;
                        break;
                    case 'M':
                        result.StartFigure();
                        current = start = control = Point(relative);
                        // Points after a move are lines.
                        command = relative ? 'l' : 'L';
                        break;
                    case 'L':
                        var to = Point(relative);
                        result.AddLine(current, to);
                        current = control = to;
                        break;
                    case 'H':
                        var h = new XPoint(relative ? current.X + Next() : Next(), current.Y);
                        result.AddLine(current, h);
                        current = control = h;
                        break;
                    case 'V':
                        var v = new XPoint(current.X, relative ? current.Y + Next() : Next());
                        result.AddLine(current, v);
                        current = control = v;
                        break;
                    case 'C':
                        var c1 = Point(relative);
                        var c2 = Point(relative);
                        var c3 = Point(relative);
                        result.AddBezier(current, c1, c2, c3);
                        control = c2;
                        current = c3;
                        break;
                    case 'S':
                        var s1 = new XPoint(2 * current.X - control.X, 2 * current.Y - control.Y);
                        var s2 = Point(relative);
                        var s3 = Point(relative);
                        result.AddBezier(current, s1, s2, s3);
                        control = s2;
                        current = s3;
                        break;
                    case 'Q':
                        var q1 = Point(relative);
                        var q2 = Point(relative);
                        result.AddBezier(current, new XPoint(current.X + 2 * (q1.X - current.X) / 3, current.Y + 2 * (q1.Y - current.Y) / 3),
                            new XPoint(q2.X + 2 * (q1.X - q2.X) / 3, q2.Y + 2 * (q1.Y - q2.Y) / 3), q2);
                        current = control = q2;
                        break;
                    case 'A':
                        index += 5;
                        var a = Point(relative);
                        result.AddLine(current, a);
                        current = control = a;
                        break;
                    default:
                        index++;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// The value of a property written in element form, e.g. the brush in a Path's Path.Fill.
        /// </summary>
        private static XElement Property(XElement element, string property) =>
            element.Elements().FirstOrDefault(e => e.Name.LocalName == element.Name.LocalName + "." + property)?.Elements().FirstOrDefault();

        /// <summary>
        /// A part's name in the package from a URI on a page: absolute from the package root, else beside the page.
        /// </summary>
        private static string Part(string pagePart, string uri)
        {
            var segments = new List<string>();
            var path = uri.StartsWith("/") ? uri : pagePart.Substring(0, pagePart.LastIndexOf('/') + 1) + uri;
            foreach (var segment in path.Split('/'))
            {
                if (segment == "..")
                {
                    if (segments.Count > 0) segments.RemoveAt(segments.Count - 1);
                }
                else if (segment.Length > 0 && segment != ".")
                {
                    segments.Add(segment);
                }
            }
            return string.Join("/", segments);
        }

        /// <summary>
        /// A colour as XPS writes it: #RRGGBB or #AARRGGBB; anything else (none, sc#, a transparent brush) is null.
        /// </summary>
        private static XColor? Color(string value)
        {
            if (value == null || !value.StartsWith("#") || (value.Length != 7 && value.Length != 9))
            {
                return null;
            }
            var argb = uint.Parse(value.Substring(1), NumberStyles.HexNumber);
            return XColor.FromArgb((int)(value.Length == 7 ? argb | 0xFF000000 : argb));
        }

        private static double[] Numbers(string value) =>
            value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => Number(v, 0)).ToArray();

        private static double Number(string value, double fallback) =>
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : fallback;
    }
}
