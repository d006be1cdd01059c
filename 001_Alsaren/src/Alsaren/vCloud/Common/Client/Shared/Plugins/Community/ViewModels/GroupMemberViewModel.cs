/*
 * Shows one group member with avatar and name taken from its table member, and opens that member's
 * contact profile when tapped.
 */
using GalaSoft.MvvmLight.Command;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// 群组成员ViewModel
    /// </summary>
    public class GroupMemberViewModel : GroupMemberBaseViewModel
    {
        private string _displayName;

        public string DisplayName
        {
            get => _displayName;
            // The setter is protected and raises a change notice only when the name actually
            // changes.
            protected set
            {
                if (_displayName == value)
                {
                    return;
                }

                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public GroupMemberViewModel(LocalTableMember tableMember) : base(tableMember)
        {
            Icon = tableMember.DisplaySmallAvatar;
            DisplayName = tableMember.MemberName;
        }

        protected override void OnTappedExecute(object obj)
        {
            // A disabled command ignores the tap; otherwise the profile page gets the member's id,
            // name and small avatar.
            if (!TappedCommand.IsEnabled)
            {
                return;
            }
            UiManager.ShowPageAsync<IContactProfilePageViewModel>(new ContactProfilePageViewModel(TableMember.MemberId, TableMember.MemberName, TableMember.DisplaySmallAvatar, false), false, true);
        }
    }
}
