/*
 * Sends either a friend request or a request to join a group, carrying a short verification
 * message that starts as "Hi". The constructor picks the title from the isGroup flag. SendCommand
 * awaits the matching manager call, reports the outcome as a hint and closes the page. When the
 * result says the other side has already asked, the user is offered the chance to accept that
 * pending request instead.
 */
using System;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
	public class ApplyFriendPageViewModel : BasePageViewModel, IApplyFriendPageViewModel
	{
		private readonly IContactsManager _contactsManager;

		private readonly IGroupManager _groupManager;

		/// <summary>
		/// Fixed at construction: true routes the send through the group manager and false through
		/// the contacts manager.
		/// </summary>
		private readonly bool _isGroup;

		private readonly string _id;

		private string _sendVerifyMessage;

		/// <summary>
		/// Set only by the switch in OnSendExcute, for the Success, Fail and ApplyAlreadyExist
		/// outcomes.
		/// </summary>
		private string _applyResultTip;

		private string _titleText;

		public ICommand SendCommand { get; }

		public ICommand DeleteCommand { get; }

		public string SendVerifyMessage
		{
			get
			{
				return this._sendVerifyMessage;
			}
			set
			{
				if (this._sendVerifyMessage != value)
				{
					this._sendVerifyMessage = value;
					base.OnPropertyChanged("SendVerifyMessage");
				}
			}
		}

		public string TitleText
		{
			get
			{
				return this._titleText;
			}
			set
			{
				if (this._titleText != value)
				{
					this._titleText = value;
					base.OnPropertyChanged("TitleText");
				}
			}
		}

		public ApplyFriendPageViewModel(string id, bool isGroup = false)
		{
			this._id = id;
			this._isGroup = isGroup;
			this._sendVerifyMessage = "Hi";
			this._contactsManager = AppManager.Instance.GetManager<IContactsManager>();
			this._groupManager = AppManager.Instance.GetManager<IGroupManager>();
			this.SendCommand = new ButtonCommand(new Action<object>(this.OnSendExcute), "Send", null);
			// Clears the editable verification message; its label text is empty.
			this.DeleteCommand = new ButtonCommand(new Action<object>(this.OnDeleteExcute), "", null);
			this.TitleText = TranslateHelper.Translate(isGroup ? "ApplyGroup" : "ApplyFriend");
		}

		private async void OnSendExcute(object obj)
		{
			ApplyResultInfo result;
			bool isGroup = this._isGroup;
			if (isGroup)
			{
				result = await this._groupManager.ApplyJoinIntoGroupAsync(this._id, this._sendVerifyMessage);
			}
			else
			{
				result = await this._contactsManager.ApplyContactAsync(this._id, this._sendVerifyMessage);
			}
			ApplyResult result2 = result.Result;
			ApplyResult result3 = result2;
			// Maps three outcomes to translated hint texts; ApplyAlreadyRequestByOther is handled
			// by the prompt below instead.
			switch (result3)
			{
			case ApplyResult.Success:
				this._applyResultTip = TranslateHelper.Translate("SendSuccess");
				break;
			case ApplyResult.Fail:
				this._applyResultTip = TranslateHelper.Translate("ApplyFail");
				break;
			case ApplyResult.ApplyAlreadyExist:
				this._applyResultTip = TranslateHelper.Translate("ApplyAlreadyExist");
				break;
			}
			IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();
			ApplyResult result4 = result.Result;
			result3 = result4;
			bool isSuccess;
			if (result3 != ApplyResult.ApplyAlreadyRequestByOther)
			{
				uiManager.ShowHintMessage(this._applyResultTip);
			}
			else
			{
				// The user answers a Yes/No box; only Yes leads to accepting, and No goes straight
				// to closing the page.
				isSuccess = await uiManager.ShowMessageBoxAsync("Prompt", "ApplyAlreadyRequestByOther", Common.Enums.MessageBoxButtonEnum.YesNo, null, "", "") == Common.Enums.MessageBoxResult.Yes;
				if (isSuccess)
				{
					// Accepting needs only the ApplyId returned by the apply call.
					LocalApplyFriendInfo info = new LocalApplyFriendInfo
					{
						Id = result.ApplyId
					};
					await this._contactsManager.AcceptBeFriendAsync(info);
				}
			}
			// Reached on every outcome, so the page closes after either the hint or the prompt.
			base.OnClosedRequest();
		}

		private void OnDeleteExcute(object obj)
		{
			this.SendVerifyMessage = string.Empty;
		}
	}
}
