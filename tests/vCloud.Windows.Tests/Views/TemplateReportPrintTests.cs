using System.IO;
using System.Text;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Models;
using Alsaren.vCloud.ReportGenerator;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocToPDFConverter;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    // The template report editor's print: the report's Word document, converted to PDF and saved, as OnPrint does.
    public class TemplateReportPrintTests
    {
        [Fact]
        public void PrintedPdfCarriesTheValuesTheReportHoldsUnderItsTemplateTags()
        {
            var block = new Block();
            // A template read from a file carries its own tag objects; the values stand under the fixed tags.
            block.Elements.Add(new Element { Tag = new ElementTag("PatientName", "Name") });
            block.Elements.Add(new SingleSelected { Tag = new ElementTag("PatientGender", "Sex") });
            block.Elements.Add(new Element { Tag = ElementTag.ReportSummary });
            var report = new ReportInfo();
            report.Template.Blocks.Add(block);
            report.ElementValues[ElementTag.PatientName] = new TextElementValue { Value = "Li (Lei)" };
            report.ElementValues[ElementTag.PatientGender] = new TextElementValue { Value = "Female" };

            var document = ReportWordDocumentManager.GetGenerateWordDocument(report);
            var stream = new MemoryStream();
            new DocToPDFConverter().ConvertToPDF((WordDocument)document).Save(stream);
            var pdf = Encoding.GetEncoding(28591).GetString(stream.ToArray());

            Assert.Contains(@"(Name: Li \(Lei\)) Tj", pdf);
            Assert.Contains("(Sex: Female) Tj", pdf);
            Assert.DoesNotContain("Report Summary", pdf);
            Assert.Contains("/Count 1", pdf);
        }
    }
}
