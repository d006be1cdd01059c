/*
 * Code-behind for a chat table view that lets the user send images, type or paste text, record
 * voice messages and page back through older messages. Most handlers read DataContext as
 * ChatTablePageViewModel and do nothing when it is not one, and async handlers catch and log their
 * exceptions. Images picked in the file dialog or pasted as files go through
 * ShowSendImagePreviewPage, while a single dropped image is sent at once. One AudioRecorder is
 * started by OnClickSpeaker and ended by the send or cancel handlers. The scroll handler and the
 * _offset field together keep the list in place while older messages load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Messages.Client.LiveTalking;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.Community
{
	/// <summary>
	/// ChatTableAppointmentView.xaml 的交互逻辑
	/// </summary>
	public partial class ChatTableAppointmentView
	{
		/// <summary>
		/// Nonzero only between a refresh at the top of the list and the next scroll change, which
		/// uses it to restore the position.
		/// </summary>
		private double _offset;
		private readonly Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.IUIManager _uiManager;
		/// <summary>
		/// Shared by the speaker, send and cancel handlers, so only one recording is tracked per
		/// view.
		/// </summary>
		private readonly AudioRecorder _audioRecorder = new AudioRecorder();
		public ChatTableAppointmentView()
		{
			InitializeComponent();
			_uiManager = AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.IUIManager>();
			// The handler is subscribed only when the static room's terminal view model is a
			// MeetingTerminalViewModel.
			if (ChatTablePageViewModel.ChatRoomViewModel.ChatTeminalLiveViewModel is MeetingTerminalViewModel
				terminalViewModel)
			{
				terminalViewModel.SmallPlayerPositionChanged += OnSmallPalyerPositionChanged;
			}
		}

		private void OnSmallPalyerPositionChanged(object sender, bool e)
		{
			// True moves the big-player switch to the right, and false moves it to the left.
			if (e)
			{
				BigPlayerSwitch.HorizontalAlignment = HorizontalAlignment.Right;
			}
			else
			{
				BigPlayerSwitch.HorizontalAlignment = HorizontalAlignment.Left;
			}
		}

		private void OnClickBrowseImage(object sender, RoutedEventArgs e)
		{
			// The filter string is "label|patterns", and it offers png, jpg and jpeg files with
			// multiple selection.
			var dlg = new OpenFileDialog
			{
				Filter = TranslateHelper.Translate("ImageMessage") + "|*.png;*.jpg;*.jpeg",
				Multiselect = true
			};
			// ShowDialog returns bool?, so a cancelled or closed dialog (false or null) sends
			// nothing.
			if (dlg.ShowDialog() == true)
			{
				var files = dlg.FileNames;
				ShowSendImagePreviewPage(files);
			}
		}

		private void ChatTableView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var viewModel = DataContext as ChatTablePageViewModel;
			if (viewModel == null)
				return;
			viewModel.ChatDetailViewModel.IsVisible = false;
		}

		private async void OnClickBrowseExamRecords(object sender, RoutedEventArgs e)
		{
			try
			{
				var viewModel = DataContext as ChatTablePageViewModel;
				if (viewModel != null)
					await
						_uiManager.ShowPageAsync<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page.IExamRecordsPageViewModel>(
							new ExamRecordsPageViewModel(viewModel.Id));
			}
			catch (Exception exception)
			{
				Logger.WriteLineError(string.Format("OnClickBrowseExamRecords ex:{0}", exception));
			}
		}

		private void OnPreviewMessageInputBoxKeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+V runs the shared paste logic with null arguments, and marking the key handled
			// stops the text box from also pasting.
			if (e.KeyStates == Keyboard.GetKeyStates(Key.V) && Keyboard.Modifiers == ModifierKeys.Control)
			{
				OnPastePreviewExecuted(null, null);
				e.Handled = true;
			}
			// Ctrl+Enter adds a newline and moves the caret to the end, then returns so the plain
			// Enter branch below does not send.
			if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.Control)
			{
				var viewModel = DataContext as ChatTablePageViewModel;
				if (viewModel != null) viewModel.EditingText += Environment.NewLine;
				EditTextBox.SelectionStart = EditTextBox.Text.Length;
				return;
			}
			// Only Control is excluded, so Enter with another modifier such as Shift also sends.
			if (e.Key == Key.Return)
			{
				(DataContext as ChatTablePageViewModel)?.SendTextMessageCommand.Execute(null);
			}
		}

		private void OnPastePreviewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Text takes priority, so clipboard content that has both text and a file list is
			// pasted as text.
			if (Clipboard.ContainsText())
			{
				// e is null when the key handler calls this method, so only a real command event
				// is marked handled.
				if (e != null) e.Handled = true;
				var viewModel = DataContext as ChatTablePageViewModel;
				if (viewModel != null)
					viewModel.EditingText += Clipboard.GetText();
			}
			else if (Clipboard.ContainsFileDropList())
			{
				var drops = Clipboard.GetFileDropList();
				var files = new List<string>();
				foreach (string fileName in drops) files.Add(fileName);
				if (files.Count > 0)
				{
					if (e != null) e.Handled = true;
					// The whole batch is rejected if any extension is not .jpg, .jpeg or .png
					// (case-insensitive), so pasting a.PNG and b.gif shows the hint and sends
					// nothing.
					if (files.Any(x => string.Compare(".jpg", System.IO.Path.GetExtension(x), StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(".jpeg", System.IO.Path.GetExtension(x), StringComparison.OrdinalIgnoreCase) != 0 && string.Compare(".png", System.IO.Path.GetExtension(x), StringComparison.OrdinalIgnoreCase) != 0))
					{
						_uiManager.ShowHintMessage("FileFormatNotSupport");
						return;
					}
					ShowSendImagePreviewPage(files.ToArray());
				}
			}
		}

		private async void ShowSendImagePreviewPage(string[] files)
		{
			// This is async void, so no caller can observe failures, and exceptions are logged
			// here instead.
			try
			{
				var viewModel = DataContext as ChatTablePageViewModel;
				if (viewModel != null)
					await
						_uiManager.ShowPageAsync<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page.ISendImagePreviewPageViewModel>(
							new SendImagePreviewPageViewModel(files, viewModel.Id));
			}
			catch (Exception exception)
			{
				Logger.WriteLineError(string.Format("ShowSendImagePreviewPage ex:{0}", exception));
			}
		}

		private void OnPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Paste is enabled for exactly the two clipboard formats that OnPastePreviewExecuted
			// handles.
			e.CanExecute = Clipboard.ContainsText() || Clipboard.ContainsFileDropList();
		}

		private async void OnClickSpeaker(object sender, RoutedEventArgs e)
		{
			try
			{
				var viewModel = DataContext as ChatTablePageViewModel;
				if (viewModel == null) return;
				// Recording is refused while a live talk is active, and the hint depends on
				// whether the mode is audio or video.
				if (ChatTablePageViewModel.ChatRoomViewModel.IsVisibleTalkingTool)
				{
					_uiManager.ShowHintMessage(
						ChatTablePageViewModel.ChatRoomViewModel.LiveTalkingMode == LiveTalkingMode.Audio
							? "SpeechChatingInProgress"
							: "VideoChatingInProgress");
					return;
				}
				viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = true;
				AutdioRecordGrid.Visibility = Visibility.Visible;
				// Queued auto-play is stopped and the current audio path is cleared before
				// recording begins.
				AutoPlayAudioQueue.Instance.Cancel();
				Utilities.CurrentAudioPlay.AudioPath = null;
				// A non-empty result is a hint key that is shown to the user, but only
				// NotFoundRecordingDevice resets the UI, so any other key leaves the record grid
				// open. An empty result collapses the grid and clears the flag.
				var ret = await _audioRecorder.BeginRecordingAsync(viewModel.Id);
				if (!string.IsNullOrEmpty(ret))
				{
					_uiManager.ShowHintMessage(ret);
					if (ret == "NotFoundRecordingDevice")
					{
						AutdioRecordGrid.Visibility = Visibility.Collapsed;
						viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
					}
				}
				else
				{
					AutdioRecordGrid.Visibility = Visibility.Collapsed;
					viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
				}
			}
			catch (Exception exception)
			{
				Logger.WriteLineError(string.Format("OnClickSpeaker ex:{0}", exception));
			}
		}

		private void OnClickSendAudio(object sender, RoutedEventArgs e)
		{
			try
			{
				// The grid is collapsed before EndRecording, so it is hidden even if that call
				// throws and the exception is only logged.
				AutdioRecordGrid.Visibility = Visibility.Collapsed;
				_audioRecorder.EndRecording();
				var viewModel = DataContext as ChatTablePageViewModel;
				if (viewModel != null) viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
			}
			catch (Exception exception)
			{
				Logger.WriteLineError(string.Format("OnClickSendAudio ex:{0}", exception));
			}
		}

		private void OnClickCancelAudio(object sender, RoutedEventArgs e)
		{
			try
			{
				AutdioRecordGrid.Visibility = Visibility.Collapsed;
				_audioRecorder.Cancel();
				var viewModel = DataContext as ChatTablePageViewModel;
				if (viewModel != null) viewModel.ChatMoreFeatureViewModel.IsAudioMessageInProgress = false;
			}
			catch (Exception exception)
			{
				Logger.WriteLineError(string.Format("OnClickCancelAudio ex:{0}", exception));
			}
		}

		private void MessageList_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (e.OriginalSource is ScrollViewer scrollViewer)
			{
				// On the change that follows the load of older messages, the view scrolls by the
				// added height. For example, with _offset 1 and ExtentHeightChange 800, it scrolls
				// to 801, so the message that was at the top stays in view.
				if (_offset > 0)
				{
					scrollViewer.ScrollToVerticalOffset(_offset + e.ExtentHeightChange);
					_offset = 0;
					e.Handled = true;
					return;
				}
				// Reaching the very top triggers loading of older messages.
				if (scrollViewer.VerticalOffset.Equals(0d))
				{
					var viewModel = this.DataContext as ChatTablePageViewModel;
					if (viewModel != null)
					{	
						// VerticalOffset is 0 here, so _offset always ends up as 1, which is
						// enough to pass the > 0 check on the next change.
						_offset = scrollViewer.VerticalOffset;
						if (_offset < 1d)
						{
							_offset = 1d;
						}
						viewModel.RefreshMessagesCommand.Execute(null);
					}
				}
			}
		}

		private void RTCBigScreen_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (RTCBigScreen.Visibility != Visibility.Collapsed)
			{
				// The row span is set to 2 whenever the screen is not collapsed and is never set
				// back.
				Grid.SetRowSpan(RTCBigScreen, 2);
			}
		}
		private void ChatTableView_OnPreviewDrop(object sender, DragEventArgs e)
		{
			var files = e.Data.GetData(DataFormats.FileDrop, false) as string[];
			// Only a drop of exactly one file is handled, and anything else passes through
			// unhandled.
			if (files != null && files.Length == 1)
			{
				e.Handled = true;
				var file = files[0];
				var ext = System.IO.Path.GetExtension(file);
				if (string.Compare(".jpg", ext, StringComparison.OrdinalIgnoreCase) == 0
					|| string.Compare(".jpeg", ext, StringComparison.OrdinalIgnoreCase) == 0
					|| string.Compare(".png", ext, StringComparison.OrdinalIgnoreCase) == 0)
				{
					var viewModel = DataContext as ChatTablePageViewModel;
					if (viewModel != null)
					{
						// A dropped image is sent directly without the preview page.
						SendMessageHelper.SendImageMessage(viewModel.Id, file);
					}
				}
				else
				{
					_uiManager.ShowHintMessage("FileFormatNotSupport");
				}
			}
		}
	}
}
