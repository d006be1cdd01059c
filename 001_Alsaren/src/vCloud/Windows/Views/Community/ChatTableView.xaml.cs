/*
 * Code-behind for a chat table page that connects user input to the page's ChatTablePageViewModel
 * and to the IUIManager taken from AppManager. Files chosen in the dialog or pasted from the
 * clipboard go to ShowSendImagePreviewPage, which opens a send-preview page keyed by the view
 * model's Id, while a single dropped image is sent directly. One AudioRecorder is shared by the
 * record, send and cancel handlers and by OnViewModelChanged, which cancels a recording that
 * belongs to another chat table. OnViewModelChanging detaches OnOpenRealTimeVideoSuccess from the
 * outgoing view model before OnViewModelChanged attaches it to the new one, and _offset carries
 * the scroll position across a message refresh.
 */
namespace vCloud.Windows.Views.Community
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
    using Helpers;
    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Utilities;
    using Microsoft.Win32;
    using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;
    using Utilities;
    using Views.Controls;

    /// <summary>
    /// ChatTableView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatTableView
    {
        #region 变量

        /// <summary>
        /// 录音服务
        /// </summary>
        private readonly AudioRecorder _audioRecorder = new AudioRecorder();
        /// <summary>
        /// Zero except between asking for older messages at the top of the list and the next
        /// ScrollChanged; it is held at 1 or more so that the "greater than zero" test in
        /// MessageList_ScrollChanged sees the pending restore.
        /// </summary>
        private double _offset;
        /// <summary>
        /// Resolved once in the constructor and used to open pages and show hint messages.
        /// </summary>
        private readonly IUIManager _uiManager;

        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化 ChatTableView 的实例。
        /// </summary>
        public ChatTableView()
        {
            this.InitializeComponent();

            this._uiManager = AppManager.Instance.GetManager<IUIManager>();
            // ChatRoomViewModel is read from a static member, and the handler is attached only
            // when its live view model is a ChatTerminalViewModel.
            ChatTerminalViewModel fullScreenVm = ChatTablePageViewModel.ChatRoomViewModel.ChatTeminalLiveViewModel as ChatTerminalViewModel;
            if (fullScreenVm != null)
            {
                fullScreenVm.SmallPlayerPositionChanged += OnSmallPalyerPositionChanged;
            }
        }


        private void OnSmallPalyerPositionChanged(object sender, bool e)
        {
            // True moves the big-player switch to the right edge and false moves it to the left.
            if (e)
            {
                this.BigPlayerSwitch.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                this.BigPlayerSwitch.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }
        #endregion

        #region 事件处理函数

        /// <summary>
        /// 在点击图片附件按钮时执行。
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="RoutedEventArgs"/></param>
        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            // Several files can be picked at once, and the filter offers only png, jpg, jpeg and
            // mp4 files under a translated label.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = $"{TranslateHelper.Translate("ImageMessageOrVideo")}|*.png;*.jpg;*.jpeg;*.mp4",
                Multiselect = true
            };

            var result = openFileDialog.ShowDialog();
            // ShowDialog returns bool?, so comparing with true treats both a cancel (false) and
            // null as no selection.
            if (result == true)
            {
                var fileNames = openFileDialog.FileNames;
                this.ShowSendImagePreviewPage(fileNames);
            }
        }
        protected override void OnViewModelChanged()
        {
            if (this.ViewModel is ChatTablePageViewModel vm)
            {
                // A running recording is cancelled only when it was started for a different chat
                // table id, so moving to another table stops it, while a recording for the same id
                // keeps going.
                if (this._audioRecorder.IsRunning && vm.Id != this._audioRecorder.ChatTableId)
                {
                    this._audioRecorder.Cancel();

                    // Dispatcher.Invoke runs synchronously on the UI thread, so the recording
                    // panel is hidden before the flag below is cleared.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                    });
                    
                    vm.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                }

                // Because OnViewModelChanging removes this handler from the old view model first,
                // switching view models does not leave handlers stacked on earlier instances.
                vm.OpenRealTimeVideoSuccess += this.OnOpenRealTimeVideoSuccess;
            }

            base.OnViewModelChanged();
        }
        protected override void OnViewModelChanging()
        {
            if (this.ViewModel is ChatTablePageViewModel vm)
            {
                vm.OpenRealTimeVideoSuccess -= this.OnOpenRealTimeVideoSuccess;
            }
            base.OnViewModelChanging();

        }


        private void OnOpenRealTimeVideoSuccess(object sender, EventArgs e)
        {
            // This walks up the visual tree to the hosting MainWindow. Once real-time video opens,
            // it hides both the chat tab and the contacts tab of the main page's chat page.
            var mainWidow = this.FindVisualParent<MainWindow>();
            if (mainWidow != null)
            {
                var mainVM = mainWidow.DataContext as Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.MainPageViewModel;
                if (mainVM != null)
                {
                    var chatVM = mainVM.ChatPage;
                    if (chatVM != null)
                    {
                        chatVM.ChatTab.IsVisible = false;
                        chatVM.ContactsTab.IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// 在左键单击时执行，隐藏聊天详情。
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="MouseButtonEventArgs"/></param>
        private void ChatTableView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This handler reads DataContext rather than ViewModel. A click on the view closes the
            // chat detail panel.
            var viewModel = this.DataContext as ChatTablePageViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.ChatDetailViewModel.IsVisible = false;
        }

        /// <summary>
        /// 在点击检查记录显示按钮时执行。
        /// </summary>
        private async void OnClickBrowseExamRecords(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(this.ViewModel is ChatTablePageViewModel viewModel))
                {
                    return;
                }

                // The exam records page opens for this chat table's id. Exceptions are logged here
                // because one escaping an async void handler would be raised on the dispatcher.
                await this._uiManager.ShowPageAsync<IExamRecordsPageViewModel>(new ExamRecordsPageViewModel(viewModel.Id));
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnClickBrowseExamRecords ex:{ex}");
            }
        }

        /// <summary>
        /// 在消息输入框KeyDown时执行。
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="KeyEventArgs"/></param>
        private void OnPreviewMessageInputBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V is routed to the paste handler with null arguments, which its null checks
            // allow. Marking the key handled stops the text box from also pasting, which would
            // insert the text twice.
            if (KeyboardHelper.IsCtrlVAsync && e.KeyStates == KeyStates.Down)
            {
                this.OnPastePreviewExecuted(null, null);
                e.Handled = true;
            }

            // This Ctrl+Enter test must stay before the plain Enter test below; otherwise
            // Ctrl+Enter would send the message instead of adding a line break.
            if (e.Key == Key.Enter && KeyboardHelper.IsCtrlAsync)
            {
                // 跳转下一行
                if (this.ViewModel is ChatTablePageViewModel viewModel)
                {
                    viewModel.EditingText += Environment.NewLine;
                }

                // This moves the caret to the end of the box's current text after the newline is
                // appended.
                this.EditTextBox.SelectionStart = EditTextBox.Text.Length;
                return;
            }

            // Plain Enter runs the send command, and the key is not marked handled.
            if (e.Key == Key.Enter) (this.DataContext as ChatTablePageViewModel)?.SendTextMessageCommand.Execute(null);
        }

        /// <summary>
        /// 在粘贴预览执行时执行。
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="ExecutedRoutedEventArgs"/></param>
        private void OnPastePreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Text takes priority over a file list, and the text is appended to the end of
            // EditingText rather than inserted at the caret.
            if (Clipboard.ContainsText())
            {
                if (e != null)
                {
                    e.Handled = true;
                }

                if (this.ViewModel is ChatTablePageViewModel viewModel)
                {
                    viewModel.EditingText += Clipboard.GetText();
                }
            }
            else if (Clipboard.ContainsFileDropList())
            {
                // The StringCollection is copied into a list so it can be checked with LINQ and
                // passed on as an array.
                StringCollection files = Clipboard.GetFileDropList();
                List<string> images = new List<string>();
                foreach (string file in files)
                {
                    images.Add(file);
                }
                // An empty drop list does nothing and leaves the paste event unhandled.
                if (images.Count > 0)
                {
                    if (e != null)
                    {
                        e.Handled = true;
                    }

                    // 不支持的格式
                    if (images.Any(x =>
                        string.Compare(".jpg", Path.GetExtension(x), StringComparison.OrdinalIgnoreCase) != 0 &&
                        string.Compare(".jpeg", Path.GetExtension(x), StringComparison.OrdinalIgnoreCase) != 0 &&
                        string.Compare(".png", Path.GetExtension(x), StringComparison.OrdinalIgnoreCase) != 0 && 
                        string.Compare(".mp4", Path.GetExtension(x), StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        _uiManager.ShowHintMessage("FileFormatNotSupport");
                        return;
                    }

                    this.ShowSendImagePreviewPage(images.ToArray());
                }
            }
        }

        /// <summary>
        /// 打开发送图片预览界面
        /// </summary>
        /// <param name="files">文件夹数组</param>
        private async void ShowSendImagePreviewPage(string[] files)
        {
            try
            {
                if (this.ViewModel is ChatTablePageViewModel viewModel)
                {
                    // The preview page receives every file together with the chat table id.
                    // Nothing happens when the view model is not a ChatTablePageViewModel.
                    await this._uiManager.ShowPageAsync<ISendImagePreviewPageViewModel>(new SendImagePreviewPageViewModel(files, viewModel.Id));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ShowSendImagePreviewPage ex:{ex}");
            }
        }

        /// <summary>
        /// 在PreviewDrop发生时执行。
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="DragEventArgs"/></param>
        private void ChatTableView_OnPreviewDrop(object sender, DragEventArgs e)
        {
            // Only a drop of exactly one file is handled; several files or non-file data leave the
            // event unhandled. Unlike paste, mp4 is not accepted here, and the image is sent at
            // once without a preview.
            if (e.Data.GetData(DataFormats.FileDrop, false) is string[] files && files.Length == 1)
            {
                e.Handled = true;

                var file = files[0];
                var extension = Path.GetExtension(file);
                if (string.Compare(".jpg", extension, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(".jpeg", extension, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(".png", extension, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (this.ViewModel is ChatTablePageViewModel viewModel)
                    {
                        SendMessageHelper.SendImageMessage(viewModel.Id, file);
                    }
                }
                else
                {
                    this._uiManager.ShowHintMessage("FileFormatNotSupport");
                }
            }
        }

        /// <summary>
        /// 在系统想要知道命令目标当前是否可以执行命令时执行。
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="CanExecuteRoutedEventArgs"/></param>
        private void OnPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled for text or a file list, which match the two branches of
            // OnPastePreviewExecuted.
            e.CanExecute = Clipboard.ContainsText() || Clipboard.ContainsFileDropList();
        }

        /// <summary>
        /// 在点击“开始录音”时执行。
        /// </summary>
        private async void OnClickSpeaker(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(this.ViewModel is ChatTablePageViewModel viewModel))
                {
                    return;
                }
                // Recording is refused while the talking tool is visible. In TEXT mode the hint is
                // "SpeechChatingInProgress"; in any other mode it is "VideoChatingInProgress".
                if (ChatTablePageViewModel.ChatRoomViewModel.IsVisibleTalkingTool)
                {
                    this._uiManager.ShowHintMessage(
                        ChatTablePageViewModel.ChatRoomViewModel.LiveTalkingMode == LiveTalkingMode.TEXT
                            ? "SpeechChatingInProgress"
                            : "VideoChatingInProgress");
                    return;
                }
                // The flag is set and the panel shown before the await, and auto-played audio is
                // stopped and the current playback path cleared so playback does not run during
                // recording.
                viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = true;
                this.AutdioRecordGrid.Visibility = Visibility.Visible;
                AutoPlayAudioQueue.Instance.Cancel();
                //停止正在播放的语音
                CurrentAudioPlay.AudioPath = default(string);


               
                //开始录音
                string result = await this._audioRecorder.BeginRecordingAsync(viewModel.Id);
                // A null or empty result resets the panel and the flag. Any other result is shown
                // as a hint key, but only "NotFoundRecordingDevice" also resets them; other keys
                // leave the recording panel visible.
                if (string.IsNullOrEmpty(result))
                {
                    this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                    viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                    return;
                }

                this._uiManager.ShowHintMessage(result);

                if (result == "NotFoundRecordingDevice")
                {
                    this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                    viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnClickSpeaker ex:{ex}");
            }
        }

        /// <summary>
        /// 在点击 发送语音留言 时执行
        /// </summary>
        /// <param name="sender">触发控件</param>
        /// <param name="e">路由事件</param>
        private void OnClickSendAudio(object sender, RoutedEventArgs e)
        {
            try
            {
                this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                // The panel is hidden before the recording ends. If EndRecording throws, clearing
                // the flag is skipped and the exception is only logged.
                this._audioRecorder.EndRecording();

                if (this.ViewModel is ChatTablePageViewModel viewModel)
                {
                    viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnClickSendAudio ex:{exception}");
            }
        }

        /// <summary>
        /// 在点击 取消语音录制 时执行
        /// </summary>
        /// <param name="sender">触发控件</param>
        /// <param name="e">路由事件</param>
        private void OnClickCancelAudio(object sender, RoutedEventArgs e)
        {
            try
            {
                this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                // This uses Cancel instead of EndRecording and otherwise mirrors OnClickSendAudio.
                this._audioRecorder.Cancel();

                if (this.ViewModel is ChatTablePageViewModel viewModel)
                {
                    viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnClickCancelAudio ex:{exception}");
            }
        }
        #endregion

        #region 公开的方法

        /// <summary>
        /// 显示页面。
        /// </summary>
        public override void ShowPage()
        {
            MainWindow mainWindow = MainWindow.Instance;
            if (mainWindow != null)
            {
                // MainWindow.Instance is static, and this places the view in the main container on
                // the UI thread. When no main window exists, nothing happens.
                this.Dispatcher.Invoke(() => { mainWindow.MainContaner.Content = this; });
            }
        }
        #endregion

        /// <summary>
        /// 退出请求
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="eventArgs"><see cref="EventArgs"/></param>
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            // The current audio path is cleared before the base close handling runs.
            CurrentAudioPlay.AudioPath = default(string);
            base.OnClosedRequest(sender, eventArgs);
        }

        private void MessageList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer != null)
            {
                // After RefreshMessagesCommand adds older messages, the extent grows, so adding
                // ExtentHeightChange to the stored offset keeps the same messages in view. For
                // example, a stored offset of 1 with 600 added pixels scrolls to 601. The offset
                // is then reset so the restore happens only once.
                if (this._offset > 0)
                {
                    scrollViewer.ScrollToVerticalOffset(this._offset + e.ExtentHeightChange);
                    this._offset = 0;
                    e.Handled = true;
                    return;
                }
                var offset = scrollViewer.VerticalOffset;
                // A refresh is requested only when the list is exactly at the top and its content
                // is taller than the viewport.
                if (!offset.Equals(0)) return;
                if (scrollViewer.ExtentHeight <= scrollViewer.ViewportHeight) return;
                ChatTablePageViewModel viewModel = this.ViewModel as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    // VerticalOffset is 0 here, so the clamp sets _offset to 1, which arms the
                    // restore branch for the next ScrollChanged.
                    this._offset = scrollViewer.VerticalOffset;
                    if (this._offset < 1) this._offset = 1;
                    viewModel.RefreshMessagesCommand.Execute(null);

                }

            }
        }

        private void RTCBigScreenShrinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Shrink limits the big screen to one grid row and enlarge lets it span two. Each
            // click swaps the buttons so that only the opposite action is offered.
            Grid.SetRowSpan(this.RTCBigScreen,1);
            this.RTCBigScreenShrinkButton.Visibility = Visibility.Collapsed;
            this.RTCBigScreenEnlargeButton.Visibility = Visibility.Visible;
        }

        private void RTCBigScreenEnlargeButton_Click(object sender, RoutedEventArgs e)
        {
            Grid.SetRowSpan(this.RTCBigScreen, 2);
            this.RTCBigScreenEnlargeButton.Visibility = Visibility.Collapsed;
            this.RTCBigScreenShrinkButton.Visibility = Visibility.Visible;
    }

    private void RTCBigScreen_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This reads the Visibility property, not the IsVisible change in e. When the screen
            // is shown, it resets to two rows and offers shrink only while the static chat room
            // view model is not visible; enlarge stays hidden in both cases.
            if(RTCBigScreen.Visibility == System.Windows.Visibility.Collapsed)
            {
                this.RTCBigScreenEnlargeButton.Visibility = Visibility.Collapsed;
                this.RTCBigScreenShrinkButton.Visibility = Visibility.Collapsed;
                
            }
            else
            {
                Grid.SetRowSpan(this.RTCBigScreen, 2);
                if (ViewModel is ChatTablePageViewModel)
                {
                    if (ChatTablePageViewModel.ChatRoomViewModel.IsVisible)
                    {
                        this.RTCBigScreenShrinkButton.Visibility = Visibility.Collapsed;
                        this.RTCBigScreenEnlargeButton.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.RTCBigScreenShrinkButton.Visibility = Visibility.Visible;
                        this.RTCBigScreenEnlargeButton.Visibility = Visibility.Collapsed;
                    }
                }
                
            }
            
        }
    }
}
