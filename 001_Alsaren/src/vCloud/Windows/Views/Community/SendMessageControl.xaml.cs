/*
 * Handles the chat input area: recording voice messages, pasting and picking images, keyboard
 * shortcuts in the text box, and opening the exam-records and image-preview pages. Every handler
 * reads a ChatTablePageViewModel from DataContext and does nothing when the context is null or of
 * another type. The speaker button starts a recording on the shared recorder field, and the send
 * or cancel button ends it. Across these three handlers the view model's IsAudioMessageInProgress
 * flag and the AutdioRecordGrid visibility are kept in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Interaction logic for SendMessageControl.xaml
    /// </summary>
    public partial class SendMessageControl
    {
        /// <summary>
        /// BeginRecordingAsync, EndRecording and Cancel must act on this same instance, so that
        /// send and cancel reach the recording the speaker button started.
        /// </summary>
        private readonly Utilities.AudioRecorder _audioRecorder = new Utilities.AudioRecorder();
        private double _offset;
        private readonly IUIManager _uiManager;

        /// <summary>
        /// Initializes an instance of the <see cref="SendMessageControl"/> class.
        /// </summary>
        public SendMessageControl()
        {
            this.InitializeComponent();
            // Resolved once at construction and used for page navigation and hint messages.
            this._uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        /// <summary>
        /// Opens the exam-records page for the current chat's Id; as an async void handler, its
        /// failures are caught and logged here because nothing awaits it.
        /// </summary>
        private async void OnClickBrowseExamRecords(object sender, RoutedEventArgs e)
        {
            try
            {
                ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    await this._uiManager.ShowPageAsync<IExamRecordsPageViewModel>(
                        new ExamRecordsPageViewModel(viewModel.Id));
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnClickBrowseExamRecords ex:{exception}");
            }
        }

        private async void OnClickSpeaker(object sender, RoutedEventArgs e)
        {
            try
            {
                ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    // Refuses to record while an audio or video live talk is visible; which hint
                    // key is shown depends on the static room's talking mode.
                    if (ChatTablePageViewModel.ChatRoomViewModel.IsVisibleTalkingTool)
                    {
                        this._uiManager.ShowHintMessage(ChatTablePageViewModel.ChatRoomViewModel.LiveTalkingMode ==
                            LiveTalkingMode.Audio ? "SpeechChatingInProgress" : "VideoChatingInProgress");
                        return;
                    }

                    // Marks the recording as in progress and shows the recording panel, then stops
                    // any queued or current audio playback before recording begins.
                    viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = true;
                    this.AutdioRecordGrid.Visibility = Visibility.Visible;
                    AutoPlayAudioQueue.Instance.Cancel();
                    CurrentAudioPlay.AudioPath = null;
                    string error = await this._audioRecorder.BeginRecordingAsync(viewModel.Id);
                    // A null or empty result resets the panel and the flag after the awaited call
                    // ends. Any other result is shown as a hint, and only
                    // "NotFoundRecordingDevice" also resets them, so after other errors the panel
                    // stays visible for send or cancel.
                    if (string.IsNullOrEmpty(error))
                    {
                        this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                        viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                    }
                    else
                    {
                        this._uiManager.ShowHintMessage(error);
                        if (error == "NotFoundRecordingDevice")
                        {
                            this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                            viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnClickSpeaker ex:{exception}");
            }
        }

        private void OnClickSendAudio(object sender, RoutedEventArgs e)
        {
            try
            {
                // The panel is hidden before EndRecording so it closes even if ending the
                // recording throws; the flag is cleared only when no exception occurs.
                this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                this._audioRecorder.EndRecording();
                ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnClickSendAudio ex:{exception}");
            }
        }

        private void OnClickCancelAudio(object sender, RoutedEventArgs e)
        {
            try
            {
                // Follows the same order as sending, but the recording is discarded through Cancel
                // instead of ended.
                this.AutdioRecordGrid.Visibility = Visibility.Collapsed;
                this._audioRecorder.Cancel();
                ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnClickCancelAudio ex:{exception}");
            }
        }

        private void OnPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered for text or a file list, the two kinds OnPastePreviewExecuted
            // handles.
            e.CanExecute = Clipboard.ContainsText() || Clipboard.ContainsFileDropList();
        }

        private void OnPreviewMessageInputBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V is routed to the paste logic with null arguments and marked handled, so the
            // text box does not also paste by itself.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.V) && Keyboard.Modifiers == ModifierKeys.Control)
            {
                this.OnPastePreviewExecuted(null, null);
                e.Handled = true;
            }

            // Ctrl+Return adds a line break at the end of the text and moves the caret there; a
            // plain Return sends the message through the view model command.
            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.Control)
            {
                ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    viewModel.EditingText += Environment.NewLine;
                }
                this.EditTextBox.SelectionStart = this.EditTextBox.Text.Length;
            }
            else if (e.Key == Key.Return)
            {
                (this.DataContext as ChatTablePageViewModel)?.SendTextMessageCommand.Execute(null);
            }
        }

        /// <summary>
        /// Clipboard text is appended to the end of EditingText whatever the caret position. For a
        /// file list, e is null when this is called from the key handler, so Handled is set only
        /// for a routed paste.
        /// </summary>
        private void OnPastePreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    viewModel.EditingText += Clipboard.GetText();
                }
            }
            else if (Clipboard.ContainsFileDropList())
            {
                StringCollection fileDropList = Clipboard.GetFileDropList();
                List<string> fileList = new List<string>();
                foreach (string file in fileDropList)
                {
                    fileList.Add(file);
                }

                if (fileList.Count > 0)
                {
                    if (e != null)
                    {
                        e.Handled = true;
                    }

                    // The whole batch is rejected if any file's extension, compared
                    // case-insensitively, is not .jpg, .jpeg or .png. For example, [a.PNG, b.gif]
                    // shows the hint and previews nothing, while [a.JPG, b.png] opens the preview
                    // with both files.
                    if (fileList.Any(x => string.Compare(".jpg", Path.GetExtension(x), StringComparison.OrdinalIgnoreCase)
                                          != 0 &&
                                          string.Compare(".jpeg", Path.GetExtension(x), StringComparison.OrdinalIgnoreCase)
                                          != 0 &&
                                          string.Compare(".png", Path.GetExtension(x), StringComparison.OrdinalIgnoreCase)
                                          != 0))
                    {
                        this._uiManager.ShowHintMessage("FileFormatNotSupport");
                        return;
                    }

                    this.ShowSendImagePreviewPage(fileList.ToArray());
                }
            }
        }

        /// <summary>
        /// Opens the image preview page for the given paths and this chat's Id; errors are logged
        /// because callers of this async void method cannot await it.
        /// </summary>
        private async void ShowSendImagePreviewPage(string[] files)
        {
            try
            {
                ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
                if (viewModel != null)
                {
                    await this._uiManager.ShowPageAsync<ISendImagePreviewPageViewModel>(
                        new SendImagePreviewPageViewModel(files, viewModel.Id));
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"ShowSendImagePreviewPage ex:{exception}");
            }
        }

        private void OnClickBrowseImage(object sender, RoutedEventArgs e)
        {
            // The filter limits the dialog to the same three extensions the paste path accepts,
            // and several files may be chosen at once.
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = $"{TranslateHelper.Translate("ImageMessage")}|*.png;*.jpg;*.jpeg",
                Multiselect = true
            };
            // ShowDialog returns a nullable bool, so only an explicit true proceeds; cancel or
            // null does not.
            if (openFileDialog.ShowDialog() == true)
            {
                string[] fileNames = openFileDialog.FileNames;
                this.ShowSendImagePreviewPage(fileNames);
            }
        }

        private void ChatTableView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChatTablePageViewModel viewModel = this.DataContext as ChatTablePageViewModel;
            if (viewModel == null)
            {
                return;
            }
            // A left click on the chat area hides the chat detail panel.
            viewModel.ChatDetailViewModel.IsVisible = false;
        }
    }
}
