using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.CustomEventArgs;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 数据是否可更新，是否存在更新阻塞
    /// </summary>
    public interface IUpdateTransaction
    {
        /// <summary>
        /// 更新是否被锁定
        /// </summary>
        bool UpdateLocked { get; }

        /// <summary>
        /// 更新被锁定
        /// </summary>
        event EventHandler<NotifyEventArgs<List<IDisposable>>> LockedOnUpdating;
    }
}
