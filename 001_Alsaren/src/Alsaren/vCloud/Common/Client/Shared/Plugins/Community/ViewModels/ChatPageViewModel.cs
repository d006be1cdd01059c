/*
 * Page view model that owns a contacts tab and a chat tab: it creates both on construction and
 * disposes both in Dispose. It also handles a scanned account QR code by looking up the account
 * and then either opening its profile page or showing a hint that the account does not exist.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class ChatPageViewModel : ViewModel
    {
        private readonly IContactsManager _contactsManager;

        public ContactsTabViewModel ContactsTab { get; }
        public ChatTabViewModel ChatTab { get; }

        public ChatPageViewModel()
        {
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            ContactsTab = new ContactsTabViewModel();
            ChatTab = new ChatTabViewModel();
        }

        public override void Dispose()
        {
            ContactsTab.Dispose();
            ChatTab.Dispose();
        }

        public async void OnScanAccountQrcode(string accountId, string accountName)
        {
            try
            {
                // The search is by name, and the result is kept only if its Id equals the scanned
                // accountId, so a name match alone is not enough; if nothing matches,
                // FirstOrDefault gives null, which leads to the hint.
                var userAddress = (await _contactsManager.SearchUserAddress(accountName)).FirstOrDefault(x => x.Id == accountId);
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                if (userAddress != null)
                {
                    // Uses the default avatar when the found avatar is null or empty.
                    var smallAvatar = userAddress.SmallAvatar != null && userAddress.SmallAvatar.Any() ? userAddress.SmallAvatar : LoadImageHelper.LoadDefaultUserAvatar();
                    await uiManager.ShowPageAsync<IContactProfilePageViewModel>(new ContactProfilePageViewModel(accountId, accountName, smallAvatar as byte[],false), false);
                }
                else
                {
                    uiManager.ShowHintMessage("AccountNotExist");
                }
            }
            catch (Exception e)
            {
                // Because the method is async void, this catch is where failures from the search
                // or the navigation end up; they are logged and not rethrown.
                Logger.WriteLineError($"Scan account qrcode error : {e}");
            }
        }
    }
}
