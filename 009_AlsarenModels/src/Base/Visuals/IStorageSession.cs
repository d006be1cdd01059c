using System;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Visuals
{

    /// <summary>
    /// 访客接口.
    /// </summary>
    public interface IStorageSession : ICineVisitorBase
    {
        /// <summary>
        /// 即将关闭存储会话.
        /// </summary>
        event EventHandler Closing;

        /// <summary>
        /// 存储会话关闭.
        /// </summary>
        event EventHandler Closed;

        /// <summary>
        /// 存储会话开始.
        /// </summary>
        event EventHandler Started;

        /// <summary>
        /// 已经过去的秒数.
        /// </summary>
        double ElapsedSeconds { get; }

        /// <summary>
        /// 验证存储会话是否有效.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// 判断存储会话是否关闭.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// 最长记录时间。
        /// </summary>
        TimeSpan MaxRecordTime { get; }

        /// <summary>
        /// 刷新后自动关闭.
        /// </summary>
        bool AutoCloseOnFlush { get; }

        /// <summary>
        /// 心脏周期存储时可用的心脏数量.
        /// </summary>
        int HeartCycleCount { get; }

        /// <summary>
        /// 是否按心脏周期存.
        /// </summary>
        bool IsStoreByHeartCycles { get; }

        /// <summary>
        /// 开始存储图像.
        /// </summary>
        /// <returns>成功则为真,否则为假.</returns>
        bool Start(double time);

        /// <summary>
        /// 关闭存储会话或中止给定的时间之前.
        /// </summary>
        void Close(bool pressStoreKey = false);

        /// <summary>
        /// Drops the session without the store-key close path that Close offers.
        /// </summary>
        void Discard();

        /// <summary>
        /// Ends setup of the session; callers finish initialising it before Start is called.
        /// </summary>
        void EndInit();

    }
}
