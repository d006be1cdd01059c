/*
 * Row in a new-friend list: sender and group ids, avatar bytes, display name and summary, a
 * settable added flag and the command that adds the friend.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    public interface INewFriendCellViewModel
    {
        string SenderId { get; }

        string GroupId { get; }

        byte[] Avatar { get; } 

        string DisplayName { get; }

        string Summary { get; }

        bool HasBeenAdded { get; set; }

        ButtonCommand AddCommand { get; } // 添加好友按钮命令
    }
}
