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
        private readonly Platform _platform = new Platform();

        public ReportTemplateJsonTests()
        {
            Directory.CreateDirectory(_platform.DefaultReportTemplateFolder);
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(_platform);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            Directory.Delete(_platform.VCloudFolder, true);
        }

        [Fact]
        public void ASectionIsWrittenAndReadBackAsItsOwnType()
        {
            var converter = new ReportSectionJsonConverter();
            var section = new PatientInfoSection { Name = "PatientInfo", Index = 1, DisplayColumns = 3 };
            section.PatientInfos.Add(new PatientInfo { PatientInfoType = PatientInfoType.Age, Name = "Age" });

            var json = JsonConvert.SerializeObject(section, converter);
            var read = JsonConvert.DeserializeObject<ReportSection>(json, converter);

            var patient = Assert.IsType<PatientInfoSection>(read);
            Assert.Equal(ReportSectionType.PatientInfo, patient.SectionType);
            Assert.Equal(3, patient.DisplayColumns);
            Assert.Equal(PatientInfoType.Age, patient.PatientInfos.Single().PatientInfoType);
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

        /// <summary>
        /// The host program's platform: only the folders the template store reads.
        /// </summary>
        private class Platform : IPlatformManager
        {
            public string VCloudFolder { get; } = Path.Combine(Path.GetTempPath(), "vcloud-" + Guid.NewGuid().ToString("N"));
            public string AccountIdFolder { get => Path.Combine(VCloudFolder, "acc-1"); set { } }
            public string DefaultReportTemplateFolder { get => Path.Combine(VCloudFolder, "DefaultTemplates"); set { } }
            public string DefaultReportTemplatePath { get; set; }
            public ISettingHelper SettingHelper => null;
            public OSType OSType => OSType.Windows;
            public LoginSource LoginSource => LoginSource.PC;
            public string ImageResourceFolder => VCloudFolder;
            public string RootFolderPath => VCloudFolder;
            public string TermsFolder => VCloudFolder;
            public string FontFolder => VCloudFolder;
            public string UserDefinedXmlTermsFolder => VCloudFolder;
            public bool LockScreenBright { set { } }
            public float Scale => 1;
            public IMainDispatcher MainDispatcher => null;
            public IInteligentAudioManager InteligentAudioManager => null;
            public IDbHelper DbHelper => null;
            public IImageHelper ImageHelper => null;
            public IUserSettingHelper UserCommonSettingHelper => null;
            public IContactsHelper ContactsHelper => null;
            public IDialogHelper DialogHelper => null;
            public IKeyboardHelper KeyboardHelper => null;
            public IQrCodeImageCreator QrCodeImageCreator => null;
            public IPushHelper PushHelper => null;
            public ILivePlayManager LivePlayManager => null;
            public void InitializeCommon() { }
            public void ShowSplashWindow() { }
            public void LoadThemesResources() { }
            public void RegisterPluginCreators() { }
            public void RegisterPageCreators() { }
            public byte[] GetSystemIcon(SystemIcon systemIcon) => null;
            public IEnumerable<string> GetStorageDisk() => new string[0];
            public void ApplicationShutdown() { }
            public void ApplicationMoveToBackground() { }
            public void ApplicationRestart() { }
            public global::vCloud.Windows.Utilities.IDeviceManager DeviceManager => null;
            public bool IsCarotidOem => false;
            public void Dispose() { }
        }
    }
}
