using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// A text sent to a friend who is offline, on the cloud server stand-in: the doctor writes to the nurse from her
    /// profile's chat (ChatTableView) while she is not logged on; at her log-on the chat stands in her chats and shows
    /// the text (its MessageList), and the server holds it no more.
    /// </summary>
    public class OfflineMessageTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-1", Name = "doctor", Password = "secret", Friends = { "acc-2" }, Features = { "Community" } },
            new Account { Id = "acc-2", Name = "nurse", Password = "pass", Friends = { "acc-1" }, Features = { "Community" } }
        });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ATextSentWhileTheFriendIsOfflineShowsInHerChatAtHerLogOnOnce()
        {
            var kept = _server.Server.Data.Accounts.Single(a => a.Id == "acc-2").FailedMessages;
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                Assert.True(doctor.Until(() => doctor.MainPage.ChatPage?.ContactsTab.Addresses.Any(a => a.Id == "acc-2") == true));
                doctor.Ui(() => doctor.MainPage.ChatPage.ContactsTab.Addresses.Single(a => a.Id == "acc-2").TouchCommand.Execute(null));
                var profile = doctor.WaitShown<IContactProfilePageViewModel, ContactProfilePageViewModel>();
                doctor.Ui(() => profile.SendMessageCommand.Execute(null));
                var chat = doctor.WaitShown<IChatTablePageViewModel, ChatTablePageViewModel>();
                doctor.Ui(() =>
                {
                    chat.EditingText = "hello nurse";
                    chat.SendTextMessageCommand.Execute();
                });
                Assert.True(doctor.Until(() => kept.Count == 1));
            }
            using (var nurse = new CloudClientRun(_server, "nurse", "pass"))
            {
                ChatPageViewModel chatPage = null;
                Assert.True(nurse.Until(() => (chatPage = nurse.MainPage.ChatPage)?.ChatTab.Tables.Count == 1));
                nurse.Ui(() => chatPage.ChatTab.SelectedTable = chatPage.ChatTab.Tables.Single());
                var chat = nurse.WaitShown<IChatTablePageViewModel, ChatTablePageViewModel>();
                Assert.True(nurse.Until(() => chat.Messages?.SingleOrDefault() is OtherTextMessageViewModel text && text.Text == "hello nurse"));
                Assert.True(nurse.Until(() => kept.Count == 0));
            }
        }
    }
}
