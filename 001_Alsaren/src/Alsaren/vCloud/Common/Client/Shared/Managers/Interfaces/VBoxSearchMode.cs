namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// How the cart system looks for its VBox on the LAN.
    /// </summary>
    public enum VBoxSearchMode
    {
        FixedIp,
        Ping,
        BroadCast,
        UDPSocket
    }
}
