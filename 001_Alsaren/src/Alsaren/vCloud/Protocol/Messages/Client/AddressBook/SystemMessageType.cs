/*
 * Internal system message kinds numbered 0 to 4 by order, with ApplyFriend first.
 */
namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    enum SystemMessageType
    {
        ApplyFriend,
        ApplyJoinGroup,
        NotifyBeFriends,
        CreateGroup,
        DismissGroup,
    }
}
