/*
 * Modal detail window for a lecture contest entry. It plays a video and holds back scoring until
 * the video has both loaded and started playing, then counts down before enabling it. Load and
 * play-state events from PlayerView set the shared _videoLoaded and _videoPlayed flags, and
 * whichever event arrives second starts a one-second DispatcherTimer. That timer updates the
 * commit button caption each second and sets CanScore on the view model when it reaches zero. The
 * window also sends chat messages on Enter, scrolls the message list, and releases the player and
 * timer on close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels.LectureContest;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.FrontPage
{
    /// <summary>
    /// LectureContestEntryDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LectureContestEntryDetailWindow : BaseWindow
    {
        private IPlatformManager _platformManager;
        LectureContestEntryDetailViewModel _viewModel;
        DispatcherTimer _timer;
        int _maxWaitTime;
        int _currentTime;
        bool _videoLoaded;
        bool _videoPlayed;
        /// <summary>
        /// Guards the check-and-create of _timer in StartTimer so only one timer is ever created.
        /// </summary>
        object _locker = new object();
        public LectureContestEntryDetailWindow()
        {
            this.InitializeComponent();
            CaptionElements = new FrameworkElement[]
            {
                Header
            };

            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            PlayerView.VideoLoaded += OnVideoLoaded;
            PlayerView.VideoPlayStateChanged += OnVideoPlayStateChanged;
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            _viewModel = this.DataContext as LectureContestEntryDetailViewModel;
            // A finished contest opens on the second tab instead of the first.
            if (_viewModel.IsContestFinished)
            {
                TabContainer.SelectedIndex = 1;
            }
        }

        private void OnVideoLoaded(object sender, EventArgs e)
        {
            // The countdown starts at 10 seconds. With one tick per second, the button shows 9s,
            // 8s and so on down to 1s, and on the tenth tick scoring is enabled.
            _maxWaitTime = 10;
            _currentTime = _maxWaitTime;
            _videoLoaded = true;
            // Once the score is completed, neither the countdown caption nor the timer is set up.
            if (!_viewModel.IsScoreCompleted)
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    CommitBtn.Content = string.Format("{0}({1}s)", TranslateHelper.Translate("Commit") ,_maxWaitTime);
                });
                // If playback began before loading finished, the earlier StartTimer call did
                // nothing because _videoLoaded was false, so the timer is started here instead.
                if (_videoPlayed)
                {
                    StartTimer();
                }
            }
        }

        private void OnVideoPlayStateChanged(object sender, bool play)
        {
            // StartTimer creates a timer only after the video has loaded, so a play event that
            // arrives before the load event is covered by OnVideoLoaded. Pausing does not stop a
            // timer that is already running.
            if (play)
            {
                StartTimer();
            }
            _videoPlayed = play;
        }

        private void StartTimer()
        {
            try
            {
                lock (_locker)
                {
                    // Because _timer is never reset while the window is open, repeated play events
                    // never restart the countdown.
                    if (_timer == null && _viewModel.IsScoreCompleted == false && _videoLoaded)
                    {
                        _timer = new DispatcherTimer(DispatcherPriority.Render, this.Dispatcher);
                        _timer.Interval = TimeSpan.FromSeconds(1);
                        _timer.Tick += OnTicked;
                        _timer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Start Timer Error:{0}", ex));
            }
        }

        private void OnTicked(object sender, EventArgs e)
        {
            _currentTime--;
            if (_currentTime <= 0)
            {
                // The timer is stopped but kept, so the _timer == null check in StartTimer keeps
                // any later play event from starting a second countdown.
                _timer.Stop();
                CommitBtn.Content = TranslateHelper.Translate("Commit") ?? "";
                _viewModel.CanScore = true;
            }
            else
            {
                CommitBtn.Content =string.Format("{0}({1}s)", TranslateHelper.Translate("Commit") ,_currentTime);
            }
        }

        private void OnTextBoxPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            // Focus moves to the next element before the send command runs, so the box loses focus
            // first, and it is given focus again afterwards for the next message.
            if (e.Key == Key.Return)
            {
                if (_viewModel != null)
                {
                    tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    SendBtn.Command.Execute(null);
                    ScrollToTop();
                    tb.Focus();
                }
            }
        }

        private void SendBtn_Click(object sender, RoutedEventArgs e)
        {
            ScrollToTop();
        }

        private void ScrollToTop()
        {
            // The ScrollViewer is looked up in MessageList's visual tree only when there are
            // items, and the null-conditional call skips scrolling if none is found.
            if (MessageList.Items.Count > 0)
            {
                ScrollViewer scrollViewer = FindVisualChildHelper.FindVisualChild<ScrollViewer>(MessageList);
                scrollViewer?.ScrollToTop();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Handlers are detached before the player is disposed, so no load or play event
            // reaches this closed window.
            PlayerView.VideoLoaded -= OnVideoLoaded;
            PlayerView.VideoPlayStateChanged -= OnVideoPlayStateChanged;
            PlayerView.Dispose();
            if (_timer != null)
            {
                // The Tick handler is removed and the timer stopped, so a countdown still in
                // progress does not keep running after close.
                _timer.Tick -= OnTicked;
                _timer.Stop();
                _timer = null;
            }
            base.OnClosed(e);
        }

        protected override void DoShow()
        {
            // ShowDialog blocks the caller until this window closes.
            this.MaximizeToSecondaryMonitor(this);
            this.ShowDialog();
        }
    }
}
