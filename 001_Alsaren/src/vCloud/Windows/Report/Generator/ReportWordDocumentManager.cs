// Written from its caller (the template report editor's print): builds the Word document of a report, one paragraph
// per element of the template, in block order, with the value the report holds for it; and its save-as, which writes
// that document to a file as PDF or as a JPEG image of its lines.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Alsaren.vCloud.Report.Models;
using Syncfusion.DocIO.DLS;
using vCloud.Windows.Report.SaveAs;

namespace Alsaren.vCloud.ReportGenerator
{
    public static class ReportWordDocumentManager
    {
        public static object GetGenerateWordDocument(ReportInfo reportInfo)
        {
            if (reportInfo?.Template == null)
            {
                return null;
            }

            var document = new WordDocument();
            foreach (var block in reportInfo.Template.Blocks)
            {
                foreach (var element in block.Elements)
                {
                    if (element.Tag != null && reportInfo.ElementValues.TryGetValue(element.Tag, out var value))
                    {
                        document.AddParagraph($"{element.Tag.Name}: {value?.GetValue()}");
                    }
                }
            }

            return document;
        }
   
        public static void SaveReport(ReportInfo reportInfo, FormatEnum format, string fileName, string homePath)
        {
            var document = GetGenerateWordDocument(reportInfo) as WordDocument;
            if (document == null)
            {
                return;
            }

            var path = Path.Combine(homePath, fileName);
            if (format == FormatEnum.Pdf)
            {
                using (var stream = File.Create(path))
                {
                    new Syncfusion.DocToPDFConverter.DocToPDFConverter().ConvertToPDF(document).Save(stream);
                }
                return;
            }

            // A4 at 96 dpi, one 11pt line per paragraph, as the PDF lays them out.
            using (var bitmap = new Bitmap(794, 1123))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 11))
            {
                graphics.Clear(Color.White);
                for (var i = 0; i < document.Paragraphs.Count; i++)
                {
                    graphics.DrawString(document.Paragraphs[i], font, Brushes.Black, 66, 66 + i * 19);
                }
                bitmap.Save(path, ImageFormat.Jpeg);
            }
        }
    }
}
