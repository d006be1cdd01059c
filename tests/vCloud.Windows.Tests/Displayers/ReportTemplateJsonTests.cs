using System;
using System.Linq;
using System.Reflection;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// Report templates as the report editor reads them, in the client Common/CloudClientRun starts on the cloud
    /// server stand-in: a report begun on the records page (its row's Report) opens the editor, whose template section
    /// lists the template the client ships (DefaultReportTemplate/Default.json), its sections read back as their own
    /// section types. (The template editor, the one page that stores templates, is a plugin no feature switches on.)
    /// </summary>
    public class ReportTemplateJsonTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Lorvizo" }, Terminals = { "t-a" } } },
            new[] { new Terminal { Id = "t-a", Name = "A" } },
            new[] { new Record { Id = "r1", CreateTime = DateTime.UtcNow.AddHours(-1), TerminalId = "t-a", PatientId = "p-7" } });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheShippedTemplateIsReadBackWithItsSectionTypes()
        {
            // The client keeps the display server's address for the process (Lorvizo's static, from the first log-on).
            typeof(Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Lorvizo).GetField("_displayServerUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                ExamRecordViewModel row = null;
                Assert.True(doctor.Until(() => (row = records.ExamRecords.SingleOrDefault()) != null));

                doctor.Ui(() => row.ReportCommand.Execute(null));

                var editor = doctor.WaitShown<IReportEditorPageViewModel, ReportEditorPageViewModel>();
                ReportTemplateInfo template = null;
                Assert.True(doctor.Until(() => (template = editor.ReportTemplateSection?.SelectedTemplate) != null));
                Assert.Equal("Default", template.Name);
                Assert.True(template.ShowSeparator);
                Assert.Equal(new[] { typeof(ReportTitleSection), typeof(PatientInfoSection), typeof(ReportSection), typeof(ReportSection), typeof(ReportSection) },
                    template.Sections.Select(s => s.GetType()));
                Assert.Equal(ReportSectionType.Summary, template.Sections.Last().SectionType);
            }
        }
    }
}
