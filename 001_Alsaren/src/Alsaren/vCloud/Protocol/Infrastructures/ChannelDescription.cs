/*
 * Channel kinds numbered by order: DeskChannel 0, TerminalChannel 1, CameraChannel 2.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum ChannelDescription
    {
        DeskChannel,
        TerminalChannel,
        CameraChannel,
    }
}
