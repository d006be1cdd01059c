using System;
using System.Collections.Concurrent;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// A group's members changed from its group info (GroupInfoView's AddMember and DeleteMember, ShareWindow over
    /// AddGroupMemberPageViewModel and DeleteGroupMemberPageViewModel), the group left and dismissed (its DeleteAndExit), on
    /// the cloud server stand-in: alice adds dave to her group and removes carol; dave, logging on afterwards, finds
    /// alice, bob and himself in its info and leaves it; alice dismisses it, and it is gone from her contacts and bob's.
    /// </summary>
    public class GroupMembersTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-a", Name = "alice", Password = "a-pass", Features = { "Community" }, Friends = { "acc-b", "acc-c", "acc-d" } },
            new Account { Id = "acc-b", Name = "bob", Password = "b-pass", Friends = { "acc-a" } },
            new Account { Id = "acc-c", Name = "carol", Password = "c-pass", Friends = { "acc-a" } },
            new Account { Id = "acc-d", Name = "dave", Password = "d-pass", Features = { "Community" }, Friends = { "acc-a" } }
        });
        private readonly ChatTable _team = new ChatTable { Id = "g-1", Name = "team", MasterId = "acc-a", IsGroup = true, Members = { "acc-a", "acc-b", "acc-c" } };

        public GroupMembersTests()
        {
            _server.Server.Data.ChatTables.Add(_team);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void MembersAddedAndRemovedStandForAMemberLoggingOnWhoLeavesAndTheDismissedGroupIsGone()
        {
            using (var alice = new CloudClientRun(_server, "alice", "a-pass"))
            {
                var info = GroupInfo(alice, "acc-a", "acc-b", "acc-c");
                alice.Ui(() => info.AddMemberCommand.Execute(null));
                var add = alice.WaitShown<IAddGroupMemberPageViewModel, AddGroupMemberPageViewModel>();
                alice.Ui(() =>
                {
                    add.Contacts.Single(c => c.Id == "acc-d").Checked = true;
                    add.ConfirmCommand.Execute(null);
                });
                Assert.True(alice.Until(() => Members(info).SequenceEqual(new[] { "acc-a", "acc-b", "acc-c", "acc-d" })));
                alice.Ui(() => info.DeleteMemberCommand.Execute(null));
                var delete = alice.WaitShown<IDeleteGroupMemberPageViewModel, DeleteGroupMemberPageViewModel>();
                alice.Ui(() =>
                {
                    delete.Contacts.Single(c => c.Id == "acc-c").Checked = true;
                    delete.ConfirmCommand.Execute(null);
                });
                Assert.True(alice.Until(() => Members(info).SequenceEqual(new[] { "acc-a", "acc-b", "acc-d" })));
            }
            Assert.Equal(new[] { "acc-a", "acc-b", "acc-d" }, _team.Members);

            using (var dave = new CloudClientRun(_server, "dave", "d-pass"))
            {
                var info = GroupInfo(dave, "acc-a", "acc-b", "acc-d");
                // A member's info hides the creator's commands once it has the group's detail, which its DeleteAndExit needs.
                Assert.True(dave.Until(() => !info.AddMemberCommand.IsVisible));
                dave.Ui(() => info.DeleteCommand.Execute(null));
                Assert.True(dave.Until(() => !dave.MainPage.ChatPage.ContactsTab.ChatGroups.Any()));
            }
            Assert.Equal(new[] { "acc-a", "acc-b" }, _team.Members);

            var dismissed = new BlockingCollection<string>();
            using (var alice = new CloudClientRun(_server, "alice", "a-pass"))
            using (var bob = new ClientManager())
            {
                Assert.Equal(LoginStatus.Success, bob.Login("bob", "b-pass", LoginSource.PersonalComputer));
                bob.Community.GroupDismissed += (s, id) => dismissed.Add(id);
                var info = GroupInfo(alice, "acc-a", "acc-b");
                // The creator's info has the group's detail, which its DeleteAndExit needs, as its Send opens the chat.
                Assert.True(alice.Until(() =>
                {
                    info.SendMessageCommand.Execute(null);
                    return alice.Shown.ContainsKey(typeof(IChatTablePageViewModel));
                }));
                alice.Ui(() => info.DeleteCommand.Execute(null));
                Assert.True(alice.Until(() => !alice.MainPage.ChatPage.ContactsTab.ChatGroups.Any()));
                Assert.True(dismissed.TryTake(out var group, 10000));
                Assert.Equal("g-1", group);
            }
            Assert.Empty(_server.Server.Data.ChatTables);
        }

        /// <summary>
        /// The group's info, opened from the contacts' group row, once it lists the members given.
        /// </summary>
        private static GroupInfoPageViewModel GroupInfo(CloudClientRun run, params string[] memberIds)
        {
            GroupAddressViewModel team = null;
            Assert.True(run.Until(() => (team = run.MainPage.ChatPage?.ContactsTab.ChatGroups.SingleOrDefault(g => g.DisplayName == "team")) != null));
            run.Ui(() => team.TouchCommand.Execute(null));
            var info = run.WaitShown<IGroupInfoPageViewModel, GroupInfoPageViewModel>();
            Assert.True(run.Until(() => Members(info).SequenceEqual(memberIds)));
            return info;
        }

        private static string[] Members(GroupInfoPageViewModel info)
        {
            return info.GroupMemberListViewModel.GroupMembers.Select(m => m.MemberId).OrderBy(id => id).ToArray();
        }
    }
}
