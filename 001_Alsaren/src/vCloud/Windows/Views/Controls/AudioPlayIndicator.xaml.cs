/*
 * Drives the play/stop toggle and speaker animation for one chat voice message. Playback starts
 * when the toggle named IsPlaying is checked or when an other-side message view model raises Play.
 * PlayAudio then hands work to a background loop in Paly that starts the MediaElement, swaps
 * animation frames about every 400 ms and calls CloseAudio once the toggle is cleared or
 * AudioLength seconds have passed. UI elements are touched only through Dispatcher.Invoke so the
 * loop can run off the UI thread. Handlers are attached in OnLoaded and detached in OnUnloaded.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;
using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NAudio.CoreAudioApi;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// 语音消息播放指示器
    /// </summary>
    public partial class AudioPlayIndicator : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// <see cref="AudioLength"/> 的依赖属性
        /// </summary>
        public static readonly DependencyProperty AudioLengthProperty =
            DependencyProperty.Register("AudioLength", typeof(int),
                typeof(AudioPlayIndicator), new PropertyMetadata(0));

        /// <summary>
        /// <see cref="IsOther"/> 的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsOtherProperty =
            DependencyProperty.Register("IsOther", typeof(bool),
                typeof(AudioPlayIndicator), new PropertyMetadata(true,
                    OnIsOtherPropertyChangedCallback));

        /// <summary>
        /// Redraws the resting frame 3 so the icon switches between the "my" and "other" image sets
        /// as soon as IsOther changes.
        /// </summary>
        private static void OnIsOtherPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as AudioPlayIndicator)?.SetImage(3);
        }

        /// <summary>
        /// 音频是否来自于别人的消息
        /// </summary>
        public bool IsOther
        {
            get
            {
                return (bool)GetValue(IsOtherProperty);
            }
            set
            {
                SetValue(IsOtherProperty, value);
            }
        }

        /// <summary>
        /// 音频长度
        /// </summary>
        public int AudioLength
        {
            get
            {
                return (int)GetValue(AudioLengthProperty);
            }
            set
            {
                SetValue(AudioLengthProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Next animation frame to show; it cycles 1, 2, 3 and wraps back to 1.
        /// </summary>
        private int _animationSteps = 1;
        /// <summary>
        /// MinValue means no playback is running; Paly records the start time here and CloseAudio
        /// clears it back to MinValue.
        /// </summary>
        private DateTime _beginTime = DateTime.MinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioPlayIndicator"/> class.
        /// </summary>
        public AudioPlayIndicator()
        {
            InitializeComponent();
            // Shows frame 3, the idle image, before any playback.
            SetImage(3);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            IsPlaying.Checked -= IsPlayingOnChecked;
            CurrentAudioPlay.AudioPathChanging -= OnAudioPathChanging;
            // Detaches from any audio message view model, while OnLoaded attaches only to the
            // other-side type; removing a handler that was never added does nothing.
            var viewModel = DataContext as IAudioMessageViewModel;
            if (viewModel != null)
            {
                viewModel.Play -= ViewModelOnPlay;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var og = DataContext as OtherAudioMessageViewModel;
            if (og != null)
            {
                og.Play += ViewModelOnPlay;
            }

            CurrentAudioPlay.AudioPathChanging += OnAudioPathChanging;
            IsPlaying.Checked += IsPlayingOnChecked;
        }

        /// <summary>
        /// When the auto-play queue is starting, this checks the toggle so the Checked handler runs
        /// its usual path; otherwise it starts the animation loop directly.
        /// </summary>
        private void ViewModelOnPlay(object sender, string s)
        {
            if (AutoPlayAudioQueue.Instance.IsStarting)
            {
                Dispatcher.Invoke(() => IsPlaying.IsChecked = true);
            }
            else
            {
                PlayAudio();
            }
        }

        /// <summary>
        /// While a live or video chat is running, this shows a hint and does not start playback.
        /// The hint key depends on whether the chat mode is CommonLiveTawlk.
        /// </summary>
        private void IsPlayingOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var liveManager = AppManager.Instance.GetManager<IChatLiveManager>();
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            if (liveManager.IsChatting)
            {
                var info = liveManager.CurrentChatInfo;
                if (info != null)
                {
                    if (info.ChatMode == LiveTalkingMode.CommonLiveTawlk)
                    {
                        uiManager.ShowHintMessage("CanNotUseWhenLiveCalling");
                    }
                    else
                    {
                        uiManager.ShowHintMessage("CanNotUseWhenVideoCalling");
                    }
                }
            }
            else
            {
                if (IsPlaying.IsChecked.GetValueOrDefault())
                {
                    // Announces this message's source path. OnAudioPathChanging, subscribed on
                    // each loaded indicator, unchecks the indicator whose source matches the
                    // announced path.
                    CurrentAudioPlay.AudioPath = MediaElement.Source != null ? MediaElement.Source.AbsolutePath : null;
                    var viewModel = DataContext as OtherAudioMessageViewModel;
                    if (viewModel != null)
                    {
                        // An other-side message that is not yet downloaded runs its TouchCommand
                        // instead of playing.
                        if (viewModel.HasDownloaded)
                        {
                            PlayAudio();
                        }
                        else
                        {
                            viewModel.TouchCommand.Execute(null);
                        }
                    }
                    var viewModel1 = DataContext as SelfAudioMessageViewModel;
                    if (viewModel1 != null)
                    {
                        if (viewModel1.HasDownloaded)
                        {
                            PlayAudio();
                        }
                        else
                        {
                            viewModel1.TouchCommand.Execute(null);
                        }
                    }
                    var viewModel2 = DataContext as MyAudioMessageViewModel;
                    if (viewModel2 != null)
                    {
                        // A message of the MyAudioMessageViewModel type plays and runs its
                        // TouchCommand without a download check.
                        PlayAudio();
                        viewModel2.TouchCommand.Execute(null);
                    }
                }
            }

          
        }

        /// <summary>
        /// If the announced path equals this control's source path, this stops its own animation by
        /// clearing the toggle. Any exception also clears the toggle.
        /// </summary>
        private void OnAudioPathChanging(object sender, string s)
        {
            try
            {
                // ReSharper disable once PossibleNullReferenceException
                var path = MediaElement.Source;
                if (path != null)
                {
                    if (s == path.AbsolutePath)
                    {
                        IsPlaying.IsChecked = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Error happend while set audio path uri {e}");
                IsPlaying.IsChecked = false;
            }
 
        }

        private void PlayAudio()
        {
            // Reads AudioLength on the calling thread because the background task cannot read
            // dependency properties.
            var length = AudioLength;
            Task.Run(() => { Paly(length); });
        }

        /// <summary>
        /// Runs as one tick of a loop that calls itself. On the first tick it starts the media and
        /// records _beginTime. Each tick stops if the toggle is cleared or AudioLength seconds have
        /// elapsed. With AudioLength 0, the first tick starts the media and closes it at once. With
        /// 5, frames are shown roughly every 0.4 s, about 13 frames, before the tick at about 5.2 s
        /// closes it. An exception is logged and ends the loop without calling CloseAudio.
        /// </summary>
        private void Paly(int audioLength)
        {
            try
            {
                if (_beginTime == DateTime.MinValue)
                {
                    _beginTime = DateTime.Now;
                    Dispatcher.Invoke(() =>MediaElement.Play());
                }
                var closed = false;
                Dispatcher.Invoke(() => closed = !IsPlaying.IsChecked.GetValueOrDefault());
                if (closed || (DateTime.Now - _beginTime).TotalSeconds >= audioLength)
                {
                    CloseAudio();
                    return;
                }
                SetImage(_animationSteps++);
                if (_animationSteps > 3)
                {
                    _animationSteps = 1;
                }

                // Nothing in this file sets the event, so the wait returns after its 400 ms
                // timeout. That timeout paces the animation.
                _resetEvent.WaitOne(400);
                Paly(audioLength);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Play audio ex:{ex}");
            }
 
        }

        /// <summary>
        /// Resets the timing state so the next Paly call starts the MediaElement again. It restores
        /// the idle frame, closes the media and clears the toggle on the UI thread.
        /// </summary>
        private void CloseAudio()
        {
            _resetEvent.Reset();
            _beginTime = DateTime.MinValue;
            SetImage(3);
            Dispatcher.Invoke(() =>
            {
                MediaElement.Close();
                IsPlaying.IsChecked = false;
            });
        }

        /// <summary>
        /// Builds a relative image path from the IsOther choice and the frame number. For example,
        /// frame 2 for another user's message gives ".../other_voice_animation2.png". IsOther is
        /// read through the dispatcher because callers include the background loop.
        /// </summary>
        private void SetImage(int i)
        {
            bool isOther = false;
            Dispatcher.Invoke(() => isOther = IsOther);
            string path = "../../Resources/Images/my_voice_animation";
            if (isOther)
                path = "../../Resources/Images/other_voice_animation";
            string filename = path + i.ToString() + ".png";
            Dispatcher.Invoke(() =>
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(filename, UriKind.Relative);
                image.EndInit();
                FlagImage.Source = image;
            });

        }

        /// <summary>
        /// Used only for its timed wait in Paly and reset in CloseAudio; it starts unsignaled.
        /// </summary>
        private readonly ManualResetEvent _resetEvent = new ManualResetEvent(false); 
    }
}
