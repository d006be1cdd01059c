/*
 * Drives the cine (frame sequence) playback controls for whichever visual is active. Assigning
 * ActiveVisual moves the state-change and frame-change subscriptions from the old visual and its
 * ICinePlayer to the new ones, then syncs the buttons and the progress values at once. Player
 * frame changes flow back through OnCurrentFrameChanged into Start, End and Progress. A
 * user-driven Progress change flows the other way, as a relative Jump on the player.
 * UpdateCinePlayerBreaker keeps the two directions apart, so a Progress value copied from the
 * player is never sent back to it. The constructor also hooks the measure and comment services so
 * that either one can pause playback.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
// using Alsaren.Models.Base.Enums; // no version holds this namespace
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
// using Alsaren.vCloud.Common.Client.Shared.Managers.OwnerDrawer; // no version holds this namespace

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Replay
{
    /// <summary>
    /// CinePlayerViewModel
    /// </summary>
    public class CinePlayerViewModel : ViewModel
    {
        /// <summary>
        /// Taken from ActiveVisual.CinePlayer and cleared when ActiveVisual becomes null. Every
        /// command checks it for null and does nothing without it.
        /// </summary>
        private ICinePlayer _cinePlayer;
        private IVisual _activeVisual;

        private int _progress;
        private int _start;
        private int _end;
        /// <summary>
        /// Nesting depth of UpdateCinePlayerBreaker scopes. While it is above zero, Progress only
        /// records the value and raises PropertyChanged, without moving the player.
        /// </summary>
        private int _updateCinePlayerBreakerLevel;

        private bool _showBufferPanel;
        private double _downloadProgress;

        public ButtonCommand PauseCommand { get; private set; }
        public ButtonCommand PlayCommand { get; private set; }
        public ButtonCommand NextCommand { get; private set; }
        public ButtonCommand PreviousCommand { get; private set; }

        public event EventHandler<int> CurrentFrameChanged;
        public event EventHandler GetActualWidth;

        public bool isDetachUI { get; set; }

        public bool ShowBufferPanel
        {
            get
            {
                return _showBufferPanel;
            }
            set
            {
                if (_showBufferPanel != value)
                {
                    _showBufferPanel = value;
                    RaisePropertyChanged(() => ShowBufferPanel);
                }
            }
        }

        public double DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }
            set
            {
                if (_downloadProgress != value)
                {
                    _downloadProgress = value;
                    RaisePropertyChanged(() => DownloadProgress);
                }
            }
        }

        public int Start
        {
            get
            {
                return _start;
            }
            set
            {
                if (_start != value)
                {
                    _start = value;
                    RaisePropertyChanged(() => Start);
                }
            }
        }

        public int End
        {
            get
            {
                return _end;
            }
            set
            {
                if (_end != value)
                {
                    _end = value;
                    RaisePropertyChanged(() => End);
                }
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (_progress != value)
                {
                    _progress = value;

                    // A value from the UI (breaker level 0) is applied as a relative jump. For
                    // example, with the current frame at 3 and a target of 10, FrameInterval
                    // becomes 7 for the one Jump. The interval is then restored to 1 so that later
                    // Play and Next steps advance one frame at a time. The player is paused first
                    // so that playback does not keep moving away from the chosen frame.
                    if (_cinePlayer != null && _updateCinePlayerBreakerLevel == 0)
                    {
                        _cinePlayer.Pause();
                        _cinePlayer.FrameInterval = _progress - _cinePlayer.CurrentFrame.Index;
                        _cinePlayer.Jump();
                        _cinePlayer.FrameInterval = 1;
                    }

                    RaisePropertyChanged(() => Progress);
                }
            }
        }

        public IVisual ActiveVisual
        {
            get
            {
                return _activeVisual;
            }
            set
            {
                // Playback pauses on every assignment, even when the same visual is set again,
                // because the pause comes before the change check.
                if (IsPlaying)
                {
                    OnPauseExecute(null);
                }

                if (_activeVisual != value)
                {
                    if (_activeVisual != null)
                    {
                        if (_cinePlayer != null)
                        {
                            // _cinePlayer still refers to the outgoing visual's player at this
                            // point, so its handler is removed before the field is replaced below.
                            _cinePlayer.CurrentFrameChanged -= OnCurrentFrameChanged;
                        }

                        _activeVisual.StateChanged -= OnActiveVisualStateChanged;
                        _activeVisual.Active = false;
                    }

                    _activeVisual = value;

                    if (_activeVisual != null)
                    {
                        // The two handlers are called directly after subscribing, so the
                        // Play/Pause buttons and Start, End and Progress reflect the new visual at
                        // once instead of waiting for its next event.
                        _cinePlayer = _activeVisual.CinePlayer;
                        _activeVisual.StateChanged += OnActiveVisualStateChanged;
                        OnActiveVisualStateChanged(_activeVisual, EventArgs.Empty);

                        if (_cinePlayer != null)
                        {
                            _cinePlayer.CurrentFrameChanged += OnCurrentFrameChanged;
                            OnCurrentFrameChanged(_cinePlayer, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // With no visual there is no player, so Play, Pause, Next, Previous and
                        // Skip all become no-ops.
                        _cinePlayer = null;
                    }
                }
            }
        }

        /// <summary>
        /// True from the first mouse move with the left button held on the thumb until the mouse-up
        /// command runs.
        /// </summary>
        public bool IsDraggingProgressBar { get; private set; }

        public ICommand MouseMoveOnThumbCommand { get; }

        public ICommand MouseUpOnThumbCommand { get; }

        public ICommand SkipToImageCommand { get; }

        /// <summary>
        /// Public delegate fields, raised through OnPlayCommandExecuting, OnPauseCommandExecuting
        /// and OnPlayCompletedExecuting with this view model as sender.
        /// </summary>
        public EventHandler PlayCommandExecuting;

        public EventHandler PauseCommandExecuting;

        public EventHandler PlayCompletedExecuting;
        

        public bool IsPlaying { get; private set; }

        public double ActualWidth { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CinePlayerViewModel()
        {
            MouseMoveOnThumbCommand = new Command("MouseMoveOnThumb", OnExecuteMouseMoveOnThumbCommand);
            MouseUpOnThumbCommand = new Command("MouseUpOnThumb", OnExecuteMouseUpOnThumbCommand);
            IsVisible = false;
            PauseCommand = new ButtonCommand("Pause", OnPauseExecute);
            // Play starts hidden, so Pause is the visible button until OnActiveVisualStateChanged
            // sees a FreezedSingle visual.
            PlayCommand = new ButtonCommand("Play", OnPlayExecute) { IsVisible = false };
            NextCommand = new ButtonCommand("Next", OnNextExecute);
            PreviousCommand = new ButtonCommand("Previous", OnPreviousExecute);
            SkipToImageCommand = new ButtonCommand("Skip", OnSkipToImage);

            ServiceManager.Instance.GetService<IMeasureService>().StateChanged +=
                OnMeasureServiceStateChanged;
            ServiceManager.Instance.GetService<ICommentManager>().CommentWindowOpenedChanged +=
                OnCommentWindowOpenedChanged;
        }

        void OnExecuteMouseUpOnThumbCommand(object obj)
        {
            IsDraggingProgressBar = false;
        }

        void OnExecuteMouseMoveOnThumbCommand(object obj)
        {
            // The command parameter is expected to be MouseEventArgs; any other object, or a move
            // without the left button pressed, is ignored.
            MouseEventArgs mouseEventArgs = obj as MouseEventArgs;

            if (mouseEventArgs != null
                && mouseEventArgs.LeftButton == MouseButtonState.Pressed)
            {
                // Playback is paused when a drag starts, so the player does not keep advancing
                // while the thumb is being moved.
                PauseCommand.Execute(null);
                IsDraggingProgressBar = true;
            }
        }

        /// <summary>
        /// 当批注窗口打开的时候，自动暂停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnCommentWindowOpenedChanged(object sender, EventArgs eventArgs)
        {
            if (ServiceManager.Instance.GetService<ICommentManager>().IsCommentWindowOpened)
            {
                PauseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Pauses only while playing, whereas the comment-window handler above pauses whenever the
        /// window is open, whatever IsPlaying is.
        /// </summary>
        private void OnMeasureServiceStateChanged(object sender, NotifyEventArgs<BaseState> notifyEventArgs)
        {
            if (ServiceManager.Instance.GetService<IMeasureService>().IsMeasureRunning
                && IsPlaying)
            {
                PauseCommand.Execute(null);
            }
        }

        /// <summary>
        /// 状态发生改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnActiveVisualStateChanged(object sender, EventArgs eventArgs)
        {
            // Exactly one of the two buttons is visible at any time. A frozen single visual offers
            // Play; every other state offers Pause.
            if (_activeVisual.State == VisualStates.FreezedSingle)
            {
                PauseCommand.IsVisible = false;
                PlayCommand.IsVisible = true;
            }
            else
            {
                PauseCommand.IsVisible = true;
                PlayCommand.IsVisible = false;
            }
        }


        /// <summary>
        /// 当前帧改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnCurrentFrameChanged(object sender, EventArgs eventArgs)
        {
            LorvizoCinePlayer lorvizoCinePlayer = sender as LorvizoCinePlayer;

            // Works only when the player has an end frame with index above 0, meaning more than
            // one frame; otherwise the bound values are left untouched.
            if ((_cinePlayer != null) && (_cinePlayer.EndFrame != null) && (_cinePlayer.EndFrame.Index > 0))
            {
                try
                {
                    IDisplayChannel displayChannel = AppManager.Instance.GetManager<IDisplayChannelManager>().CurrentDisplayChannel;

                    // A channel with only one image is treated as nothing to play, so none of the
                    // updates below run for it.
                    if ((displayChannel != null) && (displayChannel.ImageCount > 1))
                    {
                        var measureService = ServiceManager.Instance.GetService<IMeasureService>();
                        var sequenceService = ServiceManager.Instance.GetService<ISequenceManager>();
                        var commentService = ServiceManager.Instance.GetService<ICommentManager>();

                        // Sequences and comments are cleared on every frame change that passes the
                        // checks above, because they would otherwise stay on screen after the
                        // frame moves.
                        sequenceService.Clear();
                        commentService.ClearComments();

                        if (_cinePlayer.StartFrame != null)
                        {
                            Start = _cinePlayer.StartFrame.Index;
                        }

                        if (_cinePlayer.EndFrame != null)
                        {
                            End = _cinePlayer.EndFrame.Index;
                        }

                        // Inside this scope the Progress setter sees a non-zero breaker level, so
                        // copying the player's frame does not make it Jump back to the same frame.
                        using (new UpdateCinePlayerBreaker(this))
                        {
                            if (_cinePlayer.CurrentFrame != null)
                            {
                                Progress = _cinePlayer.CurrentFrame.Index;
                                CurrentFrameChanged?.Invoke(this, Progress);

                                // Signals the last image of the channel. With 20 images this fires
                                // when the current index reaches 19.
                                if (_cinePlayer.CurrentFrame.Index == displayChannel.ImageCount - 1)
                                {
                                    OnPlayCompletedExecuting();
                                }

                                // Coming back to frame 0 restarts playback, which makes the loop
                                // repeat, unless the player is in PlaySingleDirect state or the
                                // user paused it (Pause, Previous, a drag or a skip).
                                // lorvizoCinePlayer is null when the sender is not a
                                // LorvizoCinePlayer; that exception is caught and logged below.
                                if ((Progress == 0) && (lorvizoCinePlayer.State != LorvizoCinePlayerState.PlaySingleDirect)
                                    && (lorvizoCinePlayer.State != LorvizoCinePlayerState.ManualPause))
                                {
                                    OnPlayExecute(null);
                                }
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Exceptions are logged and not rethrown, so a failure here does not escape
                    // into the code that raised the player's CurrentFrameChanged.
                    Logger.WriteLineError("Can not get Progress, Error:{0}", exp);
                }
            }
        }

        /// <summary>
        /// 使用主线程委托执行
        /// </summary>
        /// <param name="action"></param>
        private void MainDispatcherInvoke(Action action)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                ServiceManager.MainDispatcher.Invoke(action);
            }
        }

        private void OnPlayCommandExecuting()
        {
            PlayCommandExecuting?.Invoke(this, EventArgs.Empty);
        }
        private void OnPlayCompletedExecuting()
        {
            PlayCompletedExecuting?.Invoke(this, EventArgs.Empty);
        }
        private void OnPauseCommandExecuting()
        {
            PauseCommandExecuting?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="o"></param>
        private void OnPlayExecute(object o)
        {
            // The executing event fires before the player check, so listeners are notified even
            // when no player is attached; IsPlaying becomes true only when a player exists.
            OnPlayCommandExecuting();

            if (_cinePlayer != null)
            {
                IsPlaying = true;
                _cinePlayer.Play();
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="o"></param>
        private void OnPauseExecute(object o)
        {
            // Mirrors OnPlayExecute: listeners are notified first, and IsPlaying and the player
            // change only when a player is attached.
            OnPauseCommandExecuting();

            if (_cinePlayer != null)
            {
                IsPlaying = false;
                _cinePlayer.Pause();
            }
        }

        /// <summary>
        /// 前一帧
        /// </summary>
        /// <param name="o"></param>
        private void OnPreviousExecute(object o)
        {
            if (_cinePlayer != null)
            {
                _cinePlayer.Pause();
                // A FrameInterval of -1 makes the single Jump step back one frame. It is then
                // reset to 1, the forward step the other commands expect.
                _cinePlayer.FrameInterval = -1;
                _cinePlayer.Jump();
                _cinePlayer.FrameInterval = 1;
                OnPauseCommandExecuting();
            }
        }

        /// <summary>
        /// 后一帧
        /// </summary>
        /// <param name="o"></param>
        private void OnNextExecute(object o)
        {
            if (_cinePlayer != null)
            {
                _cinePlayer.Pause();
                _cinePlayer.FrameInterval = 1;
                _cinePlayer.Jump();
                _cinePlayer.FrameInterval = 1;
                OnPauseCommandExecuting();
            }
        }

        /// <summary>
        /// The parameter goes through Convert.ToInt32, so a numeric string or boxed number works. A
        /// value that cannot be converted throws, and that exception is logged below.
        /// </summary>
        private void OnSkipToImage(object o)
        {
            try
            {
                if (_cinePlayer != null)
                {
                    int index = Convert.ToInt32(o);
                    _cinePlayer.Pause();
                    // The jump is relative: with the current frame at 5 and a target of 2,
                    // FrameInterval is -3.
                    _cinePlayer.FrameInterval = index - _cinePlayer.CurrentFrame.Index;
                    _cinePlayer.Jump();
                    _cinePlayer.FrameInterval = 1;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Skip to image fail," + ex);
            }
        }

        public void SkipToImage(int index)
        {
            // Negative indices are dropped here; no upper bound is checked before OnSkipToImage.
            if (index >= 0)
            {
                OnSkipToImage(index);
            }
        }

        /// <summary>
        /// 用来避免频繁刷新
        /// </summary>
        private class UpdateCinePlayerBreaker : IDisposable
        {
            /// <summary>
            /// The scope raises the owner's level on construction and lowers it on Dispose. A
            /// counter rather than a flag keeps nested scopes correct, and a using block guarantees
            /// the decrement even when the body throws.
            /// </summary>
            private readonly CinePlayerViewModel _owner;

            public UpdateCinePlayerBreaker(CinePlayerViewModel owner)
            {
                _owner = owner;
                ++_owner._updateCinePlayerBreakerLevel;
            }

            public void Dispose()
            {
                _owner._updateCinePlayerBreakerLevel--;
            }
        }
    }
}
