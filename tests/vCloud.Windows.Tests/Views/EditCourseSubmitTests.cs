using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The course edit window (EditCourseWindow) over its page, the teaching layer's course page:
    /// submitting sends the edited course to the teaching manager, shows the result, and closes the
    /// page only when the server accepts it.
    /// </summary>
    public class EditCourseSubmitTests : IDisposable
    {
        private readonly TestTeachingManager _teaching = new TestTeachingManager();
        private readonly TestUIManager _ui = new TestUIManager();

        public EditCourseSubmitTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ITeachingManager>(_teaching);
            AppManager.Instance.RegisterManager<IUIManager>(_ui);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void SubmitSendsTheEditedCourseAndClosesOnlyWhenAccepted()
        {
            var page = new UsCoursePageViewModel(new LocalCourse { Id = "c1", Name = "old", Duration = 30 });
            var closed = 0;
            page.ClosedRequest += (s, e) => closed++;
            page.CourseName = "Carotid basics";
            page.Duration = 45;

            _teaching.UpdateResult = CourseResult.DuplicatedName;
            page.SubmitCommand.Execute(null);
            Assert.Equal("Carotid basics", _teaching.Updated.Name);
            Assert.Equal(45, _teaching.Updated.Duration);
            Assert.Equal(CourseResult.DuplicatedName, page.SubmitResult);
            Assert.Equal("DuplicatedName", _ui.Hint);
            Assert.Equal(0, closed);

            _teaching.UpdateResult = CourseResult.Success;
            page.SubmitCommand.Execute(null);
            Assert.Equal("SubmitApplyCourseSuccessed", _ui.Hint);
            Assert.Equal(ModalPageResult.Submit, page.Result);
            Assert.Equal(1, closed);
        }

        private class TestTeachingManager : ITeachingManager
        {
            public CourseResult UpdateResult { get; set; }
            public LocalCourse Updated { get; private set; }

            public Task<CourseResult> UpdateCourseAsync(LocalCourse localCourse)
            {
                Updated = localCourse;
                return Task.FromResult(UpdateResult);
            }

            public byte[] GetLocalPoster(string imageToken) => null;

            public event EventHandler<CollectionChangedArgs<LocalCourse>> AppliedCourseCollectionChanged { add { } remove { } }
            public event EventHandler<CourseDetailUpdateArgs> CourseDetailUpdated { add { } remove { } }
            public event EventHandler<IEnumerable<LocalCourse>> CourseWillStarted { add { } remove { } }
            public event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged { add { } remove { } }
            public event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged { add { } remove { } }
            public event EventHandler<AssistantChangedArgs> AssistantChanged { add { } remove { } }
            public event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged { add { } remove { } }
            public event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged { add { } remove { } }
            public event EventHandler<string> TeacherHasLeft { add { } remove { } }
            public event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged { add { } remove { } }
            public IList<LocalCourse> AppliedCourses => throw new NotImplementedException();
            public Task<CourseResult> ApplyCourseAsync(LocalCourse localCourse) => throw new NotImplementedException();
            public Task<CourseResult> CancelAppliedCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseResult> DeleteCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<bool> RefreshAppliedCoursesAsync(string keyWord, IEnumerable<CourseFilter> filters) => throw new NotImplementedException();
            public Task<bool> ShowMoreAppliedCourseAsync(string keyWord, IEnumerable<CourseFilter> filters) => throw new NotImplementedException();
            public Task<CourseStartedInfo> StartCourseAsync(string courseId, ChannelDescription courseLiveMode) => throw new NotImplementedException();
            public Task<CourseResult> FinishCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<bool> AppointOrCancelAssistantAsync(string courseId, string assistantId, bool isAppoint) => throw new NotImplementedException();
            public Task<bool> ChangeTerminalAsync(string terminalId) => throw new NotImplementedException();
            public Task<bool> RetryTerminal() => throw new NotImplementedException();
            public Task SwitchLiveDeviceAsync(PushConfiguration pushConfiguration, string url) => throw new NotImplementedException();
            public void LeaveClass(string courseId) => throw new NotImplementedException();
            public Task<CourseResult> SubscribeCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseResult> UnSubscribeCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseChannelData> GetCourseChannelDataAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseChannelData> GetCourseChannelDataByStudentAsync(string courseId) => throw new NotImplementedException();
            public void StopPusher() => throw new NotImplementedException();
            public Task BrowsedVideo(string videoId, string userId) => throw new NotImplementedException();
            public Task<bool> AddFinishedVideoUserId(string userId, string videoId) => throw new NotImplementedException();
            public Task<byte[]> GetCoursePosterAsync(string imageToken) => throw new NotImplementedException();
            public Task<IEnumerable<Student>> GetSignedUpStudents(string courseId) => throw new NotImplementedException();
            public Task<bool> SetStudentStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking) => throw new NotImplementedException();
            public Task<CourseInfo> EnterClassAsync(string courseId) => throw new NotImplementedException();
            public byte[] GetCoursePoster(string imageToken) => throw new NotImplementedException();
            public void CheckCourse(DateTime serverTime) => throw new NotImplementedException();
            public Task CancelDownloadPosterAsync() => throw new NotImplementedException();
            public void LoadDataBeforeShowMainPage() => throw new NotImplementedException();
            public void Dispose() { }
        }

        private class TestUIManager : IUIManager
        {
            public string Hint { get; private set; }
            public void ShowHintMessage(string message) => Hint = message;

            public event EventHandler<TopPageChangedEvent> TopPageChanged { add { } remove { } }
            public IPage CurrentPage => throw new NotImplementedException();
            public IPage CurrentMainContentPage => throw new NotImplementedException();
            public void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel => throw new NotImplementedException();
            public void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> createMessageBoxWindow) => throw new NotImplementedException();
            public void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator) => throw new NotImplementedException();
            public Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true) where T : IPageViewModel => throw new NotImplementedException();
            public void CachePage<T>() where T : IPageViewModel => throw new NotImplementedException();
            public MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null) => throw new NotImplementedException();
            public Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null, string negativeText = "", string positiveText = "") => throw new NotImplementedException();
            public T GetPage<T>() where T : IPageViewModel => throw new NotImplementedException();
            public void Dispose() { }
        }
    }
}
