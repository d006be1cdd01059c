/*
 * Represents the add and delete buttons that sit in the group member grid beside real members. It
 * takes its icon from the operation it wraps and, when tapped, opens the add-member or
 * delete-member page for the wrapped group id.
 */
using GalaSoft.MvvmLight.Command;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Models;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// GroupMemberButtonViewModel
    /// </summary>
    public class GroupMemberButtonViewModel: GroupMemberBaseViewModel
    {
        private readonly GroupOperationButton _groupOperation;

        /// <summary>
        /// Passes null to the base because a button has no table member behind it.
        /// </summary>
        public GroupMemberButtonViewModel(GroupOperationButton groupOperation) : base(null)
        {
            _groupOperation = groupOperation;
                                    
            Icon = groupOperation.DisplaySmallAvatar;
        }

        protected override void OnTappedExecute(object obj)
        {
            // Returns without navigating when the command is disabled or no operation was given;
            // otherwise the button type picks which page to open, and each page is given the
            // wrapped group id.
            if (!TappedCommand.IsEnabled)
            {
                return;
            }

            if (_groupOperation ==null)
            {
                return;
            }

            if (_groupOperation.ButtonType == ButtonTypeEnum.Add)
            {
                UiManager.ShowPageAsync<IAddGroupMemberPageViewModel>(new AddGroupMemberPageViewModel(_groupOperation.GroupId), false, false);
            }

            if (_groupOperation.ButtonType == ButtonTypeEnum.Delete)
            {
                UiManager.ShowPageAsync<IDeleteGroupMemberPageViewModel>(new DeleteGroupMemberPageViewModel(_groupOperation.GroupId), false, false);
            }
        }
    }
}
