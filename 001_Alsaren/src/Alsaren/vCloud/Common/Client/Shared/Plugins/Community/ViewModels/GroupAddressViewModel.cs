/*
 * Wraps a stored group address as a selectable list entry that always shows the default group
 * avatar and the group's name, and opens the group's info page when touched.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class GroupAddressViewModel : AddressViewModelBase<LocalGroupAddress>
    {
        public GroupAddressViewModel(LocalGroupAddress groupAddress, global::System.Func<bool> checkFunc = null)
            : base(groupAddress, checkFunc)
        {
            Icon = LoadImageHelper.LoadDefaultGroupAvatar();
            DisplayName = groupAddress.Name;
        }

        protected override async void OnTouchCommandExecute(object obj)
        {
            // Builds the info page from the base class's Id and Name rather than from DisplayName.
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<Interfaces.IGroupInfoPageViewModel>(new GroupInfoPageViewModel(Id, Name), false, true);
        }
    }
}
