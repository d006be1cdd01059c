/*
 * Internal by default, with no modifier: Accept is 0, Reject is 1.
 */
namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
    enum ApplyResultStatus
    {
        Accept,
        Reject
    }
}
