// Stand-in for Syncfusion's WPF PDF viewer control (Syncfusion.Windows.PdfViewer): only what the
// client's report, course and teaching viewers use. It keeps the document it is given, counts its
// pages from the page objects in the file and saves it again; it draws no page (no renderer) and
// prints nothing. Its template has no named parts, so the callers' look-ups of PART_Toolbar and
// the side panes find nothing and leave the viewer as it is.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Syncfusion.Windows.PdfViewer
{
    public class PdfViewerControl : Control
    {
        private static readonly Regex PageObject = new Regex(@"/Type\s*/Page(?![s\w])");

        private byte[] _document;

        public PdfViewerControl()
        {
            Template = new ControlTemplate(typeof(PdfViewerControl));
        }

        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();

        public ThumbnailSettings ThumbnailSettings { get; } = new ThumbnailSettings();

        public int PageCount { get; private set; }

        public void Load(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                _document = copy.ToArray();
            }
            PageCount = PageObject.Matches(Encoding.ASCII.GetString(_document)).Count;
        }

        public void Load(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                Load(stream);
            }
        }

        /// <summary>Writes the loaded document to the file as it was loaded.</summary>
        public void Save(string filePath)
        {
            File.WriteAllBytes(filePath, _document ?? new byte[0]);
        }

        /// <summary>No renderer: nothing is sent to a printer.</summary>
        public void Print(bool showPrintDialog)
        {
        }
    }

    public class ToolbarSettings
    {
        public bool ShowAnnotationTools { get; set; } = true;
    }

    public class ThumbnailSettings
    {
        public bool IsExpanded { get; set; }
    }

    public class OutlinePane : Control
    {
    }

    public class ThumbnailPane : Control
    {
    }

    public class DocumentToolbar : Control
    {
    }
}
