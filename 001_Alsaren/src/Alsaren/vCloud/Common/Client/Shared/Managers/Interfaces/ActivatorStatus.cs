/*
 * Loading, success, failure or closed state; Loading is the default.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public enum ActivatorStatus
    {
        Loading,

        Success,

        Fail,

        Closed
    }
}
