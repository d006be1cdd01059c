using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 屏幕状态：横屏/竖屏
    /// </summary>
    public enum ScreenStatus
    {
        /// <summary>
        /// Landscape is 0, so a default-initialized ScreenStatus field reads as landscape.
        /// </summary>
        Landscape = 0, 
        /// <summary>
        /// Values are explicit and may be stored or compared as integers, so keep them stable.
        /// </summary>
        Portrait = 1,
    }

    /// <summary>
    /// 屏幕状态管理
    /// </summary>
    public interface IScreenStatusManager : IClientManager
    {
        /// <summary>
        /// 屏幕状态改变
        /// </summary>
        event EventHandler<ScreenStatus> ScreenStatusChanged;

        /// <summary>
        /// 当前屏幕状态
        /// </summary>
        ScreenStatus CurrentScreenStatus { get; }

        /// <summary>
        /// 改变屏幕状态
        /// </summary>
        void ChangeScreenStatus(ScreenStatus screenStatus);
    }
}
