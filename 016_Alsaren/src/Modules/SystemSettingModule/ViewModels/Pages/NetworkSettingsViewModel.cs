/*
 * Network settings page built around a single NetworkFeaturesGroupViewModel, which
 * CreateParameters adds as the page's first group before initializing it. Initialization, saving,
 * change checks and activation each reach into the tabs that group owns. InitializeParameters
 * loads every tab's groups and refreshes FTP and RD status. Save holds a remote-diagnosis
 * connection-change lock while it pushes RD server configuration, runs the base save and saves the
 * file server path group. CheckValueIfChanged and OnIsActiveChanged also cover the file server
 * group.
 */
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.RemoteDiagnosis;
using Alsaren.Modules.SystemSettingModule.ViewModels.Network;
using Alsaren.Modules.SystemSettingModule.ViewModels.RemoteDiagnosis;
using Alsaren.Services.SystemServices.ManagedNetwork;
using IDisposable = System.IDisposable;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    public class NetworkSettingsViewModel : ListPageViewModel
    {
        private readonly INetworkManager _networkManager;

        #region Field

        /// <summary>
        /// Name that the general tab's first group must have for OnIsActiveChanged to pass activity
        /// on to the interface list and the server group.
        /// </summary>
        public const string NetworkInterfaces = "NetworkInterfaces";

        /// <summary>
        /// Group name looked up in the file server tab by Server and by OnIsActiveChanged.
        /// </summary>
        public const string GroupKeyServer = "Server";

        #endregion Field

        #region Property

        public SingleStringViewModel Server
        {
            get
            {
                // The server group is looked up in the file server tab of the network features
                // group; null is returned when it is not there.
                var networkGroup = GroupViewModels.FirstOrDefault() as NetworkFeaturesGroupViewModel;
                // Only the first page group is examined, and the group found must be named
                // GroupKeyServer and be a ServerPathGroupViewModel for a folder to come back.
                var server = networkGroup == null ? null : networkGroup.FileServerOptionVm.GroupViewModelItems.FirstOrDefault(x => x.Name == GroupKeyServer) as ServerPathGroupViewModel;
                return server == null ? null : (SingleStringViewModel) server.Folder;
            }
        }

        #endregion Property

        #region Constructor

        public NetworkSettingsViewModel(string description, SystemSettingWindowViewModel parent)
            : base(description, parent)
        {
            _networkManager = ServiceManager.Instance.GetService<INetworkManager>();
            // _networkManager is assigned before this call, so it is already set when
            // CreateParameters and InitializeParameters run.
            CreateParameters();
        }

        #endregion Constructor

        #region Method

        #region Public Method

        public override void InitializeParameters()
        {
            // Returns without doing anything unless the first page group is the network features
            // group that CreateParameters adds.
            var firstOrDefault = GroupViewModels.FirstOrDefault();
            if (firstOrDefault == null)
            {
                return;
            }
            var networkGroup = firstOrDefault as NetworkFeaturesGroupViewModel;
            if(networkGroup== null)
            {
                return;
            }

            var networkOptionItems = networkGroup.NetworkOptionVm.GroupViewModelItems;
            foreach (var item in networkOptionItems)
            {
                InitializeGroupViewModelParameters(item);
            }

            var fileServerOptionItems = networkGroup.FileServerOptionVm.GroupViewModelItems;
            foreach (var item in fileServerOptionItems)
            {
                InitializeGroupViewModelParameters(item);
            }

            var ftpOptionItems = networkGroup.FtpOptionVm.GroupViewModelItems;
            foreach (var item in ftpOptionItems)
            {
                InitializeGroupViewModelParameters(item);
            }
            // FTP status is refreshed only after every FTP group has been initialized, and RD
            // status is handled the same way below.
            networkGroup.FtpOptionVm.UpdateFptGroupStatus();

            var rdOptionItems = networkGroup.RdOptionVm.GroupViewModelItems;
            foreach (var item in rdOptionItems)
            {
                InitializeGroupViewModelParameters(item);
            }
            networkGroup.RdOptionVm.UpdateRdGroupStatus();

            var emailOptionItems = networkGroup.EmailOptionVm.GroupViewModelItems;
            foreach (var item in emailOptionItems)
            {
                InitializeGroupViewModelParameters(item);
            }
        }

        /// <summary>
        /// Returns false when the base save fails or the network group is missing.
        /// </summary>
        public override bool Save()
        {
            // The lock is taken only when the remote-diagnosis service is registered, and the
            // finally block releases it whether the save returns or throws.
            IDisposable disposable = null;
            var service = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
            if (service != null)
            {
                disposable = service.LockConnectionChange();
            }

            try
            {
                var saved = false;
                // Unlike the other members, this finds the group by its NetworkFeatures name
                // instead of taking the first group.
                var networkGroup = GroupViewModels.FirstOrDefault(x => x.Name == NetworkFeaturesGroupViewModel.NetworkFeatures) as NetworkFeaturesGroupViewModel;
                if (networkGroup != null)
                {
                    var rdVm = networkGroup.RdOptionVm.GroupViewModelItems.FirstOrDefault(x => x.Name == "RdGroup") as RdGroupViewModel;
                    if (rdVm != null)
                    {
                        // This runs before base.Save, so any values it updates are saved with the
                        // rest.
                        rdVm.UpdateServersConfiguartion();
                    }

                    saved = base.Save();
                    if (saved)
                    {
                        // The file server path group is saved only after the base save succeeds,
                        // and only when it is the first file server group.
                        var serverPath = networkGroup.FileServerOptionVm.GroupViewModelItems.FirstOrDefault();
                        if (serverPath is ServerPathGroupViewModel)
                        {
                            ((ServerPathGroupViewModel) serverPath).Save();
                        }
                    }
                }

                return saved;
            }
            finally
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        public override bool CheckValueIfChanged()
        {
            // A change reported by the base check wins at once; otherwise the first file server
            // group is asked, if it is a ServerPathGroupViewModel.
            if (base.CheckValueIfChanged())
            {
                return true;
            }

            var networkOption = GroupViewModels.FirstOrDefault();
            if (networkOption is NetworkFeaturesGroupViewModel)
            {
                var item = ((NetworkFeaturesGroupViewModel) networkOption).FileServerOptionVm.GroupViewModelItems.FirstOrDefault();
                if (item is ServerPathGroupViewModel)
                {
                    if (((ServerPathGroupViewModel) item).CheckValueIfChanged())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion Public Method

        #region Protected Method

        protected sealed override void CreateParameters()
        {
            var choiceGroup = new NetworkFeaturesGroupViewModel(this);
            GroupViewModels.Add(choiceGroup);
            // InitializeParameters reads the first page group, so it must run after the Add.
            InitializeParameters();
        }

        #endregion Protected Method

        #region Override

        protected override void OnIsActiveChanged()
        {
            foreach (var item in GroupViewModels)
            {
                if (item is NetworkFeaturesGroupViewModel)
                {
                    var vm = (NetworkFeaturesGroupViewModel)item;
                    // The interface list and the server group both receive the page's IsActive
                    // only when the general tab's first group is named NetworkInterfaces; the
                    // interface list is taken as that group's first parameter.
                    if (vm.NetworkOptionVm.GroupViewModelItems.First().Name == NetworkInterfaces)
                    {
                        var the = vm.NetworkOptionVm.GroupViewModelItems[0].Parameters.FirstOrDefault() as NetworkInterfacesVM;

                        if (the != null)
                        {
                            the.IsActive = IsActive;
                        }

                        var server = vm.FileServerOptionVm.GroupViewModelItems.FirstOrDefault(x => x.Name == GroupKeyServer);
                        if (server != null)
                        {
                            server.IsActive = IsActive;
                        }
                    }
                }
            }
        }

        #endregion Override
        #endregion Method
    }
}
