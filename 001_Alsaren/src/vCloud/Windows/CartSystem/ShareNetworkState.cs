/*
 * States of a network share attempt: in progress, succeeded or failed.
 */
namespace vCloud.Windows.CartSystem
{
    public enum ShareNetworkState
    {
        Sharing,
        ShareSuccess,
        ShareFail
    }
}
