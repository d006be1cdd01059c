using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The training page (TrainingView) over the training menu entry: a click shows the page, loads
    /// both course lists anew and tells the view to scroll to the top; the list's end asks the
    /// training manager for more of the shown tab's courses.
    /// </summary>
    public class TrainingPageTests : IDisposable
    {
        private readonly TestTrainingManager _training = new TestTrainingManager();
        private readonly TestUIManager _ui = new TestUIManager();

        public TrainingPageTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ITrainingManager>(_training);
            AppManager.Instance.RegisterManager<IUIManager>(_ui);
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("MainDispatcher", dispatcher).Object);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void ClickShowsThePageAndShowMoreFollowsTheTab()
        {
            var page = new TrainingPageViewModel();
            var refreshed = 0;
            page.CourseRefresh += (s, e) => refreshed++;

            page.ClickCommand.Execute(null);
            Assert.Same(page, _ui.Shown[typeof(ITrainingPageViewModel)]);
            Assert.Equal(new[] { "NotStarted", "SignedUp" }, _training.Calls);
            Assert.Equal(1, refreshed);

            _training.Calls.Clear();
            page.ShowMoreCommand.Execute(null);
            page.SelectedTabItem = page.TabItems.OfType<CourseTabItemViewModel>().Single(t => t.CourseFilter == CourseFilter.UnSubscribed);
            page.ShowMoreCommand.Execute(null);
            Assert.Equal(new[] { "MoreSignedUp", "MoreNotStarted" }, _training.Calls);
        }

        private class TestTrainingManager : ITrainingManager
        {
            public List<string> Calls { get; } = new List<string>();

            public Task<bool> RefreshSignedUpCoursesAsync() { Calls.Add("SignedUp"); return Task.FromResult(true); }
            public Task<bool> RefreshNotStartedCoursesAsync() { Calls.Add("NotStarted"); return Task.FromResult(true); }
            public Task<bool> ShowMoreNotStartedCoursesAsync() { Calls.Add("MoreNotStarted"); return Task.FromResult(true); }
            public Task<bool> ShowMoreSignedUpCoursesAsync() { Calls.Add("MoreSignedUp"); return Task.FromResult(true); }
            public IEnumerable<LocalCourse> SignedUpCourses => new LocalCourse[0];
            public IEnumerable<LocalCourse> NotStartedCourses => new LocalCourse[0];

            public event EventHandler<CollectionChangedArgs<LocalCourse>> SignedUpCourseCollectionChanged { add { } remove { } }
            public event EventHandler<CollectionChangedArgs<LocalCourse>> NotStartedCourseCollectionChanged { add { } remove { } }
            public event EventHandler<CollectionChangedArgs<LocalCourse>> ShowPosterCourseCollectionChanged { add { } remove { } }
            public event EventHandler<CourseDetailUpdateArgs> CourseDetailUpdated { add { } remove { } }
            public event EventHandler<IEnumerable<LocalCourse>> CourseWillStarted { add { } remove { } }
            public event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged { add { } remove { } }
            public event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged { add { } remove { } }
            public event EventHandler<AssistantChangedArgs> AssistantChanged { add { } remove { } }
            public event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged { add { } remove { } }
            public event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged { add { } remove { } }
            public event EventHandler<string> TeacherHasLeft { add { } remove { } }
            public event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged { add { } remove { } }
            public bool CourseUpdateNotNotify { get; set; }
            public TeacherLiveSetting TeacherLive => throw new NotImplementedException();
            public Task<CourseResult> SignUpCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseResult> CancelSignedUpCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseChannelData> GetCourseChannelDataAsync(string courseId) => throw new NotImplementedException();
            public Task TeacherLeaveCourseAsync() => throw new NotImplementedException();
            public Task<byte[]> GetCoursePosterAsync(string imageToken) => throw new NotImplementedException();
            public Task<IEnumerable<Student>> GetSignedUpStudents(string courseId) => throw new NotImplementedException();
            public Task<bool> SetStudentStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking) => throw new NotImplementedException();
            public Task<CourseInfo> EnterClassAsync(string courseId) => throw new NotImplementedException();
            public byte[] GetLocalPoster(string imageToken) => throw new NotImplementedException();
            public byte[] GetCoursePoster(string imageToken) => throw new NotImplementedException();
            public void CheckCourse(DateTime serverTime) => throw new NotImplementedException();
            public Task CancelDownloadPosterAsync() => throw new NotImplementedException();
            public void LoadDataBeforeShowMainPage() => throw new NotImplementedException();
            public void Dispose() { }
        }

        private class TestUIManager : IUIManager
        {
            public Dictionary<Type, IPageViewModel> Shown { get; } = new Dictionary<Type, IPageViewModel>();

            public Task ShowPageAsync<T>(IPageViewModel dataContext = null, bool needCached = false, bool needDisposeLastPage = true) where T : IPageViewModel
            {
                Shown[typeof(T)] = dataContext;
                return Task.CompletedTask;
            }

            public event EventHandler<TopPageChangedEvent> TopPageChanged { add { } remove { } }
            public IPage CurrentPage => throw new NotImplementedException();
            public IPage CurrentMainContentPage => throw new NotImplementedException();
            public void ShowHintMessage(string message) => throw new NotImplementedException();
            public void RegisterPageCreator<T>(Func<IPage> pageCreator, bool forceRegister = false) where T : IPageViewModel => throw new NotImplementedException();
            public void RegisterMessageBoxCreator(Func<string, string, MessageBoxButtonEnum, IPage, string, string, IMessageBox> createMessageBoxWindow) => throw new NotImplementedException();
            public void RegisterHintMessageIndicatorCreator(Func<IHintMessageIndicator> hintMessageIndicatorCreator) => throw new NotImplementedException();
            public void CachePage<T>() where T : IPageViewModel => throw new NotImplementedException();
            public MessageBoxResult ShowMessageBox(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null) => throw new NotImplementedException();
            public Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null, string negativeText = "", string positiveText = "") => throw new NotImplementedException();
            public T GetPage<T>() where T : IPageViewModel => throw new NotImplementedException();
            public void Dispose() { }
        }
    }
}
