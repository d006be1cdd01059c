using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The teaching page (TeachingView) shows the role panel of its view model's CurrentRoleViewModel:
    /// a click on the teaching menu chooses it from the logged-on account before the page is shown
    /// (an expert teaches, any other account is a student).
    /// </summary>
    public class TeachingRolePanelTests : IDisposable
    {
        private readonly TestAccountManager _account = new TestAccountManager();
        private readonly TestUIManager _ui = new TestUIManager();

        public TeachingRolePanelTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ILocalDataManager>(new TestLocalDataManager { AccountId = "a1" });
            AppManager.Instance.RegisterManager<IPlatformManager>(new TestPlatform());
            AppManager.Instance.RegisterManager<IUIManager>(_ui);
            AppManager.Instance.RegisterManager<ITeachingManager>(new TestTeachingManager());
            AppManager.Instance.RegisterManager<IAccountManager>(_account);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void TheShownPageHoldsTheRoleOfTheLoggedOnAccount()
        {
            var page = new TeachingPageViewModel();

            _account.CurrentAccountDetail = new AccountDetail { UserType = UserTypes.Expert };
            page.ClickCommand.Execute(null);
            Assert.Same(page, _ui.Shown[typeof(ITeachingPageViewModel)]);
            Assert.IsType<ExpertViewModel>(page.CurrentRoleViewModel);

            _account.CurrentAccountDetail = new AccountDetail { UserType = UserTypes.Normal };
            page.ClickCommand.Execute(null);
            Assert.IsType<StudentViewModel>(page.CurrentRoleViewModel);
        }

        private class TestTeachingManager : ITeachingManager
        {
            public IList<LocalCourse> AppliedCourses { get; set; } = new List<LocalCourse>();
            public event EventHandler<CollectionChangedArgs<LocalCourse>> AppliedCourseCollectionChanged { add { } remove { } }
            public Task<CourseResult> ApplyCourseAsync(LocalCourse localCourse) => throw new NotImplementedException();
            public Task<CourseResult> CancelAppliedCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseResult> UpdateCourseAsync(LocalCourse localCourse) => throw new NotImplementedException();
            public Task<CourseResult> DeleteCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<bool> RefreshAppliedCoursesAsync(string keyWord, IEnumerable<CourseFilter> filters) => Task.FromResult(true);
            public Task<bool> ShowMoreAppliedCourseAsync(string keyWord, IEnumerable<CourseFilter> filters) => throw new NotImplementedException();
            public Task<CourseStartedInfo> StartCourseAsync(string courseId, ChannelDescription courseLiveMode) => throw new NotImplementedException();
            public Task<CourseResult> FinishCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<bool> AppointOrCancelAssistantAsync(string courseId, string assistantId, bool isAppoint) => throw new NotImplementedException();
            public Task<bool> ChangeTerminalAsync(string terminalId) => throw new NotImplementedException();
            public Task<bool> RetryTerminal() => throw new NotImplementedException();
            public Task SwitchLiveDeviceAsync(PushConfiguration pushConfiguration, string url) => throw new NotImplementedException();
            public void LeaveClass(string courseId) { }
            public Task<CourseResult> SubscribeCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseResult> UnSubscribeCourseAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseChannelData> GetCourseChannelDataAsync(string courseId) => throw new NotImplementedException();
            public Task<CourseChannelData> GetCourseChannelDataByStudentAsync(string courseId) => throw new NotImplementedException();
            public void StopPusher() { }
            public Task BrowsedVideo(string videoId, string userId) => throw new NotImplementedException();
            public Task<bool> AddFinishedVideoUserId(string userId, string videoId) => throw new NotImplementedException();
            public event EventHandler<CourseDetailUpdateArgs> CourseDetailUpdated { add { } remove { } }
            public event EventHandler<IEnumerable<LocalCourse>> CourseWillStarted { add { } remove { } }
            public event EventHandler<SpeakingStateChangedArgs> SpeakingStateChanged { add { } remove { } }
            public event EventHandler<AllSpeakingStateChangedArgs> AllSpeakingStateChanged { add { } remove { } }
            public event EventHandler<AssistantChangedArgs> AssistantChanged { add { } remove { } }
            public event EventHandler<CourseChannelChangedArgs> CourseTerminalChanged { add { } remove { } }
            public event EventHandler<CourseChannelChangedArgs> CourseChannelDataChanged { add { } remove { } }
            public event EventHandler<string> TeacherHasLeft { add { } remove { } }
            public event EventHandler<SignUpStateChangedArgs> SignedUpStateChanged { add { } remove { } }
            public Task<byte[]> GetCoursePosterAsync(string imageToken) => throw new NotImplementedException();
            public Task<IEnumerable<Student>> GetSignedUpStudents(string courseId) => throw new NotImplementedException();
            public Task<bool> SetStudentStateAsync(string courseId, IEnumerable<string> studentIds, StudentState state, bool isAllNoSpeaking) => throw new NotImplementedException();
            public Task<CourseInfo> EnterClassAsync(string courseId) => throw new NotImplementedException();
            public byte[] GetLocalPoster(string imageToken) => throw new NotImplementedException();
            public byte[] GetCoursePoster(string imageToken) => throw new NotImplementedException();
            public void CheckCourse(DateTime serverTime) { }
            public Task CancelDownloadPosterAsync() => Task.CompletedTask;
            public void Dispose() { }
            public void LoadDataBeforeShowMainPage() { }
        }

        private class TestLocalDataManager : ILocalDataManager
        {
            public AccountProfileConfig AccountProfileConfig { get; set; }
            public AccountProfile ProfileOfLastLogin { get; set; }
            public String AccountId { get; set; }
            public int Execute(string query, params object[] args) => throw new NotImplementedException();
            public void Store<T>(T model) where T : class, IStorage { }
            public void StoreMany<T>(IList<T> models) where T : class, IStorage { }
            public void Delete<T>(T model) where T : class, IStorage { }
            public void Delete<T>(string id) where T : class, IStorage { }
            public void Delete<T>(Expression<Func<T, bool>> func) where T : class, IStorage { }
            public T Get<T>(string id) where T : class, IStorage => throw new NotImplementedException();
            public T Get<T>() where T : class, IStorage => throw new NotImplementedException();
            public IEnumerable<T> GetAll<T>() where T : class, IStorage => throw new NotImplementedException();
            public IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class, IStorage => throw new NotImplementedException();
            public void DeleteMany<T>(IList<string> ids) where T : class, IStorage { }
            public void DeleteMany<T>(IEnumerable<T> models) where T : class, IStorage { }
            public void DeleteAll<T>() where T : class, IStorage { }
            public List<T> Query<T>(String query, params Object[] args) where T : class, ILocalDbStorage => throw new NotImplementedException();
            public void Dispose() { }
            public void LoadDataBeforeShowMainPage() { }
        }

        private class TestAccountManager : IAccountManager
        {
            public bool IsVisitor { get; set; }
            public AccountDetail CurrentAccountDetail { get; set; }
            public IReadOnlyList<OrganizationInfo> Organizations { get; set; }
            public IReadOnlyList<TerminalInfo> Terminals { get; set; }
            public IReadOnlyList<Feature> Features { get; set; }
            public bool HasAIDiagnosis { get; set; }
            public bool ifHasQCPermission { get; set; }
            public IReadOnlyList<TerminalInfo> LiveTerminals { get; set; }
            public event EventHandler<AccountDetailUpdatedArgs> AccountDetailUpdated { add { } remove { } }
            public event EventHandler<CollectionChangedArgs<Feature>> FeatureCollectionChanged { add { } remove { } }
            public event EventHandler TerminalsChanged { add { } remove { } }
            public event EventHandler SearchLiveTerminalsChanged { add { } remove { } }
            public event EventHandler<TerminalCoverIamgeChangedArgs> TermianlCoverChanged { add { } remove { } }
            public event EventHandler<bool> RequestFinished { add { } remove { } }
            public Task<bool> ChangeAccountAvatarAsync(string imagePath) => throw new NotImplementedException();
            public Task<bool> ChangeAccountSignatureAsync(string imagePath) => throw new NotImplementedException();
            public Task<bool> DeleteSignatureFromLocaldbAndClouddbAndLocalfile(string imageToken) => throw new NotImplementedException();
            public Task<byte[]> GetAccountAvatarAsync(string imageToken, byte[] smallAvatar) => throw new NotImplementedException();
            public Task<bool> ChangeAccountInfoAsync(string nickName, GenderType genderType, string region, string hospital, string department) => throw new NotImplementedException();
            public Task<ChangePasswordResult> ChangeAccountPasswordAsync(string originalPassword, string newPassword) => throw new NotImplementedException();
            public Task<AssignResult> AssignTerminalAsync(string dongleId, string password) => throw new NotImplementedException();
            public Task<AssignTerminalResult> AssignTerminalByUniqueIdAsync(string uniqueId) => throw new NotImplementedException();
            public Task<AssignResult> AddNewTermianlAsync(NewTerminalInfo info, byte[] coverData, byte[] smallCoverData) => throw new NotImplementedException();
            public Task<CheckResult> IsTerminalExistingAsync(string terminalName) => throw new NotImplementedException();
            public Task<byte[]> GetCoverImageAsync(string fileToken, bool isThumb) => throw new NotImplementedException();
            public Task<AssignResult> RemoveAssigedTerminalAsync(string terminalId) => throw new NotImplementedException();
            public Task<bool> ChangeTermianlCoverAsync(string path, string terminalId) => throw new NotImplementedException();
            public bool PreviewTermianlCover(string path) => throw new NotImplementedException();
            public Task<bool> RefreshTerminalsAsync(string searchWord, bool changed = false) => throw new NotImplementedException();
            public Task<IEnumerable<OrganizationInfo>> GetOrganizationInfosAsync(string countryName, string provinceName, string cityName) => throw new NotImplementedException();
            public void Dispose() { }
            public void LoadDataBeforeShowMainPage() { }
            public Task LoadDataAfterShowMainPageAsync() => throw new NotImplementedException();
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

        private class TestPlatform : IPlatformManager, IMainDispatcher
        {
            public IInteligentAudioManager InteligentAudioManager => null;
            public Action<Action> UIInvoke { get; set; }
            public void Invoke(Action action) => action();
            public void BeginInvoke(Action action) => action();
            public void DoModalAction(Action action, string description = null) => action();
            public IMainDispatcher MainDispatcher => this;
            public ISettingHelper SettingHelper => null;
            public OSType OSType => OSType.Windows;
            public LoginSource LoginSource => LoginSource.PC;
            public string VCloudFolder => null;
            public string AccountIdFolder { get; set; }
            public string ImageResourceFolder => null;
            public string RootFolderPath => null;
            public string TermsFolder => null;
            public string FontFolder => null;
            public string UserDefinedXmlTermsFolder => null;
            public string DefaultReportTemplatePath { get; set; }
            public string DefaultReportTemplateFolder { get; set; }
            public bool LockScreenBright { set { } }
            public float Scale => 1;
            public IDbHelper DbHelper => null;
            public IImageHelper ImageHelper => null;
            public IUserSettingHelper UserCommonSettingHelper => null;
            public IContactsHelper ContactsHelper => null;
            public IDialogHelper DialogHelper => null;
            public IKeyboardHelper KeyboardHelper => null;
            public IQrCodeImageCreator QrCodeImageCreator => null;
            public IPushHelper PushHelper => null;
            public ILivePlayManager LivePlayManager => null;
            public void InitializeCommon() { }
            public void ShowSplashWindow() { }
            public void LoadThemesResources() { }
            public void RegisterPluginCreators() { }
            public void RegisterPageCreators() { }
            public byte[] GetSystemIcon(SystemIcon systemIcon) => null;
            public IEnumerable<string> GetStorageDisk() => new string[0];
            public void ApplicationShutdown() { }
            public void ApplicationMoveToBackground() { }
            public void ApplicationRestart() { }
            public global::vCloud.Windows.Utilities.IDeviceManager DeviceManager => null;
            public bool IsCarotidOem => false;
            public void Dispose() { }
        }
    }
}
