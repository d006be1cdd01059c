/*
 * Plays the image frames of the current display channel as a looping slideshow on a background
 * task. When the channel manager reports a new channel, the task downloads that channel's images,
 * sets the index range, frame interval and end time, and then runs Playing. Playing advances
 * PlayIndex once per interval until its token is cancelled, the page is closed, or _playEvent is
 * set. Two ManualResetEvents control the loop: _playEvent ends it when set, and _pauseEvent holds
 * it while reset. Setters called from the task raise change notifications through the platform's
 * main dispatcher.
 */
#region Using Directives

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

#endregion

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
    public class PlayImageViewModel : ViewModel
    {
        #region Private Fields

        private int _minIndex;

        private int _maxIndex;

        private bool _isPlaying;

        private bool _imageLoaded;

        private string _playTime;

        private string _endTime;

        /// <summary>
        /// Milliseconds between frames; also used to convert frame counts into displayed times.
        /// </summary>
        private int _timeInterval;

        private double _downloadProgress;

        private readonly IPlatformManager _platformManager;

        private readonly IDisplayChannelManager _channelManager;

        private IDisplayChannel _displayChannle;

        /// <summary>
        /// While reset, the loop's timed wait expires after each interval and the loop continues;
        /// setting it ends the loop.
        /// </summary>
        private readonly ManualResetEvent _playEvent;

        /// <summary>
        /// While reset, the loop blocks before the next frame; setting it lets playback continue.
        /// </summary>
        private readonly ManualResetEvent _pauseEvent;

        /// <summary>
        /// Set only by StopPlaying and never cleared here, so any loop started afterwards exits at
        /// its first frame.
        /// </summary>
        private bool _pageClosed;

        /// <summary>
        /// The most recent playback task; each new channel chains a new task after it.
        /// </summary>
        private Task _palyTask;

        /// <summary>
        /// Cancels the playback loop that is currently running.
        /// </summary>
        private CancellationTokenSource _source;

        #endregion

        #region Public Properties

        //引起界面上播放器自动播放的关键属性,自动分配索引数
        private int _playIndex = -1;
        /// <summary>
        /// IndexFrame is derived from this value, so both notifications are raised; these are
        /// raised on the calling thread, not through the dispatcher.
        /// </summary>
        public int PlayIndex
        {
            get => _playIndex;
            set
            {
                // The equality guard means assigning the current index raises no notification.
                if (_playIndex == value) return;
                _playIndex = value;
                OnPropertyChanged(nameof(PlayIndex));
                OnPropertyChanged(nameof(IndexFrame));
            }
        }

        public bool IsPlaying
        {
            get => _isPlaying;
            private set
            {
                if (_isPlaying == value) return;
                _isPlaying = value;
                OnPropertyChanged(nameof(IsPlaying));
            }
        }

        public int MinIndex
        {
            get => _minIndex;
            set
            {
                if (_minIndex == value) return;
                _minIndex = value;
                _platformManager.MainDispatcher.Invoke(() => { OnPropertyChanged(nameof(MinIndex)); });
            }
        }

        /// <summary>
        /// PlayTime and EndTime have no equality guard, so every assignment notifies.
        /// </summary>
        public string PlayTime
        {
            get => _playTime;
            set
            {
                _playTime = value;
                _platformManager.MainDispatcher.Invoke(() => { OnPropertyChanged(nameof(PlayTime)); });
            }
        }

        public string EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                _platformManager.MainDispatcher.Invoke(() => { OnPropertyChanged(nameof(EndTime)); });
            }
        }

        public int MaxIndex
        {
            get => _maxIndex;
            set
            {
                if (_maxIndex == value) return;
                _maxIndex = value;
                _platformManager.MainDispatcher.Invoke(() => { OnPropertyChanged(nameof(MaxIndex)); });
            }
        }

        public bool ImageLoaded
        {
            get => _imageLoaded;
            set
            {
                if (ImageLoaded == value) return;
                _imageLoaded = value;
                _platformManager.MainDispatcher.Invoke(() => { OnPropertyChanged(nameof(ImageLoaded)); });
            }
        }

        public double DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                // Changes of 0.0001 or less are ignored, which avoids flooding the dispatcher with
                // tiny progress updates.
                if (Math.Abs(_downloadProgress - value) <= 0.0001) return;
                _downloadProgress = value;
                _platformManager.MainDispatcher.Invoke(() => { OnPropertyChanged(nameof(DownloadProgress)); });
            }
        }

        public string IndexFrame
        {
            // Shows a 1-based frame number against the total: PlayIndex 0 with MaxIndex 20 gives
            // "1:20"; before loading, PlayIndex -1 gives "0:20".
            get { return string.Format("{0}:{1}", PlayIndex + 1, MaxIndex); }
        }

        public ICommand PlayCommand { get; }

        public ICommand PauseCommand { get; }

        #endregion

        #region ctors

        public PlayImageViewModel()
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _channelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
            _channelManager.CurrentDisplayChannelChanged += OnCurrentDisplayChannelChanged;
            _channelManager.IsLoagingStateChanged += OnIsLoagingStateChanged;
            PlayCommand = new RelayCommand(OnExecutePlay);
            PauseCommand = new RelayCommand(OnExecutePause);
            // Both events start signaled; a channel change resets _playEvent before any loop runs.
            _playEvent = new ManualResetEvent(true);
            _pauseEvent = new ManualResetEvent(true);
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Only the start of loading clears ImageLoaded; InitVideoData sets it back to true once
        /// the download finishes.
        /// </summary>
        private void OnIsLoagingStateChanged(object sender, bool e)
        {
            if (e)
            {
                ImageLoaded = false;
            }
        }

        /// <summary>
        /// A null channel changes nothing, so any loop that is running keeps playing the previous
        /// channel.
        /// </summary>
        private void OnCurrentDisplayChannelChanged(object sender, EventArgs e)
        {
            _displayChannle = _channelManager.CurrentDisplayChannel;
            if (_displayChannle != null)
            {
                // Unsubscribed in InitVideoData once the download completes.
                _displayChannle.DownloadProgressChanged += OnDownloadProgressChanged;
                // Reset so that the new loop's timed waits expire and keep it running.
                _playEvent.Reset();
                // Releases a paused old loop so it reaches its next token check and exits.
                _pauseEvent.Set();
                if (_palyTask != null)
                {
                    // The old loop sees this cancellation at its next frame wait; the old task is
                    // not awaited here.
                    _source.Cancel();
                    // The new loop is chained after the old task without blocking the calling
                    // thread, and starts whether the old task ended normally or with an error.
                    var source = new CancellationTokenSource();
                    _source = source;
                    _palyTask = _palyTask.ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            Logger.WriteLineError(string.Format("Playing task error:{0}", t.Exception));
                        }
                        // The captured source is passed rather than the field, so this loop checks
                        // its own token even after _source is replaced.
                        InitVideoData(source);
                    }, source.Token, TaskContinuationOptions.LazyCancellation, TaskScheduler.Default);
                }
                else
                {
                    _source = new CancellationTokenSource();
                    _palyTask = Task.Run(() => { InitVideoData(_source); }, _source.Token);
                }
            }
        }

        /// <summary>
        /// Runs on the playback task and only returns when Playing's loop ends.
        /// </summary>
        private void InitVideoData(CancellationTokenSource source)
        {
            // Setting -1 first ensures the later assignment of 0 passes the equality guard and
            // notifies, even if the index was already 0.
            PlayIndex = -1;
            // Progress events arrive during this call; the value is then forced to 100 afterwards.
            _displayChannle.DownloadImageDatas();

            MinIndex = 0;
            MaxIndex = _displayChannle.ImageCount;
            PlayIndex = 0;
            DownloadProgress = 100;
            if (_displayChannle.AlsarenProbe.FrameRate > 0)
            {
                // The frame rate is truncated before dividing: 25 fps gives 40 ms, and 29.97
                // becomes 29, giving 34 ms.
                _timeInterval = 1000 / (int)_displayChannle.AlsarenProbe.FrameRate;
            }
            else
            {
                _timeInterval = 100;
            }

            // For example, 50 images at 40 ms gives 2000 ms, shown as "2.0s".
            EndTime = FormatLongToTime(_displayChannle.ImageCount * _timeInterval);
            _displayChannle.DownloadProgressChanged -= OnDownloadProgressChanged;
            ImageLoaded = true;
            Playing(source.Token);
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgress = e.Progress * 100;
        }

        #endregion

        #region Commmand Handler

        /// <summary>
        /// Marks playback as running and releases a loop waiting on _pauseEvent.
        /// </summary>
        private void OnExecutePlay()
        {
            IsPlaying = true;
            _pauseEvent.Set();
        }

        /// <summary>
        /// Converts milliseconds to seconds with one decimal place, for example 3400 becomes
        /// "3.4s".
        /// </summary>
        private string FormatLongToTime(int millseconds)
        {
            double second = 0;
            string time = null;
            second = millseconds / (double)1000;
            time = string.Format("{0:F1}s", second);
            return time;
        }

        private void OnExecutePause()
        {
            //当开始播放第一帧时不被触发，只有播放暂停时才调用
            if (IsPlaying)
            {
                IsPlaying = false;
                _pauseEvent.Reset();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Channels with zero or one image return at once without looping or changing IsPlaying.
        /// </summary>
        private void Playing(CancellationToken token)
        {
            if (MaxIndex <= 1)
            {
                return;
            }
            IsPlaying = true;
            // WaitOne returns false when its timeout expires, so each pass waits one frame
            // interval; it returns true immediately once _playEvent is set, which ends the loop.
            while (_playEvent.WaitOne(_timeInterval) == false)
            {
                if (token.IsCancellationRequested)
                {
                    break;
                }

                // Waits without a timeout, so while paused the loop blocks here until play or
                // StopPlaying sets the event.
                if (_pauseEvent.WaitOne())
                {
                    if (_pageClosed)
                    {
                        break;
                    }

                    try
                    {
                        int nextIndex = PlayIndex + 1;
                        // Wraps back to the first frame: with MaxIndex 3 the frames play 0, 1, 2,
                        // 0.
                        if (nextIndex >= MaxIndex)
                        {
                            nextIndex = 0;
                        }

                        if (nextIndex == MaxIndex - 1 && MaxIndex == 1)
                        {
                            this.PlayIndex = nextIndex;
                            StopPlaying();
                            break;
                        }
                        else
                        {
                            this.PlayImage(nextIndex);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error on one frame is logged and the loop moves on to the next
                        // interval.
                        Logger.WriteLineError(string.Format("Playing error:{0}", ex));
                    }
                }
            }
        }

        /// <summary>
        /// PlayTime shows the elapsed time at the end of this frame: index 9 at 40 ms gives 400 ms,
        /// shown as "0.4s".
        /// </summary>
        public void PlayImage(int index)
        {
            PlayIndex = index;
            PlayTime = FormatLongToTime(((PlayIndex + 1) * _timeInterval));
        }

        /// <summary>
        /// The pause resets _pauseEvent, and both events are then set, so the loop wakes from
        /// either wait. A loop paused in the pause wait then exits because _pageClosed is true; a
        /// loop in the timed wait exits because _playEvent is set.
        /// </summary>
        public void StopPlaying()
        {
            OnExecutePause();
            _pageClosed = true;
            _pauseEvent.Set();
            _playEvent.Set();
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Detaches from the channel manager's events so this view model stops reacting to channel
        /// and loading changes.
        /// </summary>
        public override void Dispose()
        {
            _channelManager.CurrentDisplayChannelChanged -= OnCurrentDisplayChannelChanged;
            _channelManager.IsLoagingStateChanged -= OnIsLoagingStateChanged;
            base.Dispose();
        }

        #endregion
    }
}
