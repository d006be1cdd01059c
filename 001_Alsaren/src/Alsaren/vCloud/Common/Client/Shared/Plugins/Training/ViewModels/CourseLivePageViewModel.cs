/*
 * Runs the live page of one training course. The constructor pulls its managers from AppManager,
 * builds the main and deputy video view models, binds the commands, subscribes to training-manager
 * and relogin events, and then starts Init. Init enters the class, creates the chat and member
 * view models, loads the roster and then fetches the channel URLs, which InitLiveVideo places into
 * the two players according to _mainViewChannel. Later events update stream URLs, speaking states,
 * the assistant role and course end, and UI changes go through the platform main dispatcher.
 * Dispose detaches the same nine handlers that the constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    internal class CourseLivePageViewModel : BasePageViewModel, ICourseLivePageViewModel
    {
        #region Fields

        /// <summary>
        /// Roster of signed-up students, assistants included. SetStudentState replaces it as a
        /// whole when a non-empty list arrives, and the speaking-state handlers look students up by
        /// StudentId.
        /// </summary>
        public readonly List<Student> Students;
        private readonly IUIManager _uiManager;
        private readonly ILocalDataManager _localDataManager;
        private readonly ITrainingManager _trainingManager;
        private readonly IPlatformManager _platformManager;
        private readonly IvCloudClientManager _vCloudClientManager;
        /// <summary>
        /// Guards _coursHasEnded so that concurrent end or cancel notifications produce a single
        /// prompt.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// When true, hint messages and the course-ended prompt are suppressed. Set only through
        /// SetForbidNotify.
        /// </summary>
        private bool _forbidNotify;
        private readonly string _courseId;
        /// <summary>
        /// Captured once from the LocalCourse at construction and never refreshed here. Init and
        /// InitLiveVideo therefore decide on the state the course had when the page opened.
        /// </summary>
        private readonly CourseState _courseState;
        private bool _isStudent;
        private bool _allNoSpeaking;
        /// <summary>
        /// Which channel the main player shows. It starts as DeskChannel and follows the server's
        /// live mode until the user toggles the view.
        /// </summary>
        private ChannelDescription _mainViewChannel;
        /// <summary>
        /// Set by the toggle command. Once true, the channel-change handlers stop overwriting
        /// _mainViewChannel with the server's live mode.
        /// </summary>
        private bool _hasChangedView;
        private bool _coursHasEnded;
        /// <summary>
        /// Filled from the EnterClassAsync result. InitLiveVideo uses it to pick the error text
        /// when no stream URL exists.
        /// </summary>
        private TeacherState _teacherState;

        #endregion

        #region Properties

        public bool IsStudent
        {
            get { return _isStudent; }
            // Raises IsStudentEvent before PropertyChanged, and only on an actual change. The
            // constructor's assignment changes false to true, but no outside handler can be
            // attached yet.
            set
            {
                if (_isStudent == value)
                {
                    return;
                }
                _isStudent = value;
                IsStudentEvent?.Invoke(this, _isStudent);
                OnPropertyChanged();
            }
        }

        public bool AllNoSpeaking
        {
            get { return _allNoSpeaking; }
            // A change made through this setter also sends the mute-all request, fire-and-forget.
            // Code that only mirrors server state uses SetAllNoSpeakingState, so it does not send
            // the request again.
            set
            {
                if (_allNoSpeaking == value)
                {
                    return;
                }

                _allNoSpeaking = value;
                OnAllNoSpeakingExecute(_allNoSpeaking);

                OnPropertyChanged();
            }
        }
        public LiveCourseViewModel MainVideoViewModel { get; private set; }
        public LiveCourseViewModel DeputyVideoViewModel { get; private set; }
        public ChatTablePageViewModel ChatViewModel { get; private set; }

        public GroupMemberListViewModel CourseMemberViewModel { get; private set; }

        public UserProfileViewModel UserProfileViewModel { get; }

        #endregion

        #region Commands

        public ICommand SetAllNoSpeakingCommand { get; }

        public ICommand ChangeLiveViewCommand { get; }

        public ICommand ShowProfileCommand { get; }

        #endregion

        #region Ctor

        public CourseLivePageViewModel(LocalCourse course)
        {
            _courseId = course.Id;
            _courseState = course.State;
            _forbidNotify = false;
            IsStudent = true;
            _hasChangedView = false;
            _mainViewChannel = ChannelDescription.DeskChannel;
            Students = new List<Student>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _trainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();

            // The main player starts out showing the load-failed text with a retry button. Its
            // RetryEvent re-runs GetCourseChannels.
            MainVideoViewModel = new LiveCourseViewModel("Main") { ErrorText = TranslateHelper.Translate("LoadLiveFailed"), IsShowRetryButton = true };
            // Hidden until a second channel URL is available.
            DeputyVideoViewModel = new LiveCourseViewModel("Deputy") { IsVisible = false };
            UserProfileViewModel = new UserProfileViewModel();

            // Shares the setter's handler, so the command parameter must be a bool;
            // OnAllNoSpeakingExecute casts it directly.
            SetAllNoSpeakingCommand = new ButtonCommand(OnAllNoSpeakingExecute);
            ChangeLiveViewCommand = new RelayCommand(OnChangeLiveViewCommand);
            ShowProfileCommand = new ButtonCommand(OnShowProfile);
            _trainingManager.SpeakingStateChanged += OnSpeakingStateChanged;
            _trainingManager.CourseChannelDataChanged += OnCourseChannelDataChanged;
            _trainingManager.CourseTerminalChanged += OnCourseTerminalChanged;
            _trainingManager.CourseDetailUpdated += OnCourseDetailUpdated;
            _trainingManager.AssistantChanged += OnAssistantChanged;
            _trainingManager.AllSpeakingStateChanged += OnAllSpeakingStateChanged;
            _trainingManager.TeacherHasLeft += OnTeacherHasLeft;
            MainVideoViewModel.RetryEvent += OnReTry;
            _vCloudClientManager.AccountRelogin += OnRelogin;
            // Init is async void, so the constructor returns before class entry finishes.
            // ChatViewModel and CourseMemberViewModel stay null until then.
            Init();
        }

        #endregion
        #region Events

        public event EventHandler<bool> IsStudentEvent;
        #endregion

        #region Internal Methods
        private void OnReTry(object sender, EventArgs e)
        {
            GetCourseChannels();
        }
        private async void OnRelogin(object sender, EventArgs e)
        {
            // After a relogin, the roster is reloaded so that IsStudent and the mute-all flag
            // match the new session.
            SetStudentState((await _trainingManager.GetSignedUpStudents(_courseId)).ToList());
        }
        private void OnTeacherHasLeft(object sender, string e)
        {
            // Both players are marked failed, their URLs are cleared, the deputy is hidden and the
            // main player shows the teacher-offline text. This runs on the main dispatcher because
            // it changes bound properties.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                SetErrorText(@"TeacherHasOffline");
                MainVideoViewModel.VideoStatus = ActivatorStatus.Fail;
                MainVideoViewModel.LiveUrl = string.Empty;

                DeputyVideoViewModel.VideoStatus = ActivatorStatus.Fail;
                DeputyVideoViewModel.IsVisible = false;
                DeputyVideoViewModel.LiveUrl = string.Empty;
            });
        }

        private void OnShowProfile(object obj)
        {
            // The command parameter's string form is used as the contact identifier. A null
            // parameter throws here.
            UserProfileViewModel.LoadContactFromServer(obj.ToString());
        }

        public void ClearUserProfileDatas()
        {
            UserProfileViewModel.ClearDatas();
        }

        private void OnAllSpeakingStateChanged(object sender, AllSpeakingStateChangedArgs e)
        {
            if (e.CourseId != _courseId)
            {
                return;
            }
            // Counts non-assistant students in the local roster against muted entries in the
            // event. Example: 5 non-assistants with all 5 reported NoSpeaking sets the flag to
            // true; with 4 reported it is set to false.
            var totalNum = Students.Where(s => s.IsAssistant == false).ToList().Count;
            var noSpeakingNum = e.StudentSpeakingStates.Where(s => s.StudentState == StudentState.NoSpeaking).ToList().Count;
            SetAllNoSpeakingState(noSpeakingNum == totalNum);

            // Entries whose StudentId is not in the roster are skipped.
            foreach (var studentState in e.StudentSpeakingStates)
            {
                var student = Students.FirstOrDefault(s => s.StudentId == studentState.StudentId);
                if (student == null) continue;
                student.IsNoSpeaking = studentState.StudentState == StudentState.NoSpeaking;
            }
        }

        private void OnChangeLiveViewCommand()
        {
            // Flips the channel, pins it against later server live-mode updates and swaps the two
            // players' URLs. The deputy's visibility is left as it was.
            _mainViewChannel = _mainViewChannel == ChannelDescription.DeskChannel ? ChannelDescription.TerminalChannel : ChannelDescription.DeskChannel;
            _hasChangedView = true;
            var mainVieLiveUrl = MainVideoViewModel.LiveUrl;
            var deputyViewLiveUrl = DeputyVideoViewModel.LiveUrl;
            MainVideoViewModel.LiveUrl = deputyViewLiveUrl;
            DeputyVideoViewModel.LiveUrl = mainVieLiveUrl;
        }
        private void OnAssistantChanged(object sender, AssistantChangedArgs e)
        {
            // Reacts only to changes for this course and the signed-in account.
            if (e.CourseId == _courseId && e.StudentId == _localDataManager.AccountId)
            {
                _platformManager.MainDispatcher.Invoke(async () =>
                {
                    // The role is updated even while notifications are suppressed. Only the hint
                    // and the roster reload are skipped.
                    IsStudent = !e.IsAssistant;
                    if (_forbidNotify)
                    {
                        return;
                    }
                    
                    string notifyStr = e.IsAssistant
                                   ? TranslateHelper.Translate(@"HasBeenSetAssistant")
                                   : TranslateHelper.Translate(@"HasBeenCancelAssistant");
                    _uiManager.ShowHintMessage(notifyStr);

                    // On promotion to assistant, the roster is refetched so the assistant sees
                    // current student states.
                    if (e.IsAssistant)
                    {
                        var students = await _trainingManager.GetSignedUpStudents(_courseId);
                        SetStudentState(students.ToList());
                    }
                });
            }
        }

        private void OnCourseTerminalChanged(object sender, CourseChannelChangedArgs e)
        {
            // Follows the server's live mode unless the user has toggled the view.
            if (!_hasChangedView)
            {
                _mainViewChannel = e.CourseLiveMode;
            }

            // An update without a download URL is ignored, and both players keep their current
            // streams.
            if (string.IsNullOrEmpty(e.Channel.DownLoadUrl))
            {
                return;
            }
          

            // With the desk feed in the main player, the terminal stream goes to the deputy, which
            // is made visible. With the terminal feed in the main player, it replaces the main
            // player's URL.
            if (_mainViewChannel == ChannelDescription.DeskChannel)
            {
                DeputyVideoViewModel.VideoStatus = ActivatorStatus.Loading;
                DeputyVideoViewModel.LiveUrl = e.Channel.DownLoadUrl;
                DeputyVideoViewModel.IsVisible = true;
            }

            if (_mainViewChannel == ChannelDescription.TerminalChannel)
            {
                DeputyVideoViewModel.VideoStatus = ActivatorStatus.Loading;
                MainVideoViewModel.LiveUrl = e.Channel.DownLoadUrl;
            }
        }

        private void OnCourseDetailUpdated(object sender, CourseDetailUpdateArgs e)
        {
            if (_courseId != e.CourseId)
            {
                return;
            }
            if (_forbidNotify)
            {
                return;
            }

            // Only the State item of the update matters. Updates without one are ignored.
            var courseStateItem = e.Items.ToList().FirstOrDefault(c => c.CourseDetailItemType == CourseDetailItemType.State);
            if (courseStateItem == null) return;
            var courseState = courseStateItem.GetValue<CourseState>();

            if (courseState == CourseState.HasEnded || courseState == CourseState.HasCanceled)
            {
                // The lock plus the _coursHasEnded flag make the prompt appear at most once per
                // page.
                lock (_locker)
                {
                    if (_coursHasEnded)
                        return;
                    _coursHasEnded = true;
                    Logger.WriteLineError(@"Course Ended");

                    // The message box is awaited on the main dispatcher. OnClosedRequest is called
                    // only when the returned result equals MessageBoxResult.Yes.
                    _platformManager.MainDispatcher.Invoke(async () =>
                    {
                        var result = await _uiManager.ShowMessageBoxAsync(@"Prompt", @"CourseEnded",
                         MessageBoxButtonEnum.Ok);
                        Logger.WriteLineError($"Click Button:{result.ToString()}");
                        if (result == MessageBoxResult.Yes)
                        {
                            OnClosedRequest();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Handles the desk stream as the mirror of OnCourseTerminalChanged. With the desk feed in
        /// the main player it goes to the main player; otherwise it goes to the deputy, which is
        /// shown in Loading status.
        /// </summary>
        private void OnCourseChannelDataChanged(object sender, CourseChannelChangedArgs e)
        {
            if (!_hasChangedView)
            {
                _mainViewChannel = e.CourseLiveMode;
            }
            if (string.IsNullOrEmpty(e.Channel.DownLoadUrl))
            {
                return;
            }

            if (_mainViewChannel == ChannelDescription.DeskChannel)
            {
                MainVideoViewModel.LiveUrl = e.Channel.DownLoadUrl;
            }

            if (_mainViewChannel == ChannelDescription.TerminalChannel)
            {
                DeputyVideoViewModel.VideoStatus = ActivatorStatus.Loading;
                DeputyVideoViewModel.LiveUrl = e.Channel.DownLoadUrl;
                DeputyVideoViewModel.IsVisible = true;
            }
        }

        #endregion

        #region External Methods

        public async void SetSignalNoSpeaking(string studentId, bool isSetNoSpeaking)
        {
            // A null or empty id does nothing. On success only this student's local flag changes;
            // the mute-all flag is not recomputed.
            if (!string.IsNullOrEmpty(studentId))
            {
                var result = await OnSetNoSpeaking(isSetNoSpeaking, new[] { studentId });
                _uiManager.ShowHintMessage(result ? TranslateHelper.Translate(@"Success") : TranslateHelper.Translate(@"Fail"));
                if (result)
                {
                    var student = Students.FirstOrDefault(s => s.StudentId == studentId);
                    if (student != null) student.IsNoSpeaking = isSetNoSpeaking;
                }
            }
        }

        private async void OnAllNoSpeakingExecute(object obj)
        {
            // The cast throws unless the parameter is a bool. The request targets every
            // non-assistant in the roster with the all-students flag set. If it fails, the flag is
            // set to the opposite value without sending again. Example: checking mute-all and
            // getting a failed request leaves AllNoSpeaking false.
            var isNoSpeaking = (bool)obj;
            var result = await OnSetNoSpeaking(isNoSpeaking, Students.Where(s => s.IsAssistant == false).Select(s => s.StudentId), true);
            if (!result)
            {
                SetAllNoSpeakingState(!isNoSpeaking);
            }
        }

        private async Task<bool> OnSetNoSpeaking(bool isNoSpeaking, IEnumerable<string> studentIds, bool isAllNoSpeaking = false)
        {
            // Maps the bool to NoSpeaking or Normal and passes the all-students flag through
            // unchanged.
            return await _trainingManager.SetStudentStateAsync(_courseId,
                            studentIds,
                            isNoSpeaking ? StudentState.NoSpeaking : StudentState.Normal, isAllNoSpeaking);
        }

        #endregion

        #region Internal Methods

        public async void Init()
        {
            var result = await _trainingManager.EnterClassAsync(_courseId);
            // Success needs both a Success result and a non-null chat table. Otherwise the
            // result's string form becomes the main player's error text.
            if (result.CourseResult == CourseResult.Success && result.ChatTable != null)
            {
                _teacherState = result.TeacherState;
                ChatViewModel = new ChatTablePageViewModel(result.ChatTable, true);
                CourseMemberViewModel = new GroupMemberListViewModel(result.ChatTable.Id, false);
                // The two view models are created after construction, so the page has to be told
                // they changed.
                OnPropertyChanged(() => ChatViewModel);
                OnPropertyChanged(() => CourseMemberViewModel);
                // If the course was already over when opened, no roster or channels are fetched
                // and the main player is set to Closed.
                if (_courseState == CourseState.HasCanceled || _courseState == CourseState.HasEnded)
                {
                    SetErrorText(@"CourseEnded");
                    MainVideoViewModel.VideoStatus = ActivatorStatus.Closed;
                }
                else
                {
                    // The roster is loaded before the channels. SetStudentState dereferences
                    // ChatViewModel, which is assigned just above.
                    SetStudentState(result.Students.ToList());
                    GetCourseChannels();
                }
            }
            else
            {
                SetErrorText(result.ToString());
            }
        }

        private async void GetCourseChannels()
        {
            CourseChannelData data;
            try
            {
                // A failure while fetching is logged and marks the main player as failed. A null
                // result or a null channel yields null URLs and the DeskChannel fallback.
                data = await _trainingManager.GetCourseChannelDataAsync(_courseId);
                var deskChannelUrl = data?.MainChannel?.DownLoadUrl;
                var terminalChannelUrl = data?.DeputyChannel?.DownLoadUrl;
                // Unlike the event handlers, this ignores _hasChangedView, so a retry reapplies
                // the server's live mode.
                _mainViewChannel = data?.CourseLiveMode ?? ChannelDescription.DeskChannel;
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    InitLiveVideo(deskChannelUrl, terminalChannelUrl);
                });
            }
            catch (Exception error)
            {
                MainVideoViewModel.VideoStatus = ActivatorStatus.Fail;
                Logger.WriteLineError($@"CourseLivePage Init Fail{error}");
            }
        }
        private void InitLiveVideo(string deskChannelUrl, string terminalChannelUrl)
        {

            // With no URL at all, the text depends on course and teacher state. For a started
            // course, NotEnter gives CourseNotStarted and OffLine gives TeacherHasOffline, both
            // without retry. Any other teacher state, or a course not in Started state, gives
            // LoadLiveFailed with retry. Every branch leaves the main player failed.
            if (string.IsNullOrEmpty(deskChannelUrl) && string.IsNullOrEmpty(terminalChannelUrl))
            {
                if (_courseState == CourseState.Started)
                {
                    if (_teacherState == TeacherState.NotEnter)
                    {
                        SetErrorText(@"CourseNotStarted");
                    }
                    else if (_teacherState == TeacherState.OffLine)
                    {
                        SetErrorText(@"TeacherHasOffline");
                    }
                    else
                    {
                        SetErrorText(@"LoadLiveFailed", true);
                        MainVideoViewModel.VideoStatus = ActivatorStatus.Fail;
                        return;
                    }
                }
                else
                {
                    SetErrorText(@"LoadLiveFailed", true);
                }

                MainVideoViewModel.VideoStatus = ActivatorStatus.Fail;
                return;
            }

            // With both URLs, the preferred channel goes to the main player and the other to the
            // deputy, which is made visible. With one URL, it goes to the main player and the
            // deputy is left unchanged. The terminal branch mirrors this.
            if (_mainViewChannel == ChannelDescription.DeskChannel)
            {
                if (!string.IsNullOrEmpty(deskChannelUrl) && !string.IsNullOrEmpty(terminalChannelUrl))
                {
                    MainVideoViewModel.LiveUrl = deskChannelUrl;
                    DeputyVideoViewModel.LiveUrl = terminalChannelUrl;
                    DeputyVideoViewModel.IsVisible = true;
                }

                if (!string.IsNullOrEmpty(deskChannelUrl) && string.IsNullOrEmpty(terminalChannelUrl))
                {
                    MainVideoViewModel.LiveUrl = deskChannelUrl;
                }

                if (string.IsNullOrEmpty(deskChannelUrl) && !string.IsNullOrEmpty(terminalChannelUrl))
                {
                    MainVideoViewModel.LiveUrl = terminalChannelUrl;
                }
            }
            else if (_mainViewChannel == ChannelDescription.TerminalChannel)
            {
                if (!string.IsNullOrEmpty(terminalChannelUrl) && !string.IsNullOrEmpty(deskChannelUrl))
                {
                    MainVideoViewModel.LiveUrl = terminalChannelUrl;
                    DeputyVideoViewModel.LiveUrl = deskChannelUrl;
                    DeputyVideoViewModel.IsVisible = true;
                }

                if (!string.IsNullOrEmpty(terminalChannelUrl) && string.IsNullOrEmpty(deskChannelUrl))
                {
                    MainVideoViewModel.LiveUrl = terminalChannelUrl;
                }

                if (string.IsNullOrEmpty(terminalChannelUrl) && !string.IsNullOrEmpty(deskChannelUrl))
                {
                    MainVideoViewModel.LiveUrl = deskChannelUrl;
                }
            }
            else
            {
                // Any other channel value is treated as a load failure, with a retry offered.
                SetErrorText(@"LoadLiveFailed", true);
                MainVideoViewModel.VideoStatus = ActivatorStatus.Fail;
            }
        }

        private void SetStudentState(IList<Student> studentlist)
        {
            try
            {
                // An empty list leaves the roster and all flags as they were.
                if (studentlist.Any())
                {
                    Students.Clear();
                    Students.AddRange(studentlist);
                    // set isStudent in case of assistant
                    if (studentlist.FirstOrDefault(s => s.StudentId == _localDataManager.AccountId && s.IsAssistant) != null)
                    {
                        IsStudent = false;
                    }

                    // set allNoSpeaking state 
                    if (studentlist.Where(s => s.IsNoSpeaking && s.IsAssistant == false).ToList().Count == studentlist.Where(s => s.IsAssistant == false).ToList().Count)
                    {
                        SetAllNoSpeakingState();
                    }
                    // set SendTextCommand in case of NoSpeaking
                    if (studentlist.FirstOrDefault(s => s.StudentId == _localDataManager.AccountId && s.IsNoSpeaking) != null)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            this.ChatViewModel.SendTextMessageCommand.IsEnabled = false;
                        });
                    }
                }
               
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"SetStudentState error:{ex}");
            }
        }

        private void OnSpeakingStateChanged(object sender, SpeakingStateChangedArgs e)
        {
            // Only the signed-in account's state in this course affects the send command.
            // ChatViewModel is null-checked because this event can arrive before Init has created
            // it.
            if (e.CourseId == _courseId && e.StudentId == _localDataManager.AccountId)
            {

                if (e.StudentState == StudentState.NoSpeaking)
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        if (ChatViewModel != null) ChatViewModel.SendTextMessageCommand.IsEnabled = false;
                        // The command state is updated even when notifications are suppressed;
                        // only the hint is skipped.
                        if (_forbidNotify)
                        {
                            return;
                        }
                        _uiManager.ShowHintMessage(TranslateHelper.Translate(@"HasBeenNoSpeaking"));
                    });
                }
                else
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        if (ChatViewModel != null) ChatViewModel.SendTextMessageCommand.IsEnabled = true;
                        if (_forbidNotify)
                        {
                            return;
                        }
                        _uiManager.ShowHintMessage(TranslateHelper.Translate(@"HasBeenCancelNoSpeaking"));
                    });
                }
            }
        }

        /// <summary>
        /// Also stops the course-ended handler before it records the end. An end that arrives while
        /// suppressed can therefore prompt on a later update.
        /// </summary>
        public void SetForbidNotify(bool isForbid)
        {
            _forbidNotify = isForbid;
        }

        private void SetAllNoSpeakingState(bool isAllNoSpeaking = true)
        {
            // Writes the backing field directly so the AllNoSpeaking setter does not send another
            // server request. Defaults to true.
            _allNoSpeaking = isAllNoSpeaking;
            OnPropertyChanged(() => AllNoSpeaking);
        }

        private void SetErrorText(string errorText, bool isShowRetry = false)
        {
            MainVideoViewModel.SetErrorText(errorText, isShowRetry);
        }

        #endregion
        #region IDisposable
        public override void Dispose()
        {
            // Detaches the same nine handlers attached in the constructor. The roster is then
            // cleared, both video view models are disposed and base disposal runs last.
            _trainingManager.SpeakingStateChanged -= OnSpeakingStateChanged;
            _trainingManager.CourseChannelDataChanged -= OnCourseChannelDataChanged;
            _trainingManager.CourseDetailUpdated -= OnCourseDetailUpdated;
            _trainingManager.CourseTerminalChanged -= OnCourseTerminalChanged;
            _trainingManager.AssistantChanged -= OnAssistantChanged;
            _trainingManager.AllSpeakingStateChanged -= OnAllSpeakingStateChanged;
            MainVideoViewModel.RetryEvent -= OnReTry;
            _trainingManager.TeacherHasLeft -= OnTeacherHasLeft;
            _vCloudClientManager.AccountRelogin -= OnRelogin;
            Students.Clear();
            MainVideoViewModel.Dispose();
            DeputyVideoViewModel.Dispose();
            base.Dispose();
        }
        #endregion
    }
}
