/*
 * Shows a live video stream by asking the ILiveUSManager to start terminal playback or to retry,
 * and reflects the outcome in VideoStatus and IsVisible. Both constructors set the channel and
 * resolve the managers through Initilaize, but only the terminal-ID constructor with
 * TerminalChannel starts playback. Playback and retry are async void, so callers return before the
 * result is known. Failure is reported in three ways: a false result, a callback the manager may
 * invoke, or an exception. Dispose closes the player before base disposal.
 */
#region Using Directives

using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

#endregion

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    public class LiveVideoViewModel : LiveVideoViewModelBase
    {
        #region Private Fields

        private ILiveUSManager _liveUsManager;
        private IvCloudClientManager _clientManager;
        private IPlatformManager _platformManager;


        #endregion

        #region CotrS

        /// <summary>
        /// With any channel other than TerminalChannel, this constructor only initializes and
        /// leaves VideoStatus at Loading.
        /// </summary>
        public LiveVideoViewModel(string terminalId, string description, ChannelDescription channelDescription = ChannelDescription.TerminalChannel)
        {
            this.ChannelDescription = channelDescription;
            this.Description = description;
            // Must run before PlayTerminalVideo, which dereferences _liveUsManager.
            Initilaize();
            switch (channelDescription)
            {
                case ChannelDescription.TerminalChannel:
                    PlayTerminalVideo(terminalId);
                    break;
            }
        }

        public LiveVideoViewModel(ChannelDescription channelDescription = ChannelDescription.TerminalChannel)

        {
            this.ChannelDescription = channelDescription;
            Initilaize();
        }

        /// <summary>
        /// Resolves the managers from the AppManager singleton and puts the view into its default
        /// full-screen Loading state.
        /// </summary>
        private void Initilaize()
        {
            IsFullScreen = true;
            VideoStatus = ActivatorStatus.Loading;
            _liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();
            _clientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }

        /// <summary>
        /// The constructor does not await this call, so every exception is caught here rather than
        /// reaching the caller; playback state changes after construction has returned.
        /// </summary>
        private async void PlayTerminalVideo(string terminalId)
        {
            try
            {
                VideoStatus = ActivatorStatus.Loading;
                // The callback lets the manager mark the video as failed independently of the flag
                // it returns.
                var activiation = await _liveUsManager.PlayTerminalVideoAsync(terminalId, () =>
                {
                    VideoStatus = ActivatorStatus.Fail;
                });
                // A false result makes the view visible and shows the Fail state.
                if (activiation == false)
                {
                    IsVisible = true;
                    VideoStatus = ActivatorStatus.Fail;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("PlayTerminalVideo when initialized, ex:{0}", ex));
                IsVisible = true;
                VideoStatus = ActivatorStatus.Fail;
            }
        }
        #endregion

        #region Methods

        public override void Dispose()
        {
            // The player is closed before base disposal releases anything it may depend on.
            CloseVideoPlayer();
            base.Dispose();
        }


        public override async void RetryPlay()
        {
            try
            {
                // The current player is closed first so the retry does not start alongside the
                // existing one.
                CloseVideoPlayer();

                VideoStatus = ActivatorStatus.Loading;
                // The retry reports failure the same way as the first attempt: through this
                // callback or through a false result.
                var activiation = await _liveUsManager.Retry(() =>
                {
                    VideoStatus = ActivatorStatus.Fail;
                });
                if (activiation == false)
                {
                    IsVisible = true;
                    VideoStatus = ActivatorStatus.Fail;
                }
            }
            catch (Exception ex)
            {
                // Unlike the false-result branch, this path does not change IsVisible.
                Logger.WriteLineError(string.Format("Retry Terminal Video Exception: {0}", ex));
                // As with the first attempt, a failed retry also sets the Fail state.
                VideoStatus = ActivatorStatus.Fail;
            }
        }

        #endregion
    }
}
