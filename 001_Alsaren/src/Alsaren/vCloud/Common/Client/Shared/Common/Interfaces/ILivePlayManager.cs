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
    }
}
