/*
 * Subscribes to the live manager's live-address event when built. When a batch of addresses
 * contains one whose Id matches this terminal's Id, it replaces any current player with a new one
 * from the platform's live play manager, starts that player and sets IsLive. Frames from the
 * player are raised again as TerminalFrameDataReceived, with this view model as sender. DoDispose
 * must be called to unsubscribe, stop the player and clear IsLive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels
{
    /// <summary>
    /// The player of one terminal's live picture: it is live once the live manager has the
    /// terminal's live addresses (the server's answer to opening its video).
    /// </summary>
    public class TerminalPlayerViewModel : ViewModel
    {
        private readonly ILiveUSManager _liveUSManager;
        private bool _isLive;
        private ILiveVideoPlayer _player;

        public TerminalPlayerViewModel(TerminalInfo terminal)
        {
            Terminal = terminal;
            _liveUSManager = AppManager.Instance.GetManager<ILiveUSManager>();
            // This subscription lets the manager keep the view model alive until DoDispose removes
            // the handler.
            _liveUSManager.LiveUrlActived += OnLiveUrlActived;
        }

        public TerminalInfo Terminal { get; }

        /// <summary>
        /// A frame of the terminal's live, played from the address the server gave.
        /// </summary>
        public event EventHandler<VideoFrameData> TerminalFrameDataReceived;

        public bool IsLive
        {
            get => _isLive;
            // The setter is private: only an address for this terminal sets it true, and only
            // disposal sets it false.
            private set
            {
                if (_isLive != value)
                {
                    _isLive = value;
                    OnPropertyChanged(() => IsLive);
                }
            }
        }

        private void OnLiveUrlActived(object sender, IEnumerable<UrlNotification> urls)
        {
            // Only the first address with a matching Id is used. A batch without this terminal
            // changes nothing, so a player that is already running keeps going.
            var url = urls.FirstOrDefault(u => u.Id == Terminal.Id);
            if (url != null)
            {
                // A repeated address replaces the earlier player rather than adding another.
                // Closing first also stops the old player's frames from reaching this view model.
                ClosePlayer();
                _player = AppManager.Instance.GetManager<IPlatformManager>().LivePlayManager.ApplyPlayer(url.LiveUrl);
                _player.FrameReceived += OnFrameReceived;
                _player.Start();
                IsLive = true;
            }
        }

        private void OnFrameReceived(object sender, VideoFrameData e)
        {
            TerminalFrameDataReceived?.Invoke(this, e);
        }

        private void ClosePlayer()
        {
            if (_player != null)
            {
                _player.FrameReceived -= OnFrameReceived;
                _player.Stop();
                _player = null;
            }
        }

        protected override void DoDispose()
        {
            // Unsubscribing first means no later address batch can reach OnLiveUrlActived and
            // start a new player after disposal.
            _liveUSManager.LiveUrlActived -= OnLiveUrlActived;
            ClosePlayer();
            IsLive = false;
            base.DoDispose();
        }
    }
}
