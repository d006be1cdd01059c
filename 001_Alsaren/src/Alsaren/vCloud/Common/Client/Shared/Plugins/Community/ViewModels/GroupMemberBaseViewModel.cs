/*
 * Base for group member cells: it holds the table member, the UI manager taken from the app
 * manager, a change-notifying Icon and a TappedCommand. A tap is forwarded to the subclass's
 * OnTappedExecute.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public abstract class GroupMemberBaseViewModel : ViewModel
    {
        protected readonly LocalTableMember TableMember;
        protected readonly IUIManager UiManager;

        private byte[] _icon;
        public byte[] Icon
        {
            get => _icon;
            protected set
            {
                // Compares array references, so assigning a new array with the same bytes still
                // raises a change.
                if (_icon == value) { return; }
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public ButtonCommand TappedCommand { get; }

        /// <summary>
        /// Null when the cell was built with a null member.
        /// </summary>
        public string MemberId => TableMember?.MemberId;

        protected GroupMemberBaseViewModel(LocalTableMember tableMember)
        {
            TableMember = tableMember;
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            TappedCommand = new ButtonCommand(OnTappedExecute);
        }

        protected abstract void OnTappedExecute(object obj);
    }
}
