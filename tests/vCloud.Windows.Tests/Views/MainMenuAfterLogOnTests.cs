using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The client as App starts it (Common/CloudClientRun: App's registrations and helpers), on the cloud server
    /// stand-in, makes the main page as MainWindow does: once the right log-on has closed the log-on page, the main page
    /// is visible, its menu lists the account's features and its first entry's page, the Live page, is shown; the
    /// account's details load (its organization) and the Live page lists its terminal.
    /// </summary>
    public class MainMenuAfterLogOnTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Training", "Live" }, Terminals = { "t1" } } },
            new[] { new Terminal { Id = "t1", Name = "A", OrganizationId = "o-1", SupportLive = true } });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ARightLogOnShowsTheMainPageWithTheAccountsFeaturesAsItsMenu()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var live = doctor.WaitShown<ITerminalsPageViewModel, TerminalsPageViewModel>();
                var menu = new List<IMainMenuItemViewModel>();
                doctor.Ui(() => menu.AddRange(doctor.MainPage.MainMenuItems));

                Assert.True(doctor.MainPage.IsVisible);
                Assert.Equal(new[] { "Live", "Training" }, menu.Select(m => m.PluginType.ToString()));
                Assert.Same(menu[0], live);
                var accounts = AppManager.Instance.GetManager<IAccountManager>();
                Assert.True(doctor.Until(() => accounts.Organizations.SingleOrDefault()?.Id == "o-1" && live.Terminals.Count == 1));
            }
        }
    }
}
