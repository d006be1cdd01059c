using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Helpers;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Tests.Displayers;
using vCloud.Windows.Utilities;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The work orders (WorkOrderSystemView, WorkOrderView) of the client as App starts it, on the cloud server stand-in:
    /// the account's two orders are shown first, filtered by patient name; one is made for its terminal, doctor and
    /// package (refused without a last name), edited and deleted, each kept in workorders.json. The pages' windows are
    /// stood in for: a page shown is kept, the log-on page logs on.
    /// </summary>
    public class WorkOrdersTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "a-1", Name = "ann", Password = "pw", Terminals = { "t-1" }, Features = { "WorkOrderStystem" } } },
            new[] { new Terminal { Id = "t-1", Name = "US-1", OrganizationId = "o-1" } });
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "workorders-" + Guid.NewGuid().ToString("N"));
        private readonly List<IPageViewModel> _shown = new List<IPageViewModel>();
        private MainPageViewModel _main;

        public void Dispose()
        {
            _main?.Dispose();
            ClientPluginContainer.ClearCache();
            ClientPluginContainer.Dispose();
            ((LocalDataManager)AppManager.Instance.GetManager<ILocalDataManager>()).ClearCache();
            AppManager.Instance.DisposeAllManagers();
            AppManager.Instance.Start();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AnAccountListsFiltersMakesEditsAndDeletesItsWorkOrders()
        {
            var data = _server.Server.Data;
            var json = Path.Combine(_server.Folder, "workorders.json");
            data.Packages.Add(new DiagnosisPackage { Id = "p-1", Name = "Liver", OrganizationId = "o-1" });
            foreach (var name in new[] { "Lee", "Park" })
            {
                data.WorkOrders.Add(new WorkOrder { Id = name, OrganizationId = "o-1", TerminalId = "t-1", LastName = name, AppointmentTime = DateTime.UtcNow.AddDays(1) });
            }
            var hints = new List<string>();
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", a => { ((Action)a[0])(); return null; }).Object;
            PlatformManager platform = null;
            platform = new PlatformManager(AppRegistrations.RegisterClientConfiguration, () => { }, () => { }, _folder, () => AppRegistrations.RegisterPluginCreators(platform),
                () => { }, dispatcher, new DbHelper(), new ImageHelper(), new QrCodeImageCreator(), null, null, null, () => { }, null);
            AppManager.Instance.Start();
            AppManager.Instance.Initialize(platform);
            AppManager.Instance.GetManager<ISystemManager>().GetParameter<IntParameter>("Port").Value = _server.Server.Port;
            AppManager.Instance.GetManager<IvCloudClientManager>().ResetClientLeafWithLock();
            var ui = AppManager.Instance.GetManager<IUIManager>();
            ui.RegisterHintMessageIndicatorCreator(() => new InterfaceDouble<IHintMessageIndicator>().Answer("Show", a => { hints.Add((string)a[0]); return null; }).Object);
            ui.RegisterMessageBoxCreator((t, m, b, o, n, p) =>
                new InterfaceDouble<IMessageBox>().Answer("Show", b == MessageBoxButtonEnum.YesNo ? MessageBoxResult.Yes : MessageBoxResult.Ok).Object);
            Page<ILoginPageViewModel>(ui);
            Page<IWorkOrderSystemPageViewModel>(ui);
            Page<IWorkOrderPageViewModel>(ui);
            // The account's feature as the main page's feature map makes its plugin (none other: the first is the home
            // page): AccountManager hands on no WorkOrderStystem feature (CallFeatureCollectionChanged leaves it out).
            ClientPluginContainer.ClearCache();
            ClientPluginContainer.SychronizePlugins(new[] { PluginType.WorkOrderStystem }, new PluginType[0]);

            _main = new MainPageViewModel(LoginSource.Manual);
            var list = Shown<WorkOrderSystemViewModel>(l => !l.IsBusy && l.WorkOrders.Count == 2);
            list.Filter.PatientName = "Lee";
            list.SearchCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => !list.IsBusy && list.WorkOrders.Count == 1, 10000));
            Assert.Equal("Lee", list.WorkOrders[0].Model.LastName);

            list.NewCommand.Execute(null);
            var form = Shown<WorkOrderViewModel>(f => f.SelectedDoctor != null);
            form.SubmitCommand.Execute(null);
            Assert.Equal(new[] { "PatientNameRequired" }, hints);
            form.LastName = "Cole";
            form.Packages.Single().IsSelected = true;
            form.SubmitCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => list.WorkOrders.Count == 2, 10000));
            var made = data.WorkOrders.Single(w => w.LastName == "Cole");
            Assert.Equal(new[] { "t-1", "a-1", "p-1" }, new[] { made.TerminalId, made.DoctorId, made.Packages.Single() });
            Assert.Contains("Cole", File.ReadAllText(json));

            list.SelectedWorkOrder = list.WorkOrders[0];
            list.EditCommand.Execute(null);
            var edit = Shown<WorkOrderViewModel>(f => f != form && f.SelectedDoctor != null);
            edit.LastName = "Hart";
            edit.SubmitCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => made.LastName == "Hart", 10000));

            list.DeleteCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => list.WorkOrders.Count == 1 && data.WorkOrders.Count == 2, 10000));
            Assert.DoesNotContain("Hart", File.ReadAllText(json));
        }

        private T Shown<T>(Func<T, bool> ready) where T : class
        {
            T page = null;
            Assert.True(SpinWait.SpinUntil(() => { lock (_shown) page = _shown.OfType<T>().LastOrDefault(); return page != null && ready(page); }, 10000));
            return page;
        }

        /// <summary>
        /// A page's window: its show keeps the page; the log-on page's types the account and ends as the page closes.
        /// </summary>
        private void Page<T>(IUIManager ui) where T : IPageViewModel
        {
            ui.RegisterPageCreator<T>(() =>
            {
                IPageViewModel page = null;
                return new InterfaceDouble<IPage>().Answer("set_ViewModel", a => { page = (IPageViewModel)a[0]; return null; }).Answer("ShowPageAsync", a =>
                {
                    lock (_shown) _shown.Add(page);
                    if (!(page is LoginPageViewModel logOn)) return Task.CompletedTask;
                    var closed = new TaskCompletionSource<bool>();
                    logOn.ClosedRequest += (s, e) => closed.TrySetResult(true);
                    logOn.AccountName = "ann";
                    logOn.Password = "pw";
                    logOn.LoginCommand.Execute(null);
                    return closed.Task;
                }).Object;
            });
        }
    }
}
