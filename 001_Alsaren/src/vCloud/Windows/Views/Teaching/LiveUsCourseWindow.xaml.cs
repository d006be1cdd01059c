/*
 * Runs a live course session in which the pushed stream switches between the desktop screen and a
 * camera through the teaching manager. Each source has its own PushPlayVideoView preview, and only
 * the active one is visible and receiving frames. When the view model's LiveDesk raises Started,
 * the window switches to the screen. Closing disposes the view model, stops both previews and only
 * hides the window, so DoShow can show the same instance again. The window also sends chat
 * messages on Enter, scrolls chat to the newest message, keeps the terminal selection across list
 * refreshes and sets ChangTerminalLive from terminal list and tab events.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// LiveUsCourseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LiveUsCourseWindow
    {
        /// <summary>
        /// Both managers are fetched once from AppManager in the constructor and used by the two
        /// switch methods.
        /// </summary>
        private readonly IDeviceManager _deviceManager;
        private readonly ITeachingManager _teachingManager;

        public LiveUsCourseWindow()
        {
            InitializeComponent();
            CaptionElements = new[] { Header };

            _deviceManager = AppManager.Instance.GetManager<IDeviceManager>();
            _teachingManager = AppManager.Instance.GetManager<ITeachingManager>();
        }

        /// <summary>
        /// The close is cancelled and the window hidden, so this object survives. Both previews are
        /// unsubscribed from frames and their images cleared, so a later show does not start with a
        /// stale frame.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.DataContext is LiveUsCoursePageViewModel vm)
            {
                vm.Dispose();
            }
            DeskPlayVideo.StopReceiveFrame();
            CameraPlayVideo.StopReceiveFrame();
            DeskPlayVideo.PlayerCanvas.Source = null;
            CameraPlayVideo.PlayerCanvas.Source = null;
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }

        /// <summary>
        /// A hidden window is shown. One that is already visible is only activated, which brings it
        /// to the front.
        /// </summary>
        protected override void DoShow()
        {
            if (Visibility != Visibility.Visible)
            {
                Show();
            }
            else
            {
                Visibility = Visibility.Visible;
                Activate();
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it and every exception is caught and logged
        /// here. The UI switches to the desk preview before the DataContext check, so without a
        /// view model the preview changes but nothing is pushed.
        /// </summary>
        public async void SwitchToScreen()
        {
            try
            {
                DeskPlayVideo.Visibility = Visibility.Visible;
                DeskPlayVideo.ShowLoadingView();
                CameraSelectorView.Visibility = Visibility.Hidden;
                CameraPlayVideo.Visibility = Visibility.Hidden;
                CameraPlayVideo.StopReceiveFrame();

                if (!(this.DataContext is LiveUsCoursePageViewModel vm))
                {
                    return;
                }
                ExpanderImageButton.Content = TranslateHelper.Translate("DeskLive");
                _deviceManager.Refresh();
                CameraSelectorView.UpdateAudioDevices();
                var audioDevice = CameraSelectorView.AudioComboBox.SelectedItem as AudioDeviceInfo;
                // If no audio device is selected, the screen push goes ahead with an empty audio
                // source instead of stopping.
                var audioSource = audioDevice == null ? string.Empty : audioDevice.Source;

                await _teachingManager.SwitchLiveDeviceAsync(new ScreenPushConfiguration(audioSource), vm.LiveDesk.UploadUrl);

                // Frames are subscribed only after the switch returns. If the switch throws, the
                // desk preview stays visible with its loading indicator on.
                DeskPlayVideo.StartReceiveFrame();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"{nameof(LiveUsCourseWindow)} switch to screen error:{e}");
            }
        }

        /// <summary>
        /// This needs an audio device, a video device and a chosen resolution, and returns with no
        /// UI change if any is missing. Like SwitchToScreen, it is async void and logs its own
        /// errors.
        /// </summary>
        public async void SwitchToCamera()
        {
            try
            {
                var audioDevice = CameraSelectorView.AudioComboBox.SelectedItem as AudioDeviceInfo;
                var videoDevice = CameraSelectorView.VideoComboBox.SelectedItem as VideoDeviceInfo;

                if (audioDevice == null || videoDevice == null || videoDevice.SelectedResolution == null)
                {
                    return;
                }

                if (this.DataContext is LiveUsCoursePageViewModel vm)
                {
                    CameraPlayVideo.Visibility = Visibility.Visible;
                    CameraPlayVideo.ShowLoadingView();
                    CameraSelectorView.Visibility = Visibility.Hidden;
                    DeskPlayVideo.Visibility = Visibility.Hidden;
                    DeskPlayVideo.StopReceiveFrame();

                    ExpanderImageButton.Content = TranslateHelper.Translate("CameraLive");

                    var videoSource = videoDevice.Source;
                    var audioSource = audioDevice.Source;
                    var selectedResolution = videoDevice.SelectedResolution;
                    // DeviceResolution takes frame rate, height, width in that order, which
                    // differs from the width-then-height order people often assume.
                    var deviceResolution = new DeviceResolution(selectedResolution.FrameRate, selectedResolution.Height, selectedResolution.Width);

                    await _teachingManager.SwitchLiveDeviceAsync(new CameraPushConfiguration(videoSource, deviceResolution, audioSource) { }, vm.LiveDesk.UploadUrl);

                    CameraPlayVideo.StartReceiveFrame();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"{nameof(LiveUsCourseWindow)} switch to camera  error:{e}");
            }
        }

        /// <summary>
        /// Every time DataContext becomes a LiveUsCoursePageViewModel, LiveDesk.Started gets this
        /// handler. It is removed only in OnClosedRequest.
        /// </summary>
        private void LiveUsCourseWindow_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is LiveUsCoursePageViewModel vm)
            {
                vm.LiveDesk.Started += LiveDesk_Started;
            }
        }

        private void LiveDesk_Started(object sender, EventArgs e)
        {
            SwitchToScreen();
        }

        /// <summary>
        /// This removes the Started and chat scroll handlers from the current view model. Hide goes
        /// through Dispatcher.Invoke, which runs it on the UI thread whatever thread raised the
        /// request.
        /// </summary>
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            base.OnClosedRequest(sender, eventArgs);
            //取消订阅
            if (this.DataContext is LiveUsCoursePageViewModel vm)
            {
                vm.LiveDesk.Started -= LiveDesk_Started;
                if (vm.ChatArea != null)
                {
                    vm.ChatArea.MessagesScrollToEnd -= OnMessagesScrollToEnd;
                }
            }

            Dispatcher.Invoke(Hide);
        }

        /// <summary>
        /// The button text set by the switch methods shows which source is live. The video device
        /// picker is offered only while a session is started and the screen is live. Before a
        /// session starts, or while the camera is live, only the audio part stays visible.
        /// </summary>
        private void VideoDeviceImageButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is LiveUsCoursePageViewModel vm)
            {
                if (vm.IsStarted)
                {
                    if (ExpanderImageButton.Content == TranslateHelper.Translate("CameraLive"))
                    {
                        CameraSelectorView.VideoComboBox.Visibility = Visibility.Hidden;
                        CameraSelectorView.VideoTextBlock.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        CameraSelectorView.VideoComboBox.Visibility = Visibility.Visible;
                        CameraSelectorView.VideoTextBlock.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    CameraSelectorView.VideoComboBox.Visibility = Visibility.Hidden;
                    CameraSelectorView.VideoTextBlock.Visibility = Visibility.Hidden;
                }
            }
            CameraSelectorView.Visibility = Visibility.Visible;
        }

        #region textbox
        /// <summary>
        /// Focus leaves the box and comes back around the send. Any text binding that updates on
        /// lost focus then reaches the view model before the command runs. The key event is not
        /// marked handled.
        /// </summary>
        private void EditingTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (this.DataContext is LiveUsCoursePageViewModel vm)
                {
                    editingTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    vm.ChatArea?.SendTextMessageCommand.Execute(null);
                    editingTextBox.Focus();
                }
            }
        }

        //强制滑动消息列表到最下方一行消息
        private void OnMessagesScrollToEnd(object sender, bool eventArgs)
        {
            ScrollToEnd();
        }

        /// <summary>
        /// An empty list is left alone. With 5 items, ScrollIntoView gets the item at index 4.
        /// </summary>
        private void ScrollToEnd()
        {
            int itemCount = this.MessageList.Items.Count;
            if (itemCount > 0)
            {
                this.MessageList.ScrollIntoView(this.MessageList.Items[itemCount - 1]);
            }
        }
        #endregion

        /// <summary>
        /// When the selection is cleared but an item was removed, the item with the same Id is
        /// selected again from the current items. This keeps the selection when the list is
        /// rebuilt. If no item matches, FirstOrDefault returns null and nothing stays selected.
        /// </summary>
        private void OnTerminalsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox lb)
            {
                if (lb.SelectedItem == null && e.RemovedItems.Count > 0)
                {
                    if (!(e.RemovedItems[0] is TerminalViewModel oldSelectedItem))
                    {
                        return;
                    }
                    lb.SelectedItem = lb.Items.OfType<TerminalViewModel>().FirstOrDefault(t => t.Id == oldSelectedItem.Id);
                }
            }
        }

        /// <summary>
        /// Hooks chat auto-scroll to the tab item's new ChatViewModel. OnClosedRequest removes it
        /// again only through vm.ChatArea.
        /// </summary>
        private void OnDataChatAreaTabItemContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ChatViewModel vm)
            {
                vm.MessagesScrollToEnd += OnMessagesScrollToEnd;
            }
        }

        /// <summary>
        /// SelectionChanged bubbles up from nested selectors such as the terminal ListBox. Events
        /// not raised by a TabControl are marked handled so outer handlers don't see them. Picking
        /// the terminal tab clears ChangTerminalLive and reloads the terminals.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source.GetType() != typeof(TabControl))
            {
                e.Handled = true;
            }


            if (e.AddedItems.Count > 0 && Equals(e.AddedItems[0], terminalTabItem))
            {
                if (this.DataContext is LiveUsCoursePageViewModel vm)
                {
                    vm.ChangTerminalLive = false;
                    vm.LoadTerminals();
                }
            }
        }

        /// <summary>
        /// The preview mouse event tunnels before the ListBox changes its selection. That way
        /// ChangTerminalLive is already true when a click-driven selection change happens.
        /// </summary>
        private void OnTerminalListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is LiveUsCoursePageViewModel vm)
            {
                vm.ChangTerminalLive = true;
            }
        }
    }
}
