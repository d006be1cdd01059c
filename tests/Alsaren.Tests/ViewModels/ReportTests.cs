using Alsaren.Infrastructure;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.Dicom.View.ViewModels.Reports;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The report's DICOM print template over the start's system settings: it offers the print module's
    /// image grids and takes the format and copies of the stored report setting; the shipped setting
    /// (no format yet) falls back to the first grid.
    /// </summary>
    [Collection("Foundation statics")]
    public class ReportTests
    {
        [Fact]
        public void TheDicomTemplateTakesTheStoredFormatOfItsImageGrids()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var noFormat = new DicomTemplateSection();
                // As the report window stores its DICOM template's format and copies when it prints.
                ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<StringParameter>("ReportConfig").Value =
                    "TemplateName:General;PrintFormat:7;NumberOfDicomCopies:2";
                var stored = new DicomTemplateSection();

                Assert.Equal(11, stored.FormatList.Count);
                Assert.All(stored.FormatList, x => Assert.StartsWith("Images", x.Format.ToString()));
                Assert.Equal(PrintFormat.Images3X2, stored.Format.Format);
                Assert.Equal(2, stored.Copies);
                Assert.Equal(PrintFormat.Images1X1, noFormat.Format.Format);
            }
        }
    }
}
