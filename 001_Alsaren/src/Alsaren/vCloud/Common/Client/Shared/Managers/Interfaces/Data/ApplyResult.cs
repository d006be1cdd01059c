/*
 * Holds two enums: the outcome of submitting an application, and how an application was handled.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum ApplyResult
    {
        ApplyAlreadyExist,
        Fail,
        Success,
        ApplyAlreadyRequestByOther
    }

    public enum ApplyStatus // 对应服务端枚举
    {
        Unhandle = 0, // 未处理
        /// <summary>
        /// Implicitly 1, and Reject is 2; reordering members changes these numbers.
        /// </summary>
        Accept, // 接受
        Reject // 拒绝
    }
}
