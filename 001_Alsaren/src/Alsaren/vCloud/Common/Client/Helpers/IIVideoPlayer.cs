using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Helpers
{
    /// <summary>
    /// Plays a recorded video file frame by frame (VideoPlayerView): each frame is handed on as
    /// Bgr32 pixels at the file's frame rate.
    /// </summary>
    public interface IIVideoPlayer : IDisposable
    {
        int ImageCount { get; }

        event EventHandler<VideoFrameData> VideoFrameDataChanged;

        /// <summary>
        /// The last frame was handed on.
        /// </summary>
        event EventHandler PlayEnded;

        /// <summary>
        /// Starts playing, or goes on where Pause stopped.
        /// </summary>
        void Start();

        void Pause();

        void Stop();

        /// <summary>
        /// The stored picture of the frame last handed on (empty before the first one).
        /// </summary>
        byte[] GetImageData();

        /// <summary>
        /// The stored picture of the frame at the player's position.
        /// </summary>
        byte[] GetCurrentData();
    }
}
