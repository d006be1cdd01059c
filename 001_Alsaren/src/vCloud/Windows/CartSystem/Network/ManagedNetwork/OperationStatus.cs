/*
 * Four states of a connect or disconnect operation, either in progress or finished.
 */
namespace vCloud.Windows.CartSystem.Network.ManagedNetwork
{
    public enum OperationStatus
    {
        Connecting,
        Connected,
        Disconnecting,
        Disconnected
    }
}
