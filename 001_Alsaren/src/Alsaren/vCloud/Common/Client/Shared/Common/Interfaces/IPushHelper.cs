using System;
using System.Threading.Tasks;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Pushes a video stream to a url and raises frames locally; dispose it to release the pusher.
    /// </summary>
    public interface IPushHelper:IDisposable
    {
        /// <summary>
        /// Frames raised while pushing, for a local preview.
        /// </summary>
        event EventHandler<VideoFrameData> FrameReceived;
      
        /// <summary>
        /// Start pusher.
        /// </summary>
        /// <param name="url">The push url</param>
        Task StartPusherAsync(PushConfiguration pushConfiguration, string url);

        /// <summary>
        /// Stop pusher.
        /// </summary>
        Task StopPusherAsync();
    }
}
