using System;

namespace UtilityService
{
    /// <summary>
    /// 文件服务器权限
    /// </summary>
    public interface IFileServerPermissions
    {
        /// <summary>
        /// 重置权限
        /// </summary>
        void Reset();
        /// <summary>
        /// 验证权限
        /// </summary>
        /// <exception cref="UnauthorizedAccessException">权限检查失败</exception>
        void VerifyAccess();
    }
}
