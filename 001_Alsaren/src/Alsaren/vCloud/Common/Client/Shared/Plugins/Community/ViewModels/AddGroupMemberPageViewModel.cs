/*
 * Lets the user pick contacts, either to create a new group chat or to add them to an existing
 * group, and passes that choice to the group manager. The parameterless constructor sets up create
 * mode and the groupId constructor sets up add mode. Each constructor builds one list of
 * UserAddressViewModel, subscribes to every item's PropertyChanged, and seeds both Contacts and
 * Addresses from that same list. Both confirm handlers read only the Checked items of ContactList,
 * so ticking rows is the only input besides the group name. A successful call closes the page
 * through OnClosedRequest, while a missing input or a failed create shows a hint and leaves the
 * page open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
	internal sealed class AddGroupMemberPageViewModel : OperationGroupMemberBaseViewModel, IAddGroupMemberPageViewModel
	{
		private readonly IUIManager _uiManager;

		/// <summary>
		/// Only the groupId constructor sets this, so it stays null in create mode, where
		/// OnAddMemberExecute is never wired.
		/// </summary>
		private readonly string _groupId;

		/// <summary>
		/// OnCompleteExecute refuses to create a group while this is null or empty.
		/// </summary>
		private string _groupName;

		/// <summary>
		/// True when the built contact list is empty, for example when every contact is already a
		/// member of the group in add mode.
		/// </summary>
		private bool _hasNoFriends;

		public string GroupName
		{
			get
			{
				return this._groupName;
			}
			set
			{
				if (this._groupName == value)
				{
					return;
				}
				this._groupName = value;
				base.OnPropertyChanged("GroupName");
			}
		}

		public bool HasNoFriends
		{
			get
			{
				return this._hasNoFriends;
			}
			set
			{
				if (this._hasNoFriends == value)
				{
					return;
				}
				this._hasNoFriends = value;
				base.OnPropertyChanged("HasNoFriends");
			}
		}

		public ICommand CompleteCommand { get; }

		/// <summary>
		/// Create mode offers every known contact address, and both CompleteCommand and the
		/// translated Send ConfirmCommand run OnCompleteExecute.
		/// </summary>
		public AddGroupMemberPageViewModel()
		{
			base.IsAddGroupMember = true;
			base.IsDeleteStatus = false;
			this._uiManager = AppManager.Instance.GetManager<IUIManager>();
			this.CompleteCommand = new RelayCommand(new Action<object>(this.OnCompleteExecute), null);
			base.ContactList = (from c in ContactsManager.ContactsAddresses
			select new UserAddressViewModel(c, null)).ToList<UserAddressViewModel>();
			foreach (UserAddressViewModel contact in base.ContactList)
			{
				contact.PropertyChanged += new PropertyChangedEventHandler(this.OnContactPropertyChanged);
			}
			base.Contacts = new ObservableCollection<UserAddressViewModel>(base.ContactList);
			base.Addresses = new ObservableCollection<IAddressViewModel>(base.ContactList);
			this.HasNoFriends = !base.ContactList.Any<UserAddressViewModel>();
			base.ConfirmCommand = new ButtonCommand(new Action<object>(this.OnCompleteExecute), TranslateHelper.Translate("Send"), null);
		}

		/// <summary>
		/// Add mode: a null groupId only requests the page close, and no list or command is built.
		/// </summary>
		public AddGroupMemberPageViewModel(string groupId)
		{
			this._uiManager = AppManager.Instance.GetManager<IUIManager>();
			base.IsDeleteStatus = false;
			if (groupId != null)
			{
				this._groupId = groupId;
				this.CompleteCommand = new RelayCommand(new Action<object>(this.OnAddMemberExecute), null);
				// This stays empty when the group has no cached member entry, so every contact is
				// then offered.
				List<string> existMemberIds = new List<string>();
				if (GroupManager.GroupMembers.ContainsKey(groupId) && GroupManager.GroupMembers[groupId] != null)
				{
					existMemberIds = (from c in GroupManager.GroupMembers[groupId]
					select c.MemberId).ToList<string>();
				}
				// Drops contacts whose Id is already a member; for example, contacts A, B and C
				// with member ids [B] leave A and C.
				base.ContactList = (from c in (from c in ContactsManager.ContactsAddresses
				where !existMemberIds.Contains(c.Id)
				select c).ToList<LocalUserAddress>()
				select new UserAddressViewModel(c, null)).ToList<UserAddressViewModel>();
				base.Addresses = new ObservableCollection<IAddressViewModel>(base.ContactList);
				foreach (UserAddressViewModel contact in base.ContactList)
				{
					contact.PropertyChanged += new PropertyChangedEventHandler(this.OnContactPropertyChanged);
				}
				base.Contacts = new ObservableCollection<UserAddressViewModel>(base.ContactList);
				this.HasNoFriends = !base.ContactList.Any<UserAddressViewModel>();
				base.ConfirmCommand = new ButtonCommand(new Action<object>(this.OnAddMemberExecute), TranslateHelper.Translate("Send"), null);
			}
			else
			{
				base.OnClosedRequest();
			}
		}

		/// <summary>
		/// After the base refresh, Addresses is cleared and refilled from Contacts in place, so
		/// bound views keep the same collection instance and show the same entries as Contacts.
		/// </summary>
		protected override void GetFilterData()
		{
			base.GetFilterData();
			base.Addresses.Clear();
			foreach (UserAddressViewModel item in base.Contacts)
			{
				base.Addresses.Add(item);
			}
		}

		private async void OnCompleteExecute(object obj)
		{
			try
			{
				// Maps the ticked rows to their addresses; with three contacts of which two are
				// checked, two addresses are sent.
				List<LocalUserAddress> list = (from c in (from c in base.ContactList
				where c.Checked
				select c).ToList<UserAddressViewModel>()
				select c.Address).ToList<LocalUserAddress>();
				if (list.Any<LocalUserAddress>())
				{
					if (string.IsNullOrEmpty(this._groupName))
					{
						this._uiManager.ShowHintMessage("EnterChatGroupName");
					}
					else
					{
						// IsBusy covers only the awaited create call, and the catch clears it too,
						// because an exception from CreateGroupAsync skips the reset below.
						base.IsBusy = true;
						CreateGroupOutcome outcome = await base.GroupManager.CreateGroupAsync(this._groupName, list);
						base.IsBusy = false;
						if (outcome.CreateGroupStatus == CreateGroupStatus.Success)
						{
							base.OnClosedRequest();
						}
						else
						{
							// The name of the failing status is itself used as the hint key.
							this._uiManager.ShowHintMessage(outcome.CreateGroupStatus.ToString());
						}
					}
				}
				else
				{
					this._uiManager.ShowHintMessage("GroupMemberIsRequired");
				}
			}
			catch (Exception e)
			{
				base.IsBusy = false;
				this._uiManager.ShowHintMessage("Error");
				Logger.WriteLineError(string.Format("Create group failed: {0}", e));
			}
		}

		private async void OnAddMemberExecute(object o)
		{
			try
			{
				List<LocalUserAddress> list = (from c in (from c in base.ContactList
				where c.Checked
				select c).ToList<UserAddressViewModel>()
				select c.Address).ToList<LocalUserAddress>();
				if (list.Any<LocalUserAddress>())
				{
					// Sends the checked addresses plus an empty list as the third argument; on any
					// status other than Success nothing is shown and the page stays open.
					ChangeMemberStatus changeMemberStatus = await base.GroupManager.ChangeGroupMembersAsync(this._groupId, list, new List<LocalUserAddress>());
					if (changeMemberStatus == ChangeMemberStatus.Success)
					{
						base.OnClosedRequest();
					}
				}
				else
				{
					this._uiManager.ShowHintMessage("GroupMemberIsRequired");
				}
			}
			catch (Exception e)
			{
				this._uiManager.ShowHintMessage("ERROR");
				Logger.WriteLineError(string.Format("Add group member failed: {0}", e));
			}
		}
	}
}
