using System;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Services;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Services.SystemServices;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// The ultrasound display's frequent comments, as its panel registers the comment manager: a
    /// user's list is kept per application in the user folder of the current language.
    /// </summary>
    public class DisplayCommentsTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "display-comments-" + Guid.NewGuid().ToString("N"));
        private readonly IServiceManager _previous = ServiceManager.Instance;

        public DisplayCommentsTests()
        {
            ServiceManager.SetServiceManager(new ServiceManagerImpl());
            ServiceManager.Instance.RegisterService(typeof(ISystemSettingManager), new InterfaceDouble<ISystemSettingManager>()
                .Answer("ParseUserFolderPath", args => Path.Combine(_root, (string)args[0])).Object);
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>().Answer("GetValue", "English").Object);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            ServiceManager.SetServiceManager(_previous);
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        [Fact]
        public void AListSavedForAnApplicationIsGivenBackForItAndForItsCopies()
        {
            var comments = new LorvizoCommentManager();
            var carotid = new ApplicationInfo { Id = "Carotid", CategoryName = "Vascular" };
            var copy = new ApplicationInfo { Id = "MyCarotid", OriginalId = "Carotid", CategoryName = "Vascular" };

            comments.UpdateComments(carotid, new[] { "Plaque", "IMT" });

            Assert.Equal(new[] { "Plaque", "IMT" }, comments.GetComments(carotid));
            Assert.Equal(new[] { "Plaque", "IMT" }, comments.GetComments(copy));
            Assert.Empty(comments.GetComments(new ApplicationInfo { Id = "Thyroid", CategoryName = "SmallParts" }));
            Assert.Contains("Version:1.0", File.ReadAllText(Path.Combine(_root, "Comments", "English.xml")));
        }
    }
}
