using System;

namespace Alsaren.Infrastructure.Media
{
    /// <summary>
    /// AlsarenMediaElement状态
    /// </summary>
    public enum StatusEnum
    {
        /// <summary>
        /// 关闭
        /// </summary>
        Closed = 0,

        /// <summary>
        /// 暂停
        /// </summary>
        Paused,

        /// <summary>
        /// 播放
        /// </summary>
        Playing,
    }

    /// <summary>
    /// Requested playback state, kept apart from StatusEnum, which reports the actual state. Manual
    /// is the default value, 0.
    /// </summary>
    public enum VMediaState
    {
        Manual,

        /// <summary>
        /// 播放
        /// </summary>
        Play,

        /// <summary>
        /// 关闭
        /// </summary>
        Close,

        /// <summary>
        /// 暂停
        /// </summary>
        Pause,

        /// <summary>
        /// 停止
        /// </summary>
        Stop
    }

    /// <summary>
    /// Playback contract that keeps the platform media element out of .NET Standard code.
    /// </summary>
    public interface IAlsarenMediaElement
    {
        /// <summary>
        /// 播放
        /// </summary>
        void Play();

        /// <summary>
        /// 状态改变事件
        /// </summary>
        event EventHandler StatusChanged;

        /// <summary>
        /// 获取状态
        /// </summary>
        StatusEnum Status { get; }

        /// <summary>
        /// 资源持续时间有错误
        ///  netstandard不支持NaturalDuration.HasTimeSpan
        /// </summary>
        bool NaturalDurationHasTimeSpan();

        /// <summary>
        /// 获取播放持续时间情况
        /// </summary>
        TimeSpan NaturalDuration { get; }

        /// <summary>
        /// 播放位置
        /// </summary>
        TimeSpan Position { get; set; }

        /// <summary>
        /// 音量值
        /// </summary>
        double Volume { get; set; }

        /// <summary>
        /// Requested state; compare with Status for the observed state.
        /// </summary>
        VMediaState MediaState { get; }
        /// <summary>
        /// 暂停播放
        /// </summary>
        void Pause();

        /// <summary>
        /// 停止播放
        /// </summary>
        void Stop();
    }
}
