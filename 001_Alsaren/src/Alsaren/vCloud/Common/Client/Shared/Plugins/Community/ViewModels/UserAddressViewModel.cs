/*
 * Wraps a stored user address as a list entry showing an avatar, a display name and three profile
 * fields. The constructor copies each value from the address once. The public update methods let
 * callers refresh the avatar and name later without rebuilding the entry. Touching the entry opens
 * the contact's profile page.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class UserAddressViewModel : AddressViewModelBase<LocalUserAddress>
    {
        private string _hospital;
        private string _region;
        private string _phone;
        public UserAddressViewModel(LocalUserAddress userAddress, global::System.Func<bool> checkFunc = null)
            :base(userAddress, checkFunc)
        {
            SetUserAvatar(userAddress.SmallAvatar);
            DisplayName = userAddress.DisplayName;
            Hospital = userAddress.Hospital;
            Region = userAddress.Region;
            Phone = userAddress.Phone;
        }
        public string Hospital
        {
            get => _hospital;
            // Each of these setters raises a change notification on every set, even when the value
            // is the same.
            protected set
            {
                _hospital = value;
                OnPropertyChanged(() => Hospital);
            }
        }
        public string Region
        {
            get => _region;
            protected set
            {
                _region = value;
                OnPropertyChanged(() => Region);
            }
        }
        public string Phone
        {
            get => _phone;
            protected set
            {
                _phone = value;
                OnPropertyChanged(() => Phone);
            }
        }
        public void UpdateUserAvatar(byte[] smallAvatar)
        {
            SetUserAvatar(smallAvatar);
        }
        public void UpdateDisplayName(string displayName)
        {
            DisplayName = displayName;
        }
        /// <summary>
        /// A null or zero-length byte array falls back to the default user avatar, so an empty
        /// array is never assigned to Icon.
        /// </summary>
        private void SetUserAvatar(byte[] smallAvatar)
        {
            if (smallAvatar == null || smallAvatar.Length == 0)
            {
                Icon = LoadImageHelper.LoadDefaultUserAvatar();
            }
            else
            {
                Icon = smallAvatar;
            }
        }

        protected override async void OnTouchCommandExecute(object obj)
        {
            // Passes Icon, which may be the default avatar chosen in SetUserAvatar, as the profile
            // picture.
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<Interfaces.IContactProfilePageViewModel>(new ContactProfilePageViewModel(Id, DisplayName, Icon, false), false, true);
        }

    }
}
