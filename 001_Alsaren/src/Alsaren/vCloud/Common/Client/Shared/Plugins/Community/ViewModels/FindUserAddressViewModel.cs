/*
 * View model for a contact found in a search. It wraps a LocalUserAddress and, at construction,
 * copies the address's avatar, name, nickname, hospital, region and phone into notifying
 * properties. Touching the item opens that contact's profile page. The avatar and the display name
 * can be replaced later through two public update methods, and a null or empty avatar always falls
 * back to the default user avatar.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class FindUserAddressViewModel : AddressViewModelBase<LocalUserAddress>
    {
        private string _nickName;

        private string _hospital;

        private string _region;

        private string _phone;

        public string NickName
        {
            get => _nickName;
            protected set
            {
                _nickName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public string Hospital
        {
            get => _hospital;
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

        public FindUserAddressViewModel(LocalUserAddress address) : base(address)
        {
            // Runs after the base constructor has stored Address; the address is dereferenced
            // here, so it must not be null.
            SetUserAvatar(address.SmallAvatar);
            // DisplayName comes from Name, not from NickName.
            DisplayName = address.Name;
            NickName = address.NickName;
            Hospital = address.Hospital;
            Region = address.Region;
            Phone = address.Phone;
        }

        public void UpdateUserAvatar(byte[] smallAvatar)
        {
            // Uses the same fallback as the constructor, so passing an empty array shows the
            // default avatar.
            SetUserAvatar(smallAvatar);
        }

        public void UpdateDisplayName(string displayName)
        {
            DisplayName = displayName;
        }


        private void SetUserAvatar(byte[] smallAvatar)
        {
            // Null and zero-length arrays are treated alike: new byte[0] gives the default user
            // avatar.
            if (smallAvatar == null || smallAvatar.Length == 0)
            {
                Icon = LoadImageHelper.LoadDefaultUserAvatar();
                return;
            }
            Icon = smallAvatar;
        }

        #region Implement ViewModelBase Command
        protected override async void OnTouchCommandExecute(object obj)
        {
            // Opens the profile with the current Id, DisplayName and Icon, so changes made through
            // the update methods carry over.
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IContactProfilePageViewModel>(new ContactProfilePageViewModel(Id, DisplayName, Icon, false),false);
        }
        #endregion
    }
}
