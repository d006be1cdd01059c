/*
 * Outcome of creating a group, with specific refusals for a duplicate name, missing friend
 * accounts and non-friends.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum CreateGroupStatus
    {
        DuplcatedGroupName,
        Success,
        FriendsAccountIsNotExsiting,
        NotMyFriends,
        Fail,
    }
}
