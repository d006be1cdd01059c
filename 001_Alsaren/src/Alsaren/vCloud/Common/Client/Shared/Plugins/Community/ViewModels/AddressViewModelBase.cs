/*
 * Base view model that wraps one address of type T as a selectable list item. It keeps an icon, a
 * display name and a checked flag, and each raises a change notification when set. Two commands
 * toggle or clear the check, and a touch command runs an action that each subclass supplies. An
 * optional predicate passed to the constructor can refuse any attempt to check the item, but
 * unchecking is never refused.
 */
using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public abstract class AddressViewModelBase<T> : ViewModel, IAddressViewModel where T: IAddress
    {
        /// <summary>
        /// Optional veto that is consulted only when Checked is set to true; when it is null,
        /// checking is never refused.
        /// </summary>
        private readonly Func<bool> _checkFunc;

        private byte[] _icon;
        private string _displayName;
        private bool _checked;

        public ButtonCommand TouchCommand { get; }

        public byte[] Icon
        {
            get => _icon;
            protected set
            {
                // Byte arrays compare by reference, so a new array with identical bytes still
                // counts as a change and raises a notification.
                if (_icon == value) return;
                _icon = value;
                OnPropertyChanged(() => Icon);
            }
        }

        public string DisplayName
        {
            get => _displayName;
            protected set
            {
                // Unlike Icon, this raises a notification even when the name has not changed.
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        /// <summary>
        /// Unlike Name, this has no null-conditional, so a null Address makes Id throw.
        /// </summary>
        public string Id => Address.Id;

        public string Name => Address?.DisplayName;

        public T Address { get; }

        public bool Checked
        {
            get => _checked;
            set
            {
                // A refused check returns without storing the value or raising a notification;
                // setting the value to false skips the predicate entirely.
                if (value && _checkFunc != null && !_checkFunc.Invoke())
                {
                    return;
                }
                _checked = value;
                OnPropertyChanged(() => Checked);
            }
        }

        public ICommand CheckedCommand { get; }

        public ICommand UnCheckedCommand { get; }

        public bool HasBeenAdded { get; set; }

        public bool HasGroup { get; set; }

        protected AddressViewModelBase(T address, Func<bool> checkFunc = null)
        {
            _checkFunc = checkFunc;
            Address = address;
            TouchCommand = new ButtonCommand(OnTouchCommandExecute);
            CheckedCommand = new RelayCommand(OnCheckedCommandExecute);
            // Clears the check directly, because the predicate only guards true.
            UnCheckedCommand = new RelayCommand(() => Checked = false);
            
        }

        private void OnCheckedCommandExecute()
        {
            // The toggle goes through the Checked setter, so turning the check on can still be
            // refused by the predicate.
            Checked = !Checked;
        }

        /// <summary>
        /// Wired to TouchCommand in the constructor, so each concrete subclass decides what a touch
        /// does.
        /// </summary>
        protected abstract void OnTouchCommandExecute(object obj);

        /// <summary>
        /// Returns the wrapped address upcast to IAddress.
        /// </summary>
        public IAddress GetAddress()
        {
            return Address;
        }
    }
}
