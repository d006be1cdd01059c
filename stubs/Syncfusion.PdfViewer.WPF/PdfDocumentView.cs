// Stand-in for Syncfusion's WPF PdfDocumentView (Syncfusion.Windows.PdfViewer): only what the consultation report
// editor's print uses. It keeps the document it is given and offers it for printing as one blank page per page object
// in the file; with no renderer it draws nothing on them.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Syncfusion.Windows.PdfViewer
{
    public class PdfDocumentView : Control
    {
        private static readonly Regex PageObject = new Regex(@"/Type\s*/Page(?![s\w])");

        public FixedDocument PrintDocument { get; } = new FixedDocument();

        public void Load(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                var pages = PageObject.Matches(Encoding.ASCII.GetString(copy.ToArray())).Count;
                for (var i = 0; i < pages; i++)
                {
                    // A4 at 96 dpi.
                    PrintDocument.Pages.Add(new PageContent { Child = new FixedPage { Width = 794, Height = 1123 } });
                }
            }
        }
    }
}
