// Stand-in for Syncfusion's PdfDocument: a PDF document of the served PDFsharp package, saved as a PDF file.
using System.IO;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        private readonly PdfSharp.Pdf.PdfDocument _document;

        internal PdfDocument(PdfSharp.Pdf.PdfDocument document)
        {
            _document = document;
        }

        public void Save(Stream stream)
        {
            _document.Save(stream, false);
        }
    }
}
