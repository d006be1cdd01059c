/*
 * Gathers the network feature tabs of the network settings page into one group. The constructor
 * builds the general, file server, email, FTP and RdServer tabs against the same owner and hides
 * the three optional ones unless product configuration enables them. It then flattens every
 * parameter of every tab's groups into this group's own Parameters. SelectIndex holds the selected
 * tab index and notifies only on real changes.
 */
using System.Linq.Expressions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    public class NetworkFeaturesGroupViewModel : FakeGroupViewModel
    {
        public const string NetworkFeatures = "NetworkFeatures";
        public NetworkOptionViewModel NetworkOptionVm { get; private set; }

        public FileServerOptionViewModel FileServerOptionVm { get; private set; }

        public RdOptionViewModel.EmailOptionViewModel EmailOptionVm { get; private set; }

        public FtpOptionViewModel FtpOptionVm { get; private set; }
        public RdOptionViewModel RdOptionVm { get; private set; }

        private int _selectIndex;
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                if (_selectIndex != value)
                {
                    _selectIndex = value;
                    RaisePropertyChanged(() => SelectIndex);
                }
            }
        }

        public NetworkFeaturesGroupViewModel(NetworkSettingsViewModel owner)
            :base(NetworkFeatures)
        {
            NetworkOptionVm = new NetworkOptionViewModel("General", owner);
            FileServerOptionVm = new FileServerOptionViewModel("FileServer", owner);
            // IsVisible is true only when the configuration lookup returns exactly 1; any other
            // value, 0 included, hides the tab.
            EmailOptionVm = new RdOptionViewModel.EmailOptionViewModel("EmailSettings",owner)
            {
                IsVisible = 1 == ResourceManager.GetValue("Product-OptionalFeatures", "Support Mobile data transmission via Bluetooth and E-Mail", 0)
            };

            FtpOptionVm = new FtpOptionViewModel("FTP", owner)
            {
                IsVisible = 1 == ResourceManager.GetValue("Product-OptionalFeatures", "Transfer image to FTP server", 0)
            };

            RdOptionVm = new RdOptionViewModel("RdServer",owner) { IsVisible = 1 == ResourceManager.GetValue("Product-OptionalFeatures", "vCloud", 0) };
            // _selectIndex already starts at 0, so this assignment raises no change notification.
            SelectIndex = 0;

            // Parameters are appended for every tab, hidden ones included, in the order general,
            // file server, FTP, email, RdServer, which differs from the construction order above;
            // each GroupViewModelItems read gives a fresh list object to iterate.
            var item = NetworkOptionVm.GroupViewModelItems;
            foreach (var vm in item)
            {
                Parameters.AddRange(vm.Parameters);
            }

            item = FileServerOptionVm.GroupViewModelItems;
            foreach (var vm in item)
            {
                Parameters.AddRange(vm.Parameters);
            }

            item = FtpOptionVm.GroupViewModelItems;
            foreach (var vm in item)
            {
                Parameters.AddRange(vm.Parameters);
            }

            item = EmailOptionVm.GroupViewModelItems;
            foreach (var vm in item)
            {
                Parameters.AddRange(vm.Parameters);
            }

            item = RdOptionVm.GroupViewModelItems;
            foreach (var vm in item)
            {
                Parameters.AddRange(vm.Parameters);
            }
        }
    }
}
