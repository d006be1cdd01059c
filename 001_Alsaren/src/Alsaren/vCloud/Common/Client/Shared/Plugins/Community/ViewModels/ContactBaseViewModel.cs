/*
 * Base for contact list rows. It holds the avatar, display name, summary and "added" state, and
 * exposes an AddCommand whose action subclasses supply. Each setter raises PropertyChanged only
 * when the value actually changes. While HasBeenAdded is true, the AddCommand is hidden and
 * AddedText shows in its place. The contacts, group and UI managers are fetched once in the
 * constructor for subclasses to use.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public abstract class ContactBaseViewModel : DeletedViewModel
    {
        protected readonly IContactsManager ContactsManager;
        protected readonly IGroupManager GroupManager;
        protected readonly IUIManager UiManager;

        private byte[] _avatar;

        public byte[] Avatar
        {
            get { return _avatar; }
            protected set
            {
                // Arrays compare by reference here, so a new array holding the same bytes still
                // counts as a change and raises a notification.
                if (_avatar == value) return;
                _avatar = value;
                OnPropertyChanged();
            }
        }

        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            protected set
            {
                if (_displayName == value) return;
                _displayName = value;
                OnPropertyChanged();
            }
        }

        private string _summary;

        public string Summary
        {
            get { return _summary; }
            set
            {
                if (_summary == value) return;
                _summary = value;
                OnPropertyChanged();
            }
        }

        private bool _hasBeenAdded;
        public bool HasBeenAdded
        {
            get => _hasBeenAdded;
            set
            {
                if (_hasBeenAdded == value)
                    return;

                _hasBeenAdded = value;
                // The button stays visible only until the contact counts as added. Because the
                // field starts false, assigning false first changes nothing and leaves the
                // button's visibility as it was created.
                AddCommand.IsVisible = !_hasBeenAdded;
                OnPropertyChanged();
            }
        }

        private string _addedText;
        public string AddedText
        {
            get { return _addedText; }
            set
            {
                if (_addedText == value) return;
                // The value stored is the translation of the given key, so the property holds
                // display text and not the key that was passed in.
                _addedText = value.Translate();
                OnPropertyChanged();
            }
        }

        public ButtonCommand AddCommand { get; }

        protected ContactBaseViewModel(string addCommandDescription)
        {
            ContactsManager = AppManager.Instance.GetManager<IContactsManager>();
            GroupManager = AppManager.Instance.GetManager<IGroupManager>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();

            AddCommand = new ButtonCommand(AddCommandExecute, addCommandDescription);
            // This default label key is overwritten by subclasses that set their own label.
            AddedText = "BeenAdded";
        }

        /// <summary>
        /// 设置头像 为空设置默认头像
        /// </summary>
        protected void SetUserAvatar(byte[] smallAvatar)
        {
            // A null array and an empty one both fall back to the default user avatar.
            if (smallAvatar == null || smallAvatar.Length == 0)
            {
                Avatar = LoadImageHelper.LoadDefaultUserAvatar();
                return;
            }

            Avatar = smallAvatar;
        }

        protected abstract void AddCommandExecute(object obj);
    }
}
