/*
 * Outcome of creating a chat, telling non-friend and invalid-user refusals apart from a plain
 * failure.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum CreateChatTableStatus
    {
        Success,
        NotFriends,
        Fail,
        HasInvalidUsers
    }
}
