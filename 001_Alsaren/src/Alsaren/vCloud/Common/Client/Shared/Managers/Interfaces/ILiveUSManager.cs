using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// UI-side manager for scanner terminals and live video playback.
    /// </summary>
    public interface ILiveUSManager : IClientManager
    {
        event EventHandler TerminalsChanged;

        event EventHandler<IEnumerable<UrlNotification>> LiveUrlActived;

        IReadOnlyList<TerminalInfo> Terminals { get; }

        /// <summary>
        /// The folder a live recording was last saved to.
        /// </summary>
        string ExportFilePath { get; set; }

        /// <summary>
        /// Raised with the recording's cache folder and start time when a live ends while it was
        /// recorded, so the user can save the recording.
        /// </summary>
        event Action<string, string> EndRecordingAtTheEndOfLiveEventHandler;

        void EndRecordingAtTheEndOfLive(string recordFolderCachePath, string startRecordTime);

        /// <summary>
        /// Id of the terminal now playing; only one terminal plays at a time.
        /// </summary>
        string PlayingTerminalId { get; }

        /// <summary>
        /// Pass true for changed to force a reload even when the search word is unchanged.
        /// </summary>
        Task<bool> RefreshTerminalsAsync(string searchWord, bool changed = false);

        void ShareTerminalVideo(ISharedTarget sharedTarget, string text, string terminalId, string terminalDisplayName);

        Task<byte[]> GetCoverImage(string fileToken, bool isThumb);

        /// <summary>
        /// timeoutAction runs if the stream does not start in time.
        /// </summary>
        Task<bool> PlayTerminalVideoAsync(string terminalId, Action timeoutAction);

        Task CloseTerminalVideoAsync();

        /// <summary>
        /// Replays the terminal in PlayingTerminalId.
        /// </summary>
        Task<bool> Retry(Action timeoutAction);

        /// <summary>
        /// The live addresses the server last sent for the terminal's video (none before it was
        /// opened); the user id names the asking account, empty for the logged-on one.
        /// </summary>
        IEnumerable<string> GetUrlFromRequest(string userId, string terminalId);
    }

    public static class LiveUSManagerExtensions
    {
        /// <summary>
        /// The form the live window calls, with the asker's login source and feature; nothing uses
        /// them, so the terminal's live addresses are those of the two-argument form.
        /// </summary>
        public static IEnumerable<string> GetUrlFromRequest(this ILiveUSManager liveUSManager, string userId, string terminalId,
            Alsaren.vCloud.Protocol.Infrastructures.LoginSource loginSource, Alsaren.vCloud.Protocol.Infrastructures.FeatureSource featureSource)
        {
            return liveUSManager.GetUrlFromRequest(userId, terminalId);
        }
    }
}
