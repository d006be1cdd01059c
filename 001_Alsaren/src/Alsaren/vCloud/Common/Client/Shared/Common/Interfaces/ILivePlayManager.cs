namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Hands out a player for a live video url.
    /// </summary>
    public interface ILivePlayManager
    {
        /// <summary>
        /// Returns a player bound to the url; the caller starts and stops it.
        /// </summary>
        ILiveVideoPlayer ApplyPlayer(string liveVideoUrl);

        /// <summary>
        /// Makes a room of the platform's real-time talk engine.
        /// </summary>
        Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.IRtcRoom CreateRtcRoom();

        /// <summary>
        /// Makes a pusher that records the window with the microphone at the index.
        /// </summary>
        Alsaren.vCloud.Push.Configuration.ILivePusher CreateRecorderPusher(string url, int audioDeviceId, System.IntPtr windoAddress);
    }
}
