/*
 * Existence check outcome, or a request timeout.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public enum CheckResult
    {
        Exist,

        NotExist,

        RequestTimeOut
    }
}
