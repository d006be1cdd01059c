/*
 * Opens the page for a chat table, then records that table as the message manager's current and
 * watched table.
 */
using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities
{
    internal class ChatTablePageCreator
    {
        public static async Task ShowChatTablePage(LocalChatTable chatTable)
        {
            var messageManager = AppManager.Instance.GetManager<IMessageManager>();

            await
                AppManager.Instance.GetManager<IUIManager>()
                    .ShowPageAsync<IChatTablePageViewModel>(new ChatTablePageViewModel(chatTable), true);

            // These are set only after ShowPageAsync completes. While the page is being shown,
            // CurrentTableId still holds the previous value, and AudioPathHelper reads that value.
            messageManager.CurrentTableId = chatTable.Id;
            messageManager.WatchingChatTable = chatTable;
        }


    }
}
