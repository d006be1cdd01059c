// Written from its caller (the consultation preview window): the report shown on the secondary screen, made from a
// template report; its PDF is the report's Word document converted, left at the stream's start for the viewer.
using System.IO;
using Alsaren.vCloud.Report.Models;
using Alsaren.vCloud.ReportGenerator;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocToPDFConverter;

namespace Alsaren.vCloud.Report.Managers
{
    public class SecondaryScreensReport
    {
        private readonly ReportInfo _reportInfo;

        public SecondaryScreensReport(ReportInfo reportInfo)
        {
            _reportInfo = reportInfo;
        }

        public bool GeneratePdf(Stream stream)
        {
            if (!(ReportWordDocumentManager.GetGenerateWordDocument(_reportInfo) is WordDocument document))
            {
                return false;
            }

            new DocToPDFConverter().ConvertToPDF(document).Save(stream);
            stream.Position = 0;
            return true;
        }
    }
}
