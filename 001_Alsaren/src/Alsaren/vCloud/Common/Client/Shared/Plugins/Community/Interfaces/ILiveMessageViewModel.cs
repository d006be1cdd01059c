/*
 * Internal chat message tied to a terminal device: the terminal id, a display name for it, and a
 * PlayLive event that carries no data.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    interface ILiveMessageViewModel
    {
        /// <summary>
        /// 消息中包含的终端设备Id.
        /// </summary>
        string TerminalId { get; }

        event EventHandler PlayLive;

        /// <summary>
        /// 终端设备显示名，初始显示原始DisplayName，异步更新为备注姓名，或NickName等.
        /// </summary>
        string TerminalDisplayName { get; }
    }
}
