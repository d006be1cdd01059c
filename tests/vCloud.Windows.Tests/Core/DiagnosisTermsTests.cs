using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using vCloud.Windows.Helpers;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    /// <summary>
    /// The diagnosis terms page (DiagnosisTermView) on the client's platform and shipped settings: the start extracts
    /// the shipped term template the settings name and the page loads it as the default one.
    /// </summary>
    public class DiagnosisTermsTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "terms-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            AppManager.Instance.DisposeAllManagers();
            AppManager.Instance.Start();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void TheShippedTemplateLoadsAsTheDefault()
        {
            AppManager.Instance.Start();
            AppManager.Instance.Initialize(new PlatformManager(() => { }, () => { }, () => { }, _root, () => { }, () => { }, null, new DbHelper(), null, null, null, null, null, () => { }, null));

            // Logged on: the account's local store is open.
            var local = AppManager.Instance.GetManager<ILocalDataManager>();
            var profiles = local.AccountProfileConfig;
            profiles.AddOrUpate(1, "acc-1", "doctor", "secret", true, false);
            local.Store(profiles);
            local.LoadDataBeforeShowMainPage();

            var page = new TermsViewViewModel();

            Assert.Equal("Abdomen", Assert.Single(page.TermTemplates).Name);
            var category = Assert.Single(page.SelectedTermTemplate.Categories);
            Assert.NotEmpty(Assert.Single(Assert.Single(category.Applications).Items).Description);
        }
    }
}
