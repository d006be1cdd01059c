using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The chat page's contacts and chats (ContactsView, AddFriendView, ContactView, ChatTableView), the chat pane of an
    /// account with the Community feature, on the cloud server stand-in: alice finds bob and asks to be his friend, bob
    /// accepts on his own client, bob then stands in alice's contacts, his profile offers Send, and the text alice sends
    /// from the chat it opens reaches bob and stands in her own message list.
    /// </summary>
    public class ChatContactsTests : IDisposable
    {
        /// <summary>
        /// Only alice has the Community feature, which gives her the chat pane the tests drive; bob
        /// needs no UI.
        /// </summary>
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-a", Name = "alice", Password = "a-pass", Features = { "Community" } },
            new Account { Id = "acc-b", Name = "bob", Password = "b-pass" }
        });
        private readonly CloudClientRun _alice;
        /// <summary>
        /// Bob has no harness: the test reacts to his events and calls his async methods itself.
        /// </summary>
        private readonly ClientManager _bob;

        public ChatContactsTests()
        {
            _alice = new CloudClientRun(_server, "alice", "a-pass");
            _bob = new ClientManager();
            // Every test starts with both accounts logged on; if bob's log-on fails, the
            // constructor fails.
            Assert.Equal(LoginStatus.Success, _bob.Login("bob", "b-pass", LoginSource.PersonalComputer));
        }

        public void Dispose()
        {
            // The clients are disposed before the server they are connected to.
            _bob.Dispose();
            _alice.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void AFriendFoundAndAcceptedIsAContactWhoseChatShowsTheSentText()
        {
            var requests = new BlockingCollection<ApplyBeFriendEventArgs>();
            // The handlers are attached before alice sends anything, so neither the request nor
            // the message can arrive unseen.
            _bob.Community.ApplyBeFriendReceived += (s, e) => requests.Add(e);
            var texts = new BlockingCollection<IChatMessage>();
            _bob.MessageCenter.ChatMessagesArrived += (s, e) => { foreach (var m in e) texts.Add(m); };
            ChatPageViewModel chatPage = null;
            // The chat page appears some time after log-on, so the test polls until it exists.
            Assert.True(_alice.Until(() => (chatPage = _alice.MainPage.ChatPage) != null));

            _alice.Ui(() => chatPage.ContactsTab.AddFriendCommand.Execute(null));
            var addFriend = _alice.WaitShown<IAddFriendsPageViewModel, AddFriendsPageViewModel>();
            _alice.Ui(() =>
            {
                addFriend.SearchViewModel.SearchBarText = "bob";
                addFriend.SearchViewModel.SearchCommand.Execute(null);
            });
            // Of the two accounts, only bob matches the search text, so exactly one result is
            // expected.
            Assert.True(_alice.Until(() => addFriend.SearchResult.Count == 1));
            _alice.Ui(() =>
            {
                addFriend.SelectedAddress = addFriend.SearchResult.Single();
                addFriend.AddFriendCommand.Execute(null);
            });
            // Waits up to 10 s for bob's client to receive the request; a timeout fails the test.
            Assert.True(requests.TryTake(out var request, 10000));
            // Blocks until the server confirms that bob accepted, using the request's id.
            Assert.True(_bob.Community.AcceptBeFriendAsync(request.AppllyId).Result);

            // Alice's contact list updates on its own once the acceptance reaches her, so the test
            // polls for bob's id.
            Assert.True(_alice.Until(() => chatPage.ContactsTab.Addresses.Any(a => a.Id == "acc-b")));
            _alice.Ui(() => chatPage.ContactsTab.Addresses.Single(a => a.Id == "acc-b").TouchCommand.Execute(null));
            var profile = _alice.WaitShown<IContactProfilePageViewModel, ContactProfilePageViewModel>();
            Assert.True(profile.SendMessageCommand.IsVisible);
            _alice.Ui(() => profile.SendMessageCommand.Execute(null));
            var chat = _alice.WaitShown<IChatTablePageViewModel, ChatTablePageViewModel>();
            _alice.Ui(() =>
            {
                chat.EditingText = "hello bob";
                chat.SendTextMessageCommand.Execute();
            });

            Assert.True(texts.TryTake(out var text, 10000));
            Assert.Contains("hello bob", text.Content);
            // Her own sent text shows as her message type, and it is the only message in the chat.
            Assert.True(_alice.Until(() => chat.Messages.SingleOrDefault() is MyTextMessageViewModel mine && mine.Text == "hello bob"));
        }

        [Fact]
        public void AFailedSearchLeavesTheSearchBarOpenForTheNextSearch()
        {
            var addFriend = AddFriendPageWithoutServer(out _);
            _alice.Ui(() =>
            {
                addFriend.SearchViewModel.SearchBarText = "bob";
                addFriend.SearchViewModel.SearchCommand.Execute(null);
            });
            // After the failed search, the page must stop loading and allow another search.
            Assert.True(_alice.Until(() => !addFriend.IsLoading && addFriend.SearchViewModel.IsEnabled));
        }

        [Fact]
        public void AScannedAccountCodeWhoseSearchFailsThrowsNothingOut()
        {
            var addFriend = AddFriendPageWithoutServer(out var chatPage);

            // Both the page's handler and the chat page's handler must finish without anything
            // escaping to their context.
            Assert.Null(ThrownOut(() => addFriend.OnScanAccountQrcode("acc-b", "bob")));
            Assert.Null(ThrownOut(() => chatPage.OnScanAccountQrcode("acc-b", "bob")));
        }

        /// <summary>
        /// Opens the add-friend page from alice's contacts tab, then takes the server away, so each search fails.
        /// </summary>
        private AddFriendsPageViewModel AddFriendPageWithoutServer(out ChatPageViewModel chatPage)
        {
            ChatPageViewModel page = null;
            Assert.True(_alice.Until(() => (page = _alice.MainPage.ChatPage) != null));
            _alice.Ui(() => page.ContactsTab.AddFriendCommand.Execute(null));
            var addFriend = _alice.WaitShown<IAddFriendsPageViewModel, AddFriendsPageViewModel>();
            // Only the inner server is disposed; _server itself is still disposed later in
            // Dispose, and both clients stay logged on, so their requests fail.
            _server.Server.Dispose();
            chatPage = page;
            return addFriend;
        }

        /// <summary>
        /// What the async void method started by scan throws out of itself (to its context), or null once it ends.
        /// </summary>
        private static Exception ThrownOut(Action scan)
        {
            var context = new EndingContext();
            var before = SynchronizationContext.Current;
            // The context must be current before scan starts, because an async void method picks
            // it up at its start and reports to it.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                scan();
            }
            finally
            {
                // Restored in a finally block, so the test thread's context is put back even when
                // scan throws before its first await.
                SynchronizationContext.SetSynchronizationContext(before);
            }
            // If OperationCompleted is never called within 10 s, the assertion fails instead of
            // hanging the test.
            Assert.True(context.Ended.Wait(10000));
            return context.Thrown;
        }

        private sealed class EndingContext : SynchronizationContext
        {
            public ManualResetEventSlim Ended { get; } = new ManualResetEventSlim();

            public Exception Thrown { get; private set; }

            /// <summary>
            /// The async void method builder calls this when the method ends; on failure it has
            /// already posted the exception, so Thrown is set by then.
            /// </summary>
            public override void OperationCompleted() => Ended.Set();

            /// <summary>
            /// Callbacks run inline on the posting thread instead of being queued. An exception
            /// escaping an async void method is rethrown through Post, so it ends up in Thrown
            /// rather than crashing the process.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Thrown = e;
                }
            }
        }
    }
}
