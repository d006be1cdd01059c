using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Live video player that reports status changes and decoded frames through events.
    /// </summary>
    public interface ILiveVideoPlayer
    {
        event EventHandler StatusChanged;
        event EventHandler<VideoFrameData> FrameReceived;

        /// <summary>
        /// Current state; StatusChanged fires when this value changes.
        /// </summary>
        PlayerStatus Status { get; }

        void Start();

        void Stop();

        /// <summary>
        /// The client's name of FrameReceived.
        /// </summary>
        event EventHandler<VideoFrameData> VideoFrameReceived;

        bool IsPlaying { get; }

        /// <summary>
        /// The client's name of Start.
        /// </summary>
        void Play();
    }
}
