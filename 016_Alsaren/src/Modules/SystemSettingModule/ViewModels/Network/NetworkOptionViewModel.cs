/*
 * Builds the network tab as one group that holds a single NetworkInterfacesVM, and exposes that
 * group's parameter list.
 */
namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
    using NamedViewModelBase = Infrastructure.ViewModels.RedefineViewModels.NamedViewModelBase;

    /// <summary>
    /// NetworkOptionViewModel is the ViewModel of the network option
    /// </summary>
    public class NetworkOptionViewModel : NetworkFeatureTabViewModelBase
    {
        #region Fields
        /// <summary>
        /// The same key names both the group and the NetworkInterfacesVM inside it.
        /// </summary>
        private const string NetworkInterfaces = "NetworkInterfaces";
        #endregion

        #region propertie public

        /// <summary>
        /// 网关接口控件的集合
        /// </summary>
        public NamedList<NamedViewModelBase> NetworkInterfacesParams
        {
            // Index 0 relies on CreateParameters adding this group as the first and only item.
            // There is no item at that index until CreateParameters has run.
            get { return GroupViewModelItems[0].Parameters; }
        }
        #endregion

        /// <summary>
        /// Constructor of the NetworkOptionViewModel ViewModel
        /// </summary>
        public NetworkOptionViewModel(string name, NetworkSettingsViewModel parent)
            : base(name, parent)
        {
        }

        #region Protected Methods

        /// <summary>
        /// 创建所有的Fields
        /// </summary>
        protected override void CreateParameters()
        {
            GroupViewModel networkInterfaces = new GroupViewModel(NetworkInterfaces);
            // The interface list is the group's only parameter, so NetworkInterfacesParams holds
            // exactly this one entry.
            networkInterfaces.Parameters.Add(new NetworkInterfacesVM(NetworkInterfaces));
            AddGroupViewModelItem(networkInterfaces);
        }
        #endregion
    }
}
