/*
 * Terminal presence: Online is 0 and the default, Offline is 1.
 */
namespace Alsaren.vCloud.Protocol.Messages.Client.Live
{
    public enum TerminalOnlineStatus
    {
        Online,
        Offline,
    }
}
