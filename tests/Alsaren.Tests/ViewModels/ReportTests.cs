using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.Dicom.View.ViewModels.Reports;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The report's DICOM print template: it offers the print module's image grids and takes the
    /// format and copies of the stored report setting; a setting with no format (as a new report
    /// configuration stores it) falls back to the first grid.
    /// </summary>
    [Collection("Foundation statics")]
    public class ReportTests
    {
        [Fact]
        public void TheDicomTemplateTakesTheStoredFormatOfItsImageGrids()
        {
            using (var settings = new ModelSettings())
            {
                var reportConfig = new StringParameter(new StringMeta("ReportConfig")) { Name = "ReportConfig" };
                settings.Services.RegisterService(typeof(ISystemSettingManager), new InterfaceDouble<ISystemSettingManager>()
                    .Answer("Parameters", new NamedList<ParameterBase> { reportConfig }).Object);

                reportConfig.Value = "TemplateName:General;PrintFormat:7;NumberOfDicomCopies:2";
                var stored = new DicomTemplateSection();
                reportConfig.Value = "TemplateName:General;PrintFormat:-1;NumberOfDicomCopies:1";
                var noFormat = new DicomTemplateSection();

                Assert.Equal(11, stored.FormatList.Count);
                Assert.All(stored.FormatList, x => Assert.StartsWith("Images", x.Format.ToString()));
                Assert.Equal(PrintFormat.Images3X2, stored.Format.Format);
                Assert.Equal(2, stored.Copies);
                Assert.Equal(PrintFormat.Images1X1, noFormat.Format.Format);
            }
        }
    }
}
