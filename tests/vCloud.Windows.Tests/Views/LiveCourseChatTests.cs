/*
 * Seeds one started course with its group chat, then drives a client run's course page through the
 * teaching page while other accounts act through plain client managers. The shared Enter helper
 * opens the only listed course and waits for its chat area, which the chat, mute and assistant
 * checks all read. Say logs a member on just long enough to post into the course's chat, and Shows
 * looks for that text among the page's messages from other users. The teacher's changes are
 * checked both as events on the students' clients and as state on pages opened afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using Account = vCloud.Server.Account;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// A started live course entered from the teaching page's My courses, on the cloud server stand-in: the student's
    /// course page (StudentLiveCourseWindow) gets the course's channels (its desk player plays the main one) and shows
    /// in its chat what the teacher writes; the teacher's (LiveUsCourseWindow) shows what the student writes. In his
    /// page's Members tab the teacher mutes one student and makes another his assistant; their pages follow.
    /// </summary>
    public class LiveCourseChatTests : IDisposable
    {
        /// <summary>
        /// Tom is the expert teacher; sue and al are the course's two students, and all three have
        /// the Training feature.
        /// </summary>
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert, Features = { "Training" } },
            new Account { Id = "acc-s", Name = "sue", Password = "s-pass", Features = { "Training" } },
            new Account { Id = "acc-a", Name = "al", Password = "a-pass", Features = { "Training" } }
        });

        public LiveCourseChatTests()
        {
            // The chat table's id matches the course's ChatTableId, so text posted to chat-1 is
            // what the course page's chat area is expected to show.
            _server.Server.Data.ChatTables.Add(new ChatTable { Id = "chat-1", Name = "Liver scan", MasterId = "acc-t", IsGroup = true, Members = { "acc-t", "acc-s", "acc-a" } });
            _server.Server.Data.Courses.Add(new Course
            {
                Id = "c-1", Name = "Liver scan", TeacherId = "acc-t", StartTime = DateTime.UtcNow.AddMinutes(-10), Deadline = DateTime.UtcNow.AddDays(-1), Duration = 60,
                State = CourseState.Started, ChatTableId = "chat-1", LiveUrl = "rtmp://c1", Students = { "acc-s", "acc-a" }
            });
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheStudentGetsTheChannelsAndTheTeachersTextAndTheTeacherTheStudents()
        {
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            {
                var page = Enter<IStudentLiveCoursePageViewModel, StudentLiveCoursePageViewModel>(sue);
                // The desk player's address is the course's LiveUrl.
                Assert.True(sue.Until(() => page.DeskLive.LiveUrl == "rtmp://c1"));
                // Tom writes from a separate plain client while sue's page is open.
                Say("tom", "t-pass", "Welcome");
                Assert.True(sue.Until(() => Shows(page, "acc-t", "Welcome")));
            }
            using (var tom = new CloudClientRun(_server, "tom", "t-pass"))
            {
                var page = Enter<ILiveUsCoursePageViewModel, LiveUsCoursePageViewModel>(tom);
                Say("sue", "s-pass", "Thanks");
                Assert.True(tom.Until(() => Shows(page, "acc-s", "Thanks")));
            }
        }

        [Fact]
        public void TheTeacherMutesAStudentAndMakesAnotherHisAssistantAndTheirPagesFollow()
        {
            using (var tom = new CloudClientRun(_server, "tom", "t-pass"))
            using (var sue = new ClientManager())
            using (var al = new ClientManager())
            {
                // Sue and al log on as plain clients so their event handlers can catch what the
                // teacher's commands send.
                Assert.Equal(LoginStatus.Success, sue.Login("sue", "s-pass", LoginSource.PersonalComputer));
                Assert.Equal(LoginStatus.Success, al.Login("al", "a-pass", LoginSource.PersonalComputer));
                var told = new BlockingCollection<string>();
                sue.Teaching.SpeakingStateChanged += (s, e) => told.Add($"{e.CourseId} {e.StudentId} {e.StudentState}");
                al.Teaching.AssistantChanged += (s, e) => told.Add($"{e.CourseId} {e.StudentId} {e.IsAssistant}");
                var page = Enter<ILiveUsCoursePageViewModel, LiveUsCoursePageViewModel>(tom);
                tom.Ui(() =>
                {
                    page.Members.Single(m => m.Id == "acc-s").ForbidSpeakingCommand.Execute(null);
                    page.Members.Single(m => m.Id == "acc-a").SetAssistantCommand.Execute(null);
                });
                Assert.True(tom.Until(() => page.Members.Single(m => m.Id == "acc-s").IsNoSpeaking && page.Members.Single(m => m.Id == "acc-a").IsAssistant));
                Assert.True(told.TryTake(out var first, 10000));
                Assert.True(told.TryTake(out var second, 10000));
                // The two events can arrive in either order, so both are sorted: "c-1 acc-a True"
                // comes before "c-1 acc-s NoSpeaking" because 'a' precedes 's'.
                Assert.Equal(new[] { "c-1 acc-a True", "c-1 acc-s NoSpeaking" }, new[] { first, second }.OrderBy(t => t));
            }
            // A fresh log-on for sue reads the mute and assistant state back, so both changes must
            // have been kept on the server, not just sent as events.
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            {
                var page = Enter<IStudentLiveCoursePageViewModel, StudentLiveCoursePageViewModel>(sue);
                // With sue muted, her send command must be disabled, and she is not the assistant;
                // both members' rows carry their new flags.
                Assert.True(sue.Until(() => !page.ChatArea.SendTextMessageCommand.IsEnabled && !page.IsAssistant
                    && page.Members.Single(m => m.Id == "acc-a").IsAssistant && page.Members.Single(m => m.Id == "acc-s").IsNoSpeaking));
            }
        }

        [Fact]
        public void AStudentHiddenByTheMembersSearchStillGetsWhatTheTeacherGivesHim()
        {
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            using (var tom = new ClientManager())
            {
                Assert.Equal(LoginStatus.Success, tom.Login("tom", "t-pass", LoginSource.PersonalComputer));
                var page = Enter<IStudentLiveCoursePageViewModel, StudentLiveCoursePageViewModel>(sue);
                LiveUsCourseMemberViewModel al = null;
                Assert.True(sue.Until(() => (al = page.Members?.SingleOrDefault(m => m.Id == "acc-a")) != null));
                // A search for sue filters al out of the visible members, while the reference to
                // his row is kept.
                sue.Ui(() => page.SearchViewModel.SearchBarText = "sue");
                Assert.DoesNotContain(al, page.Members);

                // The teacher mutes al, lets the whole class speak again, and makes al his assistant.
                Assert.True(tom.Teaching.SetStudentSpeakingStateAsync("c-1", new[] { "acc-a" }, StudentState.NoSpeaking, false).Result);
                // The updates are checked on the hidden row itself, so they must reach members the
                // search has filtered out.
                Assert.True(sue.Until(() => al.IsNoSpeaking));
                Assert.True(tom.Teaching.SetStudentSpeakingStateAsync("c-1", new[] { "acc-a", "acc-s" }, StudentState.Normal, true).Result);
                Assert.True(sue.Until(() => !al.IsNoSpeaking));
                Assert.True(tom.Teaching.AppointOrCancelAssistantAsync("c-1", "acc-a", true).Result);
                Assert.True(sue.Until(() => al.IsAssistant));

                sue.Ui(() => page.SearchViewModel.SearchBarText = string.Empty);
                // Clearing the search must bring back that same row, now carrying the changes.
                Assert.Contains(al, page.Members);
            }
        }

        /// <summary>
        /// The course's Enter on the teaching page, and the course page it shows once its chat is there.
        /// </summary>
        internal static TPage Enter<T, TPage>(CloudClientRun run) where T : IPageViewModel where TPage : AbstractCourseLivePageViewModel
        {
            // Waits for the teaching page, then retries until its groups hold exactly one course;
            // SingleOrDefault would throw on two.
            var teaching = run.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
            AbstractCourseViewModel course = null;
            Assert.True(run.Until(() => (course = teaching.Groups.SelectMany(g => g.Courses).SingleOrDefault()) != null));
            run.Ui(() => course.EnterCourseCommand.Execute(null));
            var page = run.WaitShown<T, TPage>();
            // The page counts as ready only once its chat area exists, which every caller's checks
            // read.
            Assert.True(run.Until(() => page?.ChatArea != null));
            return page;
        }

        /// <summary>
        /// The other member writes into the course's chat from a plain client.
        /// </summary>
        private static void Say(string name, string password, string text)
        {
            using (var member = new ClientManager())
            {
                Assert.Equal(LoginStatus.Success, member.Login(name, password, LoginSource.PersonalComputer));
                // Each message gets a new id and is sent to chat-1, the course's chat table.
                member.MessageCenter.SendMessage(new TextMessageParameter(Guid.NewGuid().ToString("N"), "chat-1", text));
            }
        }

        private static bool Shows(AbstractCourseLivePageViewModel page, string senderId, string text)
        {
            // Only messages from other users are matched, by sender id and exact text.
            return page.ChatArea.Messages.OfType<OtherTextMessageViewModel>().Any(m => m.UserId == senderId && m.Text == text);
        }
    }
}
