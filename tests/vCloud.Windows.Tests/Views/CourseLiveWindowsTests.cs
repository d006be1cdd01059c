using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The teacher's, guest's and participant's course live windows over their pages: the pushed picture is previewed,
    /// the guest talk ends through the chat live manager, the teacher leaves the course on closing, and a participant's
    /// room hands each member's camera to that member's player.
    /// </summary>
    public class CourseLiveWindowsTests : IDisposable
    {
        private readonly FakePush _push = new FakePush();
        private readonly FakeRoom _room = new FakeRoom();
        private int _teacherLeft;

        public CourseLiveWindowsTests()
        {
            AppManager.Instance.Clear();
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", a => { ((Action)a[0])(); return null; }).Object;
            var livePlay = new InterfaceDouble<ILivePlayManager>().Answer("CreateRtcRoom", a => _room).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("PushHelper", a => _push).Answer("MainDispatcher", a => dispatcher).Answer("LivePlayManager", a => livePlay).Object);
            AppManager.Instance.RegisterManager<ITrainingManager>(new InterfaceDouble<ITrainingManager>()
                .Answer("EnterClassAsync", a => Task.FromResult(new CourseInfo(CourseResult.Fail)))
                .Answer("TeacherLeaveCourseAsync", a => { _teacherLeft++; return Task.CompletedTask; }).Object);
            AppManager.Instance.RegisterManager<IChatLiveManager>(new vCloud.Windows.Common.ChatLiveManager());
            AppManager.Instance.RegisterManager<ISmallClassTrainingManager>(new InterfaceDouble<ISmallClassTrainingManager>().Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new InterfaceDouble<ILocalDataManager>().Object);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>().Object);
            AppManager.Instance.RegisterManager<IScreenStatusManager>(new InterfaceDouble<IScreenStatusManager>().Object);
            AppManager.Instance.RegisterManager<IContactsManager>(new InterfaceDouble<IContactsManager>().Object);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void TheTeachersPushedPictureIsPreviewedBigAndSmall()
        {
            var page = new TeacherCourseLivePageViewModel(new LocalCourse { Id = "c1" });
            var big = new List<VideoFrameData>();
            var small = new List<VideoFrameData>();
            page.BigPreviewImageReceived += (s, e) => big.Add(e);
            page.SmallPreviewImageReceived += (s, e) => small.Add(e);

            var frame = new VideoFrameData(2, 1, new byte[8]);
            _push.Raise(frame);

            Assert.Same(frame, Assert.Single(big));
            Assert.Same(frame, Assert.Single(small));
            page.Dispose();
            _push.Raise(frame);
            Assert.Single(big);
        }

        [Fact]
        public void TheTeachersDisconnectEndsTheGuestTalkAndTheGuestIsTold()
        {
            var teacher = new TeacherCourseLivePageViewModel(new LocalCourse { Id = "c1" });
            var guest = new GuestCourseLivePageViewModel(new LocalCourse { Id = "c1" });
            var disconnects = 0;
            guest.Disconnect += () => disconnects++;
            Assert.False(teacher.DisconCommand.IsVisible);

            teacher.IsGuestOpen = true;
            AppManager.Instance.GetManager<IChatLiveManager>().Recipient.Accept(new CurrentChatInfo());
            Assert.True(teacher.DisconCommand.IsVisible);
            Assert.False(teacher.IsGuestOpen);

            teacher.DisconCommand.Execute();
            Assert.False(teacher.DisconCommand.IsVisible);
            Assert.False(AppManager.Instance.GetManager<IChatLiveManager>().IsChatting);
            Assert.Equal(1, disconnects);
        }

        [Fact]
        public async Task ClosingTheTeachersPageLeavesTheCourse()
        {
            var page = new TeacherCourseLivePageViewModel(new LocalCourse { Id = "c1" });
            var closed = new TaskCompletionSource<bool>();
            page.ClosedRequest += (s, e) => closed.TrySetResult(true);

            page.CloseCommand.Execute();

            Assert.True(await Task.WhenAny(closed.Task, Task.Delay(5000)) == closed.Task);
            Assert.Equal(1, _teacherLeft);
        }

        [Fact]
        public void TheRoomHandsEachMembersCameraToItsPlayerAndTheSharedScreenToTheBigPicture()
        {
            var page = new ParticipantCourseLivePageViewModel(new LocalCourse { Id = "c1" }, true);
            var screen = new List<VideoFrameData>();
            page.BigPreviewImageReceived += (s, e) => screen.Add(e);

            _room.Frame(new RemoteVideoFrameData("u1", 1, 1, new byte[4]));
            var member = Assert.Single(page.Members);
            Assert.Equal("u1", member.UserId);
            var frames = new List<VideoFrameData>();
            var camera = new List<bool>();
            member.CurrentParticipantMemberVideoFrameArrived += (s, e) => frames.Add(e);
            member.IsExistCamera += e => camera.Add(e);

            _room.Frame(new RemoteVideoFrameData("u1", 1, 1, new byte[4]));
            _room.Frame(new RemoteVideoFrameData("u2", 1, 1, new byte[4]));
            _room.Screen(new RemoteVideoFrameData("u2", 2, 2, new byte[16]));
            Assert.Single(frames);
            Assert.Equal(2, page.Members.Count);
            Assert.Single(screen);

            _room.Leave("u1");
            Assert.Equal(new[] { false }, camera);
            Assert.Equal(new[] { "u2" }, page.Members.Select(m => m.UserId));
        }

        private sealed class FakePush : IPushHelper
        {
            public event EventHandler<VideoFrameData> FrameReceived;

            public void Raise(VideoFrameData frame) => FrameReceived?.Invoke(this, frame);

            public Task StartPusherAsync(PushConfiguration pushConfiguration, string url) => Task.CompletedTask;

            public Task StopPusherAsync() => Task.CompletedTask;

            public void Dispose()
            {
            }
        }

        private sealed class FakeRoom : IRtcRoom
        {
            public event EventHandler<RemoteVideoFrameData> RemoteVideoFrameArrived;

            public event EventHandler<RemoteVideoFrameData> RemoteVideoScreenFrameArrived;

            public event Action<string, int> RemoteUserLeaveRoomArrived;

            public void Frame(RemoteVideoFrameData frame) => RemoteVideoFrameArrived?.Invoke(this, frame);

            public void Screen(RemoteVideoFrameData frame) => RemoteVideoScreenFrameArrived?.Invoke(this, frame);

            public void Leave(string userId) => RemoteUserLeaveRoomArrived?.Invoke(userId, 0);
        }
    }
}
