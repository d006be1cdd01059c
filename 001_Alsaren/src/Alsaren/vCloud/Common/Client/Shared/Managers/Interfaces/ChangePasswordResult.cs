/*
 * Password change outcome, including a wrong original password and unknown.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public enum ChangePasswordResult
    {
        Success,

        Fail,

        WrongOriginalPassword,

        Unknown
    }
}
