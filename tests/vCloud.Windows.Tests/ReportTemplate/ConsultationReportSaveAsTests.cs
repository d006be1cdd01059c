using System.IO;
using System.Text;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.vCloud.Report.Models;
using Alsaren.vCloud.ReportGenerator;
using vCloud.Windows.Report.SaveAs;
using Xunit;

namespace vCloud.Windows.Tests.ReportTemplate
{
    // The consultation report editor's save-as: the chosen file name under the chosen folder, written as the format says.
    public class ConsultationReportSaveAsTests
    {
        [Fact]
        public void SaveAsPdfWritesTheReportValuesToTheChosenFile()
        {
            var block = new Block();
            block.Elements.Add(new Element { Tag = ElementTag.PatientName });
            var report = new ConsultationReportInfo();
            report.Template.Blocks.Add(block);
            report.ElementValues[ElementTag.PatientName] = new TextElementValue { Value = "Wang" };
            var homePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(homePath);

            ReportWordDocumentManager.SaveReport(report, FormatEnum.Pdf, "r.pdf", homePath);

            var pdf = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(Path.Combine(homePath, "r.pdf")));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("(Patient Name: Wang) Tj", pdf);
        }
    }
}
