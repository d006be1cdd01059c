/*
 * Puts a doctor and a nurse, friends of each other, on a CloudServerRun. The nurse runs as a full
 * UI client and the doctor as a bare client manager. The nurse opens a chat with the doctor
 * through his contact profile, and the doctor sends an image message into that chat through his
 * MessageCenter. The test then checks that the nurse's open chat lists it as one image message
 * carrying the preview bytes, and that it does so again after she reselects the chat from her chat
 * tab.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.IUS.Common.Network.Tcp;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using Account = vCloud.Server.Account;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The chat page (ChatTableView's MessageList) of a received image, on the cloud server stand-in: the nurse opens
    /// her chat with the doctor, the doctor sends an image into it, and her list shows it as an image message with its
    /// preview, again when she opens the chat anew from her chats.
    /// </summary>
    public class ChatImageMessageTests : IDisposable
    {
        /// <summary>
        /// Only the nurse has the Community feature, the one whose chat page the test drives.
        /// </summary>
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-1", Name = "doctor", Password = "secret", Friends = { "acc-2" } },
            new Account { Id = "acc-2", Name = "nurse", Password = "pass", Friends = { "acc-1" }, Features = { "Community" } }
        });
        private readonly CloudClientRun _nurse;
        /// <summary>
        /// The doctor has no UI; he only logs on and sends.
        /// </summary>
        private readonly ClientManager _doctor;

        public ChatImageMessageTests()
        {
            _nurse = new CloudClientRun(_server, "nurse", "pass");
            _doctor = new ClientManager();
            // A failed log-on here fails the test before it starts.
            Assert.Equal(LoginStatus.Success, _doctor.Login("doctor", "secret", LoginSource.PersonalComputer));
        }

        public void Dispose()
        {
            // Clients go before the server they are connected to.
            _doctor.Dispose();
            _nurse.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void AReceivedImageIsListedAsAnImageMessageWithItsPreviewAlsoWhenTheChatOpensAgain()
        {
            ChatPageViewModel chatPage = null;
            // chatPage is captured inside the poll, so later steps use the page that listed the
            // doctor; "== true" turns a missing page (null) into false.
            Assert.True(_nurse.Until(() => (chatPage = _nurse.MainPage.ChatPage)?.ContactsTab.Addresses.Any(a => a.Id == "acc-1") == true));
            _nurse.Ui(() => chatPage.ContactsTab.Addresses.Single(a => a.Id == "acc-1").TouchCommand.Execute(null));
            var profile = _nurse.WaitShown<IContactProfilePageViewModel, ContactProfilePageViewModel>();
            _nurse.Ui(() => profile.SendMessageCommand.Execute(null));
            var chat = _nurse.WaitShown<IChatTablePageViewModel, ChatTablePageViewModel>();

            var preview = new byte[] { 1, 2, 3 };
            // Both uploads go to the storage address the doctor's message center reports.
            var storage = new TcpCreator(_doctor.MessageCenter.GetStorageUrl());
            // chat.Id targets the very chat the nurse has open.
            var image = new ImageMessageParameter("m-1", chat.Id, "", "", "", "");
            // Preview and full image are uploaded separately and both tokens set; only the preview
            // bytes {1, 2, 3} are checked later.
            image.SetImageToken(StorageFileHelper.Upload(preview, storage), StorageFileHelper.Upload(new byte[] { 4, 5 }, storage));
            _doctor.MessageCenter.SendMessage(image);

            // The list must hold this one message only, as an OtherImageMessageViewModel whose
            // PreviewImage equals the uploaded bytes.
            Assert.True(_nurse.Until(() => chat.Messages.SingleOrDefault() is OtherImageMessageViewModel shown && preview.SequenceEqual(shown.PreviewImage)));
            _nurse.Ui(() => chatPage.ChatTab.SelectedTable = chatPage.ChatTab.Tables.Single(t => t.ChatTable.Id == chat.Id));
            ChatTablePageViewModel reopened = null;
            // The shown page must be a different instance from chat, so the message comes from
            // reopening and not the old list; "Messages?." lets the poll retry while the new page
            // has no list yet.
            Assert.True(_nurse.Until(() => (reopened = _nurse.Shown[typeof(IChatTablePageViewModel)] as ChatTablePageViewModel) != chat
                && reopened.Messages?.SingleOrDefault() is OtherImageMessageViewModel shown && preview.SequenceEqual(shown.PreviewImage)));
        }
    }
}
