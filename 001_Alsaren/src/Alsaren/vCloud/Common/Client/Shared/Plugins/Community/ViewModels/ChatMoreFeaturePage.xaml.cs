/*
 * Backs the extra-actions panel of one chat, offering three ways to send something other than text
 * into the chat identified by chatTableId. Each command hides the panel, opens another page
 * through the UI manager and listens to that page's view model. When the page reports a choice,
 * the matching message goes to the message manager with a freshly generated id. Images arrive
 * through the gallery's ImagesPicked event, a live terminal through TerminalSelected, and an exam
 * record through PropertyChanged on the Lorvizo view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
		internal class ChatMoreFeatureViewModel : ViewModel
		{
			/// <summary>
			/// Every message sent from this class is addressed to this chat.
			/// </summary>
			private readonly string _chatTableId;

			private readonly IUIManager _uiManager;

			private readonly IMessageManager _messageManager;

			/// <summary>
			/// Kept so its PropertyChanged handler can be detached when the share page is opened
			/// again.
			/// </summary>
			private LorvizoTabViewModel _lorvizoPageViewModel;

			public ButtonCommand ChooseImagesCommand { get; }

			public ButtonCommand LiveCommand { get; }

			public ButtonCommand ExamRecordCommand { get; }

			private bool _isAudioMessageInProgress;

			/// <summary>
			/// True while a voice message is being recorded in this chat; the chat page sets it.
			/// </summary>
			public bool IsAudioMessageInProgress
			{
				get { return this._isAudioMessageInProgress; }
				set
				{
					if (this._isAudioMessageInProgress != value)
					{
						this._isAudioMessageInProgress = value;
						this.OnPropertyChanged(nameof(IsAudioMessageInProgress));
					}
				}
			}

			/// <summary>
			/// Builds the three commands; no page opens until one of them runs.
			/// </summary>
			public ChatMoreFeatureViewModel(string chatTableId)
			{
				this._chatTableId = chatTableId;
				this._messageManager = AppManager.Instance.GetManager<IMessageManager>();
				this._uiManager = AppManager.Instance.GetManager<IUIManager>();
				this.ChooseImagesCommand = new ButtonCommand(new Action<object>(this.OnChooseImagesCommandExecute), "Images", null);
				this.LiveCommand = new ButtonCommand(new Action<object>(this.OnLiveCommandExecute), "Live", null);
				this.ExamRecordCommand = new ButtonCommand(new Action<object>(this.OnExamRecordExecute), "Lorvizo", null);
			}

			private async void OnExamRecordExecute(object obj)
			{
				this.IsVisible = false;
				// Detaches the previous share view model first, so a later selection change on it
				// no longer sends a message into this chat.
				if (this._lorvizoPageViewModel != null)
				{
					this._lorvizoPageViewModel.PropertyChanged -= this.OnLorvizoPagePropertyChanged;
				}
				this._lorvizoPageViewModel = new LorvizoTabViewModel
				{
					IsInShareMode = true,
				};
				this._lorvizoPageViewModel.PropertyChanged += this.OnLorvizoPagePropertyChanged;
				await this._uiManager.ShowPageAsync<ILorvizoPageViewModel>(this._lorvizoPageViewModel, false, true);
			}

			private void OnLorvizoPagePropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				// Every change of SelectedExamRecord to a record sends one message, so picking two
				// records in turn sends two; a cleared selection or a row without an ExamRecord
				// sends nothing.
				if (e.PropertyName == "SelectedExamRecord")
				{
					LorvizoTabViewModel viewModel = sender as LorvizoTabViewModel;
					if (viewModel != null)
					{
						if (viewModel.SelectedExamRecord != null)
						{
							ExamRecord examRecord = viewModel.SelectedExamRecord.ExamRecord;
							if (examRecord != null)
							{
								this._messageManager.SendMessage(new ExamRecordMessageParameter(IdHelper.Generate<string>(), this._chatTableId, examRecord.Id, examRecord.PatientName, examRecord.OrgnizationDescription, examRecord.TerminalDescription));
							}
						}
					}
				}
			}

			private async void OnLiveCommandExecute(object obj)
			{
				this.IsVisible = false;
				ChooseTerminalPageViewModel viewModel = new ChooseTerminalPageViewModel();
				viewModel.TerminalSelected += this.OnLive;
				await this._uiManager.ShowPageAsync<IChooseTerminalPageViewModel>(viewModel, false, false);
			}

			private void OnLive(object sender, TerminalItemViewModel terminal)
			{
				// The message body joins the id and the display name with a colon; for example, id
				// T1 and name Ward 3 give "T1:Ward 3".
				this._messageManager.SendMessage(new LiveMessageParameter(IdHelper.Generate<string>(), this._chatTableId, string.Format("{0}:{1}", terminal.Id, terminal.TerminalDisplayName)));
			}

			private async void OnChooseImagesCommandExecute(object obj)
			{
				this.IsVisible = false;
				Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume.GalleryPageViewModel viewModel = new Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume.GalleryPageViewModel(true);
				viewModel.ImagesPicked += this.OnImagePicked;
				await this._uiManager.ShowPageAsync<IGalleryPageViewModel>(viewModel, false, true);
			}

			private void OnImagePicked(object sender, IEnumerable<string> imagePaths)
			{
				// Sends one image message per path, in the order given; an empty sequence sends
				// nothing.
				foreach (string filePath in imagePaths)
				{
					SendMessageHelper.SendImageMessage(this._chatTableId, filePath);
				}
			}
		}
}
