using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Player;
using vCloud.Windows.Tests.Common;
using Xunit;
using Account = vCloud.Server.Account;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// A live course on a terminal, on the cloud server stand-in: the teacher starts it on a terminal from his course
    /// page (LiveUsCourseWindow's Start "Terminal", which picks his first terminal); his LiveTerminal gets the terminal's
    /// address and a student's connection the course's new terminal channel, and a terminal he may not open is refused.
    /// A student entering afterwards (StudentLiveCourseWindow) gets the terminal as her TerminalLive's address and the
    /// desk as her DeskLive's, and her page shows that the teacher has left once he leaves the class. A course's player
    /// shows its video as playing once the player program reports that it renders, and again once a buffering stall ends.
    /// </summary>
    public class LiveCourseTerminalTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[]
            {
                new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert, Features = { "Training" }, Terminals = { "t1" } },
                new Account { Id = "acc-s", Name = "sue", Password = "s-pass", Features = { "Training" } }
            },
            new[]
            {
                new Terminal { Id = "t1", Name = "Terminal 1", Online = true, SupportLive = true, LiveUrl = "rtmp://t1" },
                new Terminal { Id = "t2", Name = "Terminal 2", Online = true, SupportLive = true, LiveUrl = "rtmp://t2" }
            });

        public LiveCourseTerminalTests()
        {
            _server.Server.Data.ChatTables.Add(new ChatTable { Id = "chat-1", Name = "Liver scan", MasterId = "acc-t", IsGroup = true, Members = { "acc-t", "acc-s" } });
            _server.Server.Data.Courses.Add(new Course
            {
                Id = "c-1", Name = "Liver scan", TeacherId = "acc-t", StartTime = DateTime.UtcNow.AddMinutes(-10), Deadline = DateTime.UtcNow.AddDays(-1), Duration = 60,
                ChatTableId = "chat-1", LiveUrl = "rtmp://c1", Students = { "acc-s" }
            });
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheTeachersTerminalReachesHisAndTheStudentsPlayersAndTheStudentIsToldHeLeft()
        {
            using (var tom = new CloudClientRun(_server, "tom", "t-pass"))
            using (var sue = new ClientManager())
            {
                Assert.Equal(LoginStatus.Success, sue.Login("sue", "s-pass", LoginSource.PersonalComputer));
                var terminalUrls = new BlockingCollection<string>();
                sue.Teaching.CourseTerminalChanged += (s, e) => terminalUrls.Add(e.Channel.DownLoadUrl);
                var page = LiveCourseChatTests.Enter<ILiveUsCoursePageViewModel, LiveUsCoursePageViewModel>(tom);
                Assert.True(tom.Until(() => page.Terminals.Any()));
                tom.Ui(() => page.StartCourseCommand.Execute("Terminal"));
                Assert.True(tom.Until(() => page.LiveTerminal.LiveUrl == "rtmp://t1"));
                Assert.True(terminalUrls.TryTake(out var url, 10000));
                Assert.Equal("rtmp://t1", url);
                Assert.False(AppManager.Instance.GetManager<ITeachingManager>().ChangeTerminalAsync("t2").Result);
            }
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            using (var tom = new ClientManager())
            {
                var page = LiveCourseChatTests.Enter<IStudentLiveCoursePageViewModel, StudentLiveCoursePageViewModel>(sue);
                Assert.True(sue.Until(() => page.TerminalLive.LiveUrl == "rtmp://t1" && page.TerminalLive.IsFullScreen && page.DeskLive.LiveUrl == "rtmp://c1"));
                Assert.Equal(LoginStatus.Success, tom.Login("tom", "t-pass", LoginSource.PersonalComputer));
                Assert.True(tom.Teaching.LeaveClass("c-1").Result);
                Assert.True(sue.Until(() => page.CourseStateMessage == "TeacherHasOffline"));
            }
        }

        [Fact]
        public void APlayerWhoseVideoStartsRenderingIsShownPlaying()
        {
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            {
                LiveCourseViewModel player = null;
                sue.Ui(() => player = new LiveCourseViewModel("Desk") { LiveUrl = "rtmp://c1" });
                // The player program reports on its pipe (status, width, height, length) that the video renders.
                Func<PlayerStatus[], MemoryStream> pipe = statuses => new MemoryStream(statuses.SelectMany(s => new[] { (int)s, 0, 0, 0 }).SelectMany(BitConverter.GetBytes).ToArray());
                var started = (WindowsPlayerProcess)typeof(LiveVideoViewModelBase).GetField("_player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
                started.ReadFrames(pipe(new[] { PlayerStatus.VideoRenderingStart }));

                Assert.Equal(ActivatorStatus.Success, player.VideoStatus);
                // A buffering stall shows loading until the player reports that buffering has ended.
                started.ReadFrames(pipe(new[] { PlayerStatus.BufferingStart, PlayerStatus.BufferingEnd }));
                Assert.Equal(ActivatorStatus.Success, player.VideoStatus);
                player.Dispose();
            }
        }

        [Fact]
        public void RotatingAPlayerInNormalModeTurnsTheScreenToLandscapeAndTheVideoFull()
        {
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            {
                LiveCourseViewModel player = null;
                sue.Ui(() =>
                {
                    player = new LiveCourseViewModel("Terminal");
                    player.RotateCommand.Execute(null);
                });
                Assert.Equal(ScreenStatus.Landscape, AppManager.Instance.GetManager<IScreenStatusManager>().CurrentScreenStatus);
                Assert.True(player.IsFullScreen);
                player.Dispose();
            }
        }
    }
}
