/*
 * Drives one client run through group creation, then checks the result from a second run on the
 * same server. Alice's run waits for her two friends, ticks both and confirms once without a name
 * to get the naming hint. It then names the group and confirms again on the same page. Bob's later
 * run must list the group. While bob's run is open, a plain client manager logged on as alice
 * creates a second group through the community API, and bob's contacts must show it without a new
 * log-on.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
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
    /// Creating a group (the chat list's CreateGroupChat, ShareWindow over AddGroupMemberPageViewModel) on the cloud
    /// server stand-in: alice picks her two friends and names the group; the group then stands in the contacts of a
    /// member logging on afresh, and its group info (GroupInfoView) lists its members. A group alice makes while he is
    /// online comes to his contacts at once.
    /// </summary>
    public class GroupCreateTests : IDisposable
    {
        /// <summary>
        /// Alice lists bob and carol as friends, so her add-member page offers exactly those two;
        /// carol has no feature entries, yet she is still expected among the group's members.
        /// </summary>
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-a", Name = "alice", Password = "a-pass", Features = { "Community" }, Friends = { "acc-b", "acc-c" } },
            new Account { Id = "acc-b", Name = "bob", Password = "b-pass", Features = { "Community" }, Friends = { "acc-a" } },
            new Account { Id = "acc-c", Name = "carol", Password = "c-pass", Friends = { "acc-a" } }
        });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void AGroupNamedWithTwoFriendsStandsInAMembersContactsWithItsMembersAndReachesAnOnlineMemberAtOnce()
        {
            using (var alice = new CloudClientRun(_server, "alice", "a-pass"))
            {
                // The null-conditional makes the check false, not an exception, while the chat
                // page is still being built; the count of 2 is bob plus carol.
                Assert.True(alice.Until(() => alice.MainPage.ChatPage?.ContactsTab.Addresses.Count == 2));
                alice.Ui(() => alice.MainPage.ChatPage.ChatTab.CreateGroupChatCommand.Execute(null));
                var create = alice.WaitShown<IAddGroupMemberPageViewModel, AddGroupMemberPageViewModel>();
                alice.Ui(() =>
                {
                    foreach (UserAddressViewModel friend in create.Addresses) friend.Checked = true;
                    create.ConfirmCommand.Execute(null);
                });
                // The first confirm has no group name, so the only effect checked is this one
                // hint; the page stays open for the second confirm.
                Assert.Equal(new[] { "EnterChatGroupName" }, alice.Hints);
                alice.Ui(() =>
                {
                    create.GroupName = "team";
                    create.ConfirmCommand.Execute(null);
                });
                Assert.True(alice.Until(() => alice.MainPage.ChatPage.ContactsTab.ChatGroups.Any(g => g.DisplayName == "team")));
            }
            using (var bob = new CloudClientRun(_server, "bob", "b-pass"))
            using (var alice = new ClientManager())
            {
                GroupAddressViewModel team = null;
                // The assignment inside the lambda keeps the found row for the touch below.
                Assert.True(bob.Until(() => (team = bob.MainPage.ChatPage?.ContactsTab.ChatGroups.SingleOrDefault(g => g.DisplayName == "team")) != null));
                Assert.Equal(LoginStatus.Success, alice.Login("alice", "a-pass", LoginSource.PersonalComputer));
                Assert.Equal(CreateGroupStatus.Success, alice.Community.CreateGroupAsync("crew", new[] { "acc-b" }).Result.CreateGroupStatus);
                Assert.True(bob.Until(() => bob.MainPage.ChatPage.ContactsTab.ChatGroups.Any(g => g.DisplayName == "crew")));
                bob.Ui(() => team.TouchCommand.Execute(null));
                var info = bob.WaitShown<IGroupInfoPageViewModel, GroupInfoPageViewModel>();
                // Ids are sorted before comparing, so the list's order does not matter; alice is
                // expected here although she ticked only her friends.
                Assert.True(bob.Until(() => info.GroupMemberListViewModel.GroupMembers.Select(m => m.MemberId).OrderBy(id => id)
                    .SequenceEqual(new[] { "acc-a", "acc-b", "acc-c" })));
            }
        }
    }
}
