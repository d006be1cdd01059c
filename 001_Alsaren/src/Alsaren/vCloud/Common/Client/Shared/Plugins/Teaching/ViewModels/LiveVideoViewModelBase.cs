/*
 * Drives a live video panel: on a PC login, setting LiveUrl starts a player from the platform's
 * live play manager, and clearing it stops that player. Player status events are mapped onto
 * VideoStatus, with one automatic restart after a generic error. Decoded frames are passed to the
 * single callback the view registers. Full-screen state follows the shared screen status manager,
 * and Dispose detaches from that manager and stops the player.
 */
using System;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    public abstract class LiveVideoViewModelBase : ViewModel, ILiveVideoViewModel
    {
        public event EventHandler<ActivatorStatus> VideoStatusChanged;
        private ILiveVideoPlayer _player;

        private string _liveUrl;

        private ActivatorStatus _videoStatus;
        private bool _isBusy;
        private bool _isFullScreen;
        private bool _isCollapse;
        private ChannelDescription _channelDescription;
        private string _errorText;
        private Action<VideoFrameData> _videoDataReceiveCallback;
        private readonly IScreenStatusManager _screenStatusManager;
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// Counts automatic restarts after PlayerStatus.Error and only ever holds 0 or 1.
        /// Successful playback does not clear it, so once one restart has happened, the next Error,
        /// even much later, fails at once and resets it to 0.
        /// </summary>
        private int _playerRetryCount;
        public abstract void RetryPlay();
        private bool _isShowRetryButton;
        public bool IsShowRetryButton
        {
            get => _isShowRetryButton;
            set
            {
                if (_isShowRetryButton == value)
                {
                    return;
                }

                _isShowRetryButton = value;
                OnPropertyChanged(nameof(IsShowRetryButton));
            }
        }

        /// <summary>
        /// Unlike the other properties, every assignment raises VideoStatusChanged, even when the
        /// value is unchanged, and no property change notification is sent.
        /// </summary>
        public ActivatorStatus VideoStatus
        {
            get => _videoStatus;
            set
            {
                _videoStatus = value;
                VideoStatusChanged?.Invoke(this, value);
            }
        }

        public string LiveUrl
        {
            get => _liveUrl;
            set
            {
                if (_liveUrl != value)
                {
                    // OnLiveUrlChanging runs before the field is stored, so it gets the new value
                    // as an argument. By the time the player reports a status, LiveUrl already
                    // holds that value, and the retry path replays it from there.
                    OnLiveUrlChanging(value);
                    _liveUrl = value;
                    OnPropertyChanged(() => LiveUrl);
                }
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                }
            }
        }

        public bool IsFullScreen
        {
            get => _isFullScreen;
            set
            {
                if (_isFullScreen != value)
                {
                    _isFullScreen = value;
                    OnPropertyChanged(() => IsFullScreen);
                }
            }
        }

        public ICommand HideOrShowCommand { get; }

        public bool IsCollapse
        {
            get => _isCollapse;
            set
            {
                if (_isCollapse != value)
                {
                    _isCollapse = value;
                    OnPropertyChanged(() => IsCollapse);
                }
            }
        }

        public ChannelDescription ChannelDescription
        {
            get => _channelDescription;
            set
            {
                if (_channelDescription != value)
                {
                    _channelDescription = value;
                    OnPropertyChanged(() => ChannelDescription);
                }
            }
        }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (_errorText != value)
                {
                    _errorText = value;
                    OnPropertyChanged(() => ErrorText);
                }
            }
        }

        public ICommand RotateCommand { get; }

        protected LiveVideoViewModelBase()
        {
            HideOrShowCommand = new RelayCommand(HideOrShow);
            RotateCommand = new RelayCommand(RotateVideoScreen);
            _screenStatusManager = AppManager.Instance.GetManager<IScreenStatusManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // The subscription keeps this instance reachable from the screen status manager until
            // Dispose removes it.
            _screenStatusManager.ScreenStatusChanged += OnScreenStatusChanged;
        }

        /// <summary>
        /// Only one receiver is held, and a second registration replaces the first. Setting Loading
        /// raises VideoStatusChanged, so the view shows a loading state before any frame arrives.
        /// </summary>
        public void RegisterVideoDataReceiveCallback(Action<VideoFrameData> videoDataReceiveCallback)
        {
            _videoDataReceiveCallback = videoDataReceiveCallback;
            VideoStatus = ActivatorStatus.Loading;
        }

        public void UnRegisterVideoDataReceiveCallback()
        {
            _videoDataReceiveCallback = null;
        }

        private void OnScreenStatusChanged(object sender, ScreenStatus e)
        {
            // The reported status value is not read; each notification just flips the flag.
            IsFullScreen = !IsFullScreen;
        }

        private void RotateVideoScreen()
        {
            // Asks the manager for the other mode: landscape from normal, portrait from full
            // screen. The flag itself changes only when the manager raises ScreenStatusChanged.
            _screenStatusManager?.ChangeScreenStatus(IsFullScreen ? ScreenStatus.Portrait : ScreenStatus.Landscape);
        }

        private void HideOrShow()
        {
            IsCollapse = !IsCollapse;
        }

        public override void Dispose()
        {
            // VideoStatus and LiveUrl are left as they are, so no status event is raised here.
            _screenStatusManager.ScreenStatusChanged -= OnScreenStatusChanged;
            UnRegisterVideoDataReceiveCallback();
            ClosePlayer();
        }

        public void CloseVideoPlayer()
        {
            // The player is stopped first. On a PC login, clearing LiveUrl then runs
            // OnLiveUrlChanging, whose second ClosePlayer finds no player and does nothing.
            ClosePlayer();
            VideoStatus = ActivatorStatus.Closed;
            LiveUrl = string.Empty;
        }

        public void SetErrorText(string errorText, bool isShowRetry = false)
        {
            // Clearing LiveUrl also stops a PC player through OnLiveUrlChanging. The retry button
            // is hidden unless isShowRetry is passed.
            ErrorText = TranslateHelper.Translate(errorText);
            LiveUrl = string.Empty;
            IsShowRetryButton = isShowRetry;
        }

        protected virtual void OnLiveUrlChanging(string newUrl)
        {
            // Only a PersonalComputer login drives playback from the URL; for other login sources,
            // setting LiveUrl just stores it. A non-empty URL starts a new player, and null or
            // empty closes the current one.
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                if (!string.IsNullOrEmpty(newUrl))
                {
                    PlayVideo(newUrl);
                    return;
                }

                ClosePlayer();
            }
        }

        private void ClosePlayer()
        {
            // Handlers are removed before Stop, so any event the stopped player raises is not
            // handled here. When no player is held the call does nothing, so repeated calls are
            // harmless.
            if (_player != null)
            {
                _player.StatusChanged -= OnPlayerStatusChanged;
                _player.FrameReceived -= OnFrameReceived;
                _player.Stop();
                _player = null;
            }
        }

        private void PlayVideo(string liveVideoUrl)
        {
            try
            {
                // Closing first keeps at most one player attached. Failures from ApplyPlayer or
                // Start are logged and reported as Fail instead of propagating to the setter or
                // status handler that called this.
                ClosePlayer();
                _player = _platformManager.LivePlayManager.ApplyPlayer(liveVideoUrl);
                _player.StatusChanged += OnPlayerStatusChanged;
                _player.FrameReceived += OnFrameReceived;
                _player.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PlayVideoFailed: {ex}");
                VideoStatus = ActivatorStatus.Fail;
            }
        }

        private void OnPlayerStatusChanged(object sender, EventArgs e)
        {
            // Trace for Error: with count 0, the count becomes 1, the status returns to Loading
            // and PlayVideo restarts LiveUrl. With count 1, the count resets to 0, ErrorText gets
            // the enum name and the status becomes Fail. Statuses not listed leave VideoStatus
            // unchanged.
            var status = _player.Status;
            Logger.WriteLineInfo($"Play Status changed: {status}");
            switch (status)
            {
                case PlayerStatus.Error:
                    if (_playerRetryCount < 1)
                    {
                        Logger.WriteLineInfo("Retry player");
                        _playerRetryCount++;
                        VideoStatus = ActivatorStatus.Loading;
                        PlayVideo(LiveUrl);
                    }
                    else
                    {
                        _playerRetryCount = 0;
                        ErrorText = status.ToString();
                        VideoStatus = ActivatorStatus.Fail;
                    }
                    break;
                case PlayerStatus.ExternalError:
                case PlayerStatus.VideoParseError:
                case PlayerStatus.AudioDeviceOpenFailed:
                    // These errors fail at once with no restart, and ErrorText holds the enum
                    // member name rather than a translated message.
                    ErrorText = status.ToString();
                    VideoStatus = ActivatorStatus.Fail;
                    break;
                case PlayerStatus.VideoRenderingStart:
                case PlayerStatus.BufferingEnd:
                    VideoStatus = ActivatorStatus.Success;
                    break;
                case PlayerStatus.BufferingStart:
                    VideoStatus = ActivatorStatus.Loading;
                    break;
            }
        }

        private void OnFrameReceived(object sender, VideoFrameData e)
        {
            // Frames that arrive while no callback is registered are dropped.
            _videoDataReceiveCallback?.Invoke(e);
        }
    }
}
