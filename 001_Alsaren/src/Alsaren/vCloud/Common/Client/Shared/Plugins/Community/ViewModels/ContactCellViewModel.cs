/*
 * One row for a device contact that matches a registered user. It shows the user's name and
 * avatar, a summary with the device contact name, and whether the user is already a friend or has
 * a pending request. Tapping Add sends a friend request through the contacts manager and updates
 * the row from the result. SetAddedText always sets the label key and the HasBeenAdded flag
 * together.
 */
using Alsaren.IUS.Common.Log;
using System;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class ContactCellViewModel : ContactBaseViewModel
    {
        private readonly ContactInfo _contactInfo;

        public ContactCellViewModel(ContactInfo contactInfo, bool hasAlreadySent) : base("Add")
        {
            _contactInfo = contactInfo;
            DisplayName = contactInfo.UserAddress.DisplayName;
            SetUserAvatar(contactInfo.UserAddress.SmallAvatar);

            // For example, "MobileContact" translated, then ":", then the name stored on the
            // device.
            Summary = $"{"MobileContact".Translate()}:{contactInfo.ContactName}";
            // Friends show "HasAdded" with the button hidden. Other users show "AlreadySent", and
            // the button is hidden only if a request was already sent.
            if (contactInfo.IsFriend)
            {
                SetAddedText(contactInfo.IsFriend, true);
            }
            else
            {
                SetAddedText(hasAlreadySent, false);
            }
        }

        protected override async void AddCommandExecute(object obj)
        {
            try
            {
                // Taps are ignored once the row counts as added, so a second request is never sent
                // from it.
                if (HasBeenAdded) return;

                var applyResult = await ContactsManager.ApplyContactAsync(_contactInfo.UserAddress.Id, "");
                switch (applyResult.Result)
                {
                    case ApplyResult.ApplyAlreadyRequestByOther:
                        // The other user has already applied, so the user is asked whether to
                        // accept. On Yes, that application is accepted by its ApplyId and the row
                        // is marked as a friend.
                        var result=await UiManager.ShowMessageBoxAsync("Prompt", "ApplyAlreadyRequestByOther", Common.Enums.MessageBoxButtonEnum.YesNo, null, "", "");
                        if (result == Common.Enums.MessageBoxResult.Yes)
                        {
                            var info = new LocalApplyFriendInfo {Id = applyResult.ApplyId};
                            await ContactsManager.AcceptBeFriendAsync(info);
                            SetAddedText(true, true);
                        }
                        break;
                    // Both a request that already existed and a newly sent one leave the row
                    // showing "AlreadySent" with the button hidden.
                    case ApplyResult.ApplyAlreadyExist:
                    case ApplyResult.Success:
                        SetAddedText(true, false);
                        break;
                    case ApplyResult.Fail:
                        UiManager.ShowHintMessage("ApplyFail");
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Add contact error:" + ex);
            }
        }

        private void SetAddedText(bool hasAdded, bool isAdded)
        {
            // isAdded picks the label key and hasAdded sets the flag. For example, (false, false)
            // sets the "AlreadySent" label but leaves the Add button visible.
            AddedText = isAdded ? "HasAdded" : "AlreadySent";
            HasBeenAdded = hasAdded;
        }
    }
}
