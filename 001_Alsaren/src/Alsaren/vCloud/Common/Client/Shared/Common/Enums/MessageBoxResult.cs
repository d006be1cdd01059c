/*
 * Message box outcomes with fixed values; None is zero and the default.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Enums
{
    public enum MessageBoxResult
    {
        None = 0,

        Ok = 1,

        Cancel = 2,

        Yes = 6,

        No = 7,
    }
}
