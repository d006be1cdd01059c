/*
 * Grid view model that raises separate events for changes to group member view models and to
 * member button view models; InitDatas populates them.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface ISlidableGridViewModel
    {
        event EventHandler<GroupMemberChangedArgs<GroupMemberViewModel>> GroupMemberViewModelChanged;

        event EventHandler<GroupMemberChangedArgs<GroupMemberButtonViewModel>> GroupMemberButtonViewModelChanged;

        void InitDatas();
    }
}
