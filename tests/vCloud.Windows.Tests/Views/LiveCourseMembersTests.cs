using System;
using System.Collections.Concurrent;
using System.Linq;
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
    /// A started live course's members, on the cloud server stand-in: in his course page's Members tab
    /// (LiveUsCourseWindow) the teacher mutes one student and makes another his assistant; both rows show it, and the
    /// muted student's connection is told her state and the other his role, as their pages take them. The muted
    /// student entering afterwards (StudentLiveCourseWindow) can't send, and her members list shows the assistant.
    /// </summary>
    public class LiveCourseMembersTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert, Features = { "Training" } },
            new Account { Id = "acc-s", Name = "sue", Password = "s-pass", Features = { "Training" } },
            new Account { Id = "acc-a", Name = "al", Password = "a-pass", Features = { "Training" } }
        });

        public LiveCourseMembersTests()
        {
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
        public void TheTeacherMutesAStudentAndMakesAnotherHisAssistantAndTheirPagesFollow()
        {
            using (var tom = new CloudClientRun(_server, "tom", "t-pass"))
            using (var sue = new ClientManager())
            using (var al = new ClientManager())
            {
                Assert.Equal(LoginStatus.Success, sue.Login("sue", "s-pass", LoginSource.PersonalComputer));
                Assert.Equal(LoginStatus.Success, al.Login("al", "a-pass", LoginSource.PersonalComputer));
                var told = new BlockingCollection<string>();
                sue.Teaching.SpeakingStateChanged += (s, e) => told.Add($"{e.CourseId} {e.StudentId} {e.StudentState}");
                al.Teaching.AssistantChanged += (s, e) => told.Add($"{e.CourseId} {e.StudentId} {e.IsAssistant}");
                var page = LiveCourseChatTests.Enter<ILiveUsCoursePageViewModel, LiveUsCoursePageViewModel>(tom);
                tom.Ui(() =>
                {
                    page.Members.Single(m => m.Id == "acc-s").ForbidSpeakingCommand.Execute(null);
                    page.Members.Single(m => m.Id == "acc-a").SetAssistantCommand.Execute(null);
                });
                Assert.True(tom.Until(() => page.Members.Single(m => m.Id == "acc-s").IsNoSpeaking && page.Members.Single(m => m.Id == "acc-a").IsAssistant));
                Assert.True(told.TryTake(out var first, 10000));
                Assert.True(told.TryTake(out var second, 10000));
                Assert.Equal(new[] { "c-1 acc-a True", "c-1 acc-s NoSpeaking" }, new[] { first, second }.OrderBy(t => t));
            }
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            {
                var page = LiveCourseChatTests.Enter<IStudentLiveCoursePageViewModel, StudentLiveCoursePageViewModel>(sue);
                Assert.True(sue.Until(() => !page.ChatArea.SendTextMessageCommand.IsEnabled && !page.IsAssistant
                    && page.Members.Single(m => m.Id == "acc-a").IsAssistant && page.Members.Single(m => m.Id == "acc-s").IsNoSpeaking));
            }
        }
    }
}
