using System;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Services;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Services.SystemServices;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Server;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// The ultrasound display's frequent comments, in the client Common/CloudClientRun starts on the cloud server
    /// stand-in, with the display's services as its panel registers them (AlsarenMultiDisplayPanel.Initialize: the
    /// resource manager, the display's setting manager in the client's language, the comment manager): a user's list
    /// is kept per application in the user folder's file of the current language. The panel itself can't be made
    /// under Mono (it is a WPF control).
    /// </summary>
    public class DisplayCommentsTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret" } });
        private readonly IServiceManager _previous = ServiceManager.Instance;

        public void Dispose()
        {
            ServiceManager.SetServiceManager(_previous);
            _server.Dispose();
        }

        [Fact]
        public void AListSavedForAnApplicationIsGivenBackForItAndForItsCopies()
        {
            using (new CloudClientRun(_server, "doctor", "secret"))
            {
                ServiceManager.SetServiceManager(new ServiceManagerImpl());
                ResourceManager.Initialize(new LorvizoResourceManager());
                var language = AppManager.Instance.GetManager<ISystemManager>().GetValue("Language", (string)null);
                var settings = new LorvizoSystemSettingManager(language);
                ServiceManager.Instance.RegisterService(typeof(ISystemSettingManager), settings);
                var comments = new LorvizoCommentManager();
                var carotid = new ApplicationInfo { Id = "Carotid", CategoryName = "Vascular" };
                var copy = new ApplicationInfo { Id = "MyCarotid", OriginalId = "Carotid", CategoryName = "Vascular" };
                var file = Path.Combine(settings.ParseUserFolderPath("Comments"), language + ".xml");
                File.Delete(file);

                comments.UpdateComments(carotid, new[] { "Plaque", "IMT" });

                Assert.Equal(new[] { "Plaque", "IMT" }, comments.GetComments(carotid));
                Assert.Equal(new[] { "Plaque", "IMT" }, comments.GetComments(copy));
                Assert.Empty(comments.GetComments(new ApplicationInfo { Id = "Thyroid", CategoryName = "SmallParts" }));
                Assert.Contains("Version:1.0", File.ReadAllText(file));
                File.Delete(file);
            }
        }
    }
}
