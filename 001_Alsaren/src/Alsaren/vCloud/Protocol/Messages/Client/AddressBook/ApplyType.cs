/*
 * Application kinds: Friend is 0 and the default, JoinGroup is 1.
 */
namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    public enum ApplyType
    {
        Friend,
        JoinGroup
    }
}
