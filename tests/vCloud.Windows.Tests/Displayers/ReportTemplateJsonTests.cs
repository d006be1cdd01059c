using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Protocol.Infrastructures;
using Newtonsoft.Json;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// Report templates as the report and template editors keep them: JSON files whose sections are
    /// read back as their own section types.
    /// </summary>
    public class ReportTemplateJsonTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-" + Guid.NewGuid().ToString("N"));

        public ReportTemplateJsonTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("AccountIdFolder", Path.Combine(_folder, "acc-1")).Answer("DefaultReportTemplateFolder", Path.Combine(_folder, "DefaultTemplates")).Object);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ATemplateIsStoredAndReadBackByName()
        {
            var storage = new ReportTemplateStorage();
            storage.Initialize("acc-1");
            var template = new ReportTemplateInfo
            {
                Name = "Carotid",
                ShowSeparator = true,
                MainBodyStyles = new List<StyleItem> { new StyleItem { Key = StyleTyle.FontSize, Value = "12" } },
                Sections =
                {
                    new ReportTitleSection { Name = "Title", Index = 0 },
                    new ReportSection { Name = "Summary", Index = 1, SectionType = ReportSectionType.Summary },
                    new DigitalSignatureSection { Name = "Sign", Index = 2 }
                }
            };

            storage.Store(template);
            var read = storage.Get<ReportTemplateInfo>("Carotid");

            Assert.True(read.ShowSeparator);
            Assert.Equal("12", read.MainBodyStyles.Single().Value);
            Assert.IsType<ReportTitleSection>(read.Sections[0]);
            Assert.Equal(ReportSectionType.Summary, read.Sections[1].SectionType);
            Assert.IsType<DigitalSignatureSection>(read.Sections[2]);
            Assert.Null(storage.Get<ReportTemplateInfo>("Other"));
        }
    }
}
