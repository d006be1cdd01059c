/*
 * Runs the student's side of a live course: two players, Desk and Terminal, each show one stream,
 * and one of them is full screen as the main view. The course's live mode decides which player is
 * the main one. The constructor subscribes to TeachingManager and player events, and Dispose
 * removes those subscriptions. After the course info loads, the student's own record sets the
 * assistant and chat flags, and then GetCourseChannels fills both players. Channel, terminal,
 * speaking and detail events then adjust the layout or close the page, and a player's retry
 * repeats the fetch.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    class StudentLiveCoursePageViewModel : AbstractCourseLivePageViewModel, IStudentLiveCoursePageViewModel
    {
        #region private fields

        /// <summary>
        /// Last live mode taken from a fetch or a channel event; TerminalChannel makes Terminal the
        /// main player and Desk the secondary one.
        /// </summary>
        private ChannelDescription _mainLiveMode;
        private bool _isAssistant;
        private int _selectedTabItemIndex;

        #endregion

        public LiveCourseViewModel DeskLive { get; private set; }
        public LiveCourseViewModel TerminalLive { get; private set; }

        public ICommand SwitchMainAndDeputyLiveCommand { get; }

        public bool IsAssistant
        {
            get
            {
                return _isAssistant;
            }
            set
            {
                if (_isAssistant != value)
                {
                    _isAssistant = value;
                    OnPropertyChanged(() => IsAssistant);
                }
            }
        }

        /// <summary>
        /// Tab index 1 belongs to assistants: OnAssistantChanged moves the selection back to 0 when
        /// this account loses the role.
        /// </summary>
        public int SelectedTabItemIndex
        {
            get
            {
                return _selectedTabItemIndex;
            }
            set
            {
                if (_selectedTabItemIndex != value)
                {
                    _selectedTabItemIndex = value;
                    OnPropertyChanged(() => SelectedTabItemIndex);
                }
            }
        }

        public StudentLiveCoursePageViewModel(LocalCourse course) : base(course)
        {
            _selectedTabItemIndex = 0;

            // Both players start hidden and are shown only once a download URL arrives; Desk
            // starts as the full-screen player.
            DeskLive = new LiveCourseViewModel("Desk") { IsVisible = false, IsFullScreen = true};
            TerminalLive = new LiveCourseViewModel("Terminal")
            {
                IsVisible = false
            };
            SwitchMainAndDeputyLiveCommand = new RelayCommand(SwitchMainAndDeputyLive);

            TeachingManager.CourseChannelDataChanged += OnCourseChannelDataChanged;
            TeachingManager.CourseTerminalChanged += OnCourseTerminalChanged;
            TeachingManager.CourseDetailUpdated += OnCourseDetailUpdated;
            TeachingManager.TeacherHasLeft += OnTeacherHasLeft;

            DeskLive.RetryEvent += OnReTry;
            TerminalLive.RetryEvent += OnReTry;
        }

        protected override async Task InitializeAfterGetCourseInfo()
        {
            await base.InitializeAfterGetCourseInfo();

            // If the account is not in the student list, IsAssistant stays false and the send
            // command keeps its current state.
            var student = CourseInfo.Students.FirstOrDefault(s => s.StudentId == AccountId);
            if (student != null)
            {
                IsAssistant = student.IsAssistant;
                ChatArea.SendTextMessageCommand.IsEnabled = !student.IsNoSpeaking;
            }

            await GetCourseChannels();
        }

        /// <summary>
        /// Returns true only for a started course whose teacher state is neither NotEnter nor
        /// OffLine, and sets the matching message key otherwise; any other teacher state passes.
        /// </summary>
        private bool InitializeCourse(CourseInfo courseInfo)
        {
            if (courseInfo.Course.State == CourseState.Started)
            {
                switch (courseInfo.TeacherState)
                {
                    case TeacherState.NotEnter:
                        UpdateCourseStateMessage("TeacherNotEnter");
                        return false;
                    case TeacherState.OffLine:
                        UpdateCourseStateMessage("TeacherHasOffline");
                        return false;
                }
            }
            else
            {
                UpdateCourseStateMessage("CourseNotStarted");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A retry from either player fetches and lays out both channels again, not just the player
        /// that raised it.
        /// </summary>
        private async void OnReTry(object sender, EventArgs e)
        {
            await GetCourseChannels();
        }

        protected override async void CancelFobidSpeakingForAll(object obj)
        {
            // Runs only if some listed member is muted. It sends the ids of every non-assistant in
            // Members, which can be fewer than AllMembers, and updates local flags only after the
            // server accepts.
            if (Members.Any(m => m.IsNoSpeaking))
            {
                var res = await TeachingManager.SetStudentStateAsync(CourseId,
                    Members.Where(m => !m.IsAssistant).Select(m => m.Id),
                    StudentState.Normal, true);

                if (res)
                {
                    UpdateMemberIsNoSpeaking(false);
                }
                else
                {
                    UiManager.ShowHintMessage("CancelNoSpeakingFailed");
                }
            }
        }

        protected override async void ForbidSpeakingForAll(object obj)
        {
            // The check includes assistants, so one unmuted assistant alone is enough to send the
            // request, even though only non-assistants are muted.
            if (Members.Any(m => !m.IsNoSpeaking))
            {
                var res = await TeachingManager.SetStudentStateAsync(CourseId,
                    Members.Where(m => !m.IsAssistant).Select(m => m.Id),
                    StudentState.NoSpeaking, true);

                if (res)
                {
                    UpdateMemberIsNoSpeaking(true);
                }
                else
                {
                    UiManager.ShowHintMessage("NoSpeakingFailed");
                }
            }
        }

        /// <summary>
        /// Only local flags change here; assistants keep their current value.
        /// </summary>
        private void UpdateMemberIsNoSpeaking(bool value)
        {
            foreach (var member in Members.Where(m => !m.IsAssistant))
            {
                member.IsNoSpeaking = value;
            }
        }

        private void OnTeacherHasLeft(object sender, string e)
        {
            // Player and message changes go through the main dispatcher because the event can
            // arrive off the UI thread.
            PlatformManager.MainDispatcher.Invoke(new Action(() =>
            {
                CourseStateMessage = "TeacherHasOffline";
                DeskLive.IsVisible = false;
                DeskLive.CloseVideoPlayer();

                TerminalLive.IsVisible = false;
                TerminalLive.CloseVideoPlayer();
            }));
        }

        protected override void OnAssistantChanged(object sender, AssistantChangedArgs e)
        {
            if (e.CourseId == CourseId)
            {
                // Every member's assistant flag for this course is cleared before the base handler
                // runs, those hidden by the search too.
                foreach (var m in AllMembers)
                {
                    m.IsAssistant = false;
                }

                // Only a change about this account updates IsAssistant; changes about other
                // students only clear the flags above before the base handler runs.
                if (e.StudentId == AccountId)
                {
                    IsAssistant = e.IsAssistant;
                    if (SelectedTabItemIndex == 1 && !IsAssistant)
                    {
                        SelectedTabItemIndex = 0;
                    }
                }
            }

            // The base handler runs for every event, including those for other courses.
            base.OnAssistantChanged(sender, e);
        }

        private void OnCourseDetailUpdated(object sender, CourseDetailUpdateArgs e)
        {
            if (CourseId != e.CourseId)
            {
                return;
            }

            // Only the State item matters here; other detail items are ignored.
            var courseStateItem = e.Items.FirstOrDefault(c=>c.CourseDetailItemType == CourseDetailItemType.State);
            if (courseStateItem != null)
            {
                var state = courseStateItem.GetValue<CourseState>();
                if (state == CourseState.HasEnded || state == CourseState.HasCanceled)
                {
                    // For an ended or canceled course, a modal prompt is shown on the UI thread
                    // and the page closes only when it returns Ok.
                    PlatformManager.MainDispatcher.Invoke(new Action(() =>
                    {
                        if (UiManager.ShowMessageBox("Prompt", "CourseEnded", Common.Enums.MessageBoxButtonEnum.Ok) == Common.Enums.MessageBoxResult.Ok)
                        {
                            OnClosedRequest();
                        }
                    }));

                }
            }
        }

        protected override void OnSpeakingStateChanged(object sender, SpeakingStateChangedArgs e)
        {
            base.OnSpeakingStateChanged(sender, e);

            // The base handler runs first; text chat is then enabled only while this student's
            // state is Normal.
            if (e.CourseId == CourseId && e.StudentId == AccountId)
            {
                PlatformManager.MainDispatcher.Invoke(new Action(() =>
                {
                    ChatArea.SendTextMessageCommand.IsEnabled = e.StudentState == StudentState.Normal;
                }));
            }
        }

        private void OnCourseTerminalChanged(object sender, CourseChannelChangedArgs e)
        {
            // Events with an empty URL are ignored, so the current layout stays.
            if (!string.IsNullOrEmpty(e.Channel.DownLoadUrl))
            {
                UpdateCourseStateMessage(null);
                _mainLiveMode = e.CourseLiveMode;

                TerminalLive.LiveUrl = e.Channel.DownLoadUrl;
                TerminalLive.IsVisible = true;

                // In terminal mode Terminal becomes main and Desk is hidden if it has no stream.
                // In desk mode with a Desk stream, the full-screen flags are left as they are.
                if (_mainLiveMode == ChannelDescription.TerminalChannel)
                {
                    TerminalLive.IsFullScreen = true;
                    DeskLive.IsFullScreen = false;

                    if (string.IsNullOrEmpty(DeskLive.LiveUrl))
                    {
                        DeskLive.IsVisible = false;
                    }
                }
                else if (string.IsNullOrEmpty(DeskLive.LiveUrl))
                {
                    // Desk mode but no Desk stream: Terminal is the only player and takes full
                    // screen.
                    DeskLive.IsVisible = false;
                    TerminalLive.IsFullScreen = true;
                }
            }
        }

        private void OnCourseChannelDataChanged(object sender, CourseChannelChangedArgs e)
        {
            if (!string.IsNullOrEmpty(e.Channel.DownLoadUrl))
            {
                UpdateCourseStateMessage(null);
                _mainLiveMode = e.CourseLiveMode;

                DeskLive.IsVisible = true;
                DeskLive.LiveUrl = e.Channel.DownLoadUrl;

                // In terminal mode, Desk stays main until Terminal has its own URL, and then
                // Terminal takes over.
                if (_mainLiveMode == ChannelDescription.TerminalChannel)
                {
                    if (!string.IsNullOrEmpty(TerminalLive.LiveUrl))
                    {
                        TerminalLive.IsVisible = true;
                        TerminalLive.IsFullScreen = true;
                        DeskLive.IsFullScreen = false;
                    }
                }
                else
                {
                    // In desk mode Desk is always main once its stream arrives.
                    DeskLive.IsFullScreen = true;
                    TerminalLive.IsFullScreen = false;
                }
            }
        }

        /// <summary>
        /// Flips both flags, which swaps main and secondary only while exactly one player is full
        /// screen.
        /// </summary>
        private void SwitchMainAndDeputyLive()
        {
            DeskLive.IsFullScreen = !DeskLive.IsFullScreen;
            TerminalLive.IsFullScreen = !TerminalLive.IsFullScreen;
        }

        /// <summary>
        /// Main and deputy URLs map by mode: terminal mode puts main on Terminal and deputy on
        /// Desk, and the other mode does the reverse. With only a deputy URL, its player goes full
        /// screen and the other is hidden. For example, in terminal mode with only a deputy URL,
        /// Desk shows it full screen and Terminal is hidden.
        /// </summary>
        private async Task GetCourseChannels()
        {
            try
            {
                // Stops before any network call when the course or teacher is not ready; the state
                // message set there stays on screen.
                if (!InitializeCourse(CourseInfo))
                {
                    return;
                }

                var data = await TeachingManager.GetCourseChannelDataByStudentAsync(CourseId);
                string mainUrl = data?.MainChannel?.DownLoadUrl;
                string vicUrl = data?.DeputyChannel?.DownLoadUrl;

                DeskLive.IsVisible = true;
                UpdateCourseStateMessage(null);

                _mainLiveMode = data.CourseLiveMode;
                if (_mainLiveMode == ChannelDescription.TerminalChannel)
                {   
                    if (!string.IsNullOrEmpty(mainUrl))
                    {
                        TerminalLive.LiveUrl = mainUrl;
                        TerminalLive.IsFullScreen = true;
                        TerminalLive.IsVisible = true;
                    }
                    if (!string.IsNullOrEmpty(vicUrl))
                    {
                        DeskLive.LiveUrl = vicUrl;
                        DeskLive.IsVisible = true;
                        DeskLive.IsFullScreen = false;

                        if (string.IsNullOrEmpty(mainUrl))
                        {
                            TerminalLive.IsVisible = false;
                            DeskLive.IsFullScreen = true;
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(mainUrl))
                    {
                        DeskLive.LiveUrl = mainUrl;
                        DeskLive.IsFullScreen = true;
                        DeskLive.IsVisible = true;
                    }
                    if (!string.IsNullOrEmpty(vicUrl))
                    {
                        TerminalLive.LiveUrl = vicUrl;
                        TerminalLive.IsVisible = true;
                        TerminalLive.IsFullScreen = false;

                        if (string.IsNullOrEmpty(mainUrl))
                        {
                            DeskLive.IsVisible = false;
                            TerminalLive.IsFullScreen = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the fetch or layout marks Desk as failed and is logged, and the
                // retry event can start the fetch again.
                DeskLive.VideoStatus = ActivatorStatus.Fail;
                Logger.WriteLineError($"Student live course page initialize{e}");
            }
        }

        /// <summary>
        /// Dispose runs first, so handlers are detached and players closed before the base close
        /// runs.
        /// </summary>
        protected override void OnClosedRequest()
        {
            Dispose();
            base.OnClosedRequest();
        }

        public override void Dispose()
        {
            base.Dispose();

            TeachingManager.CourseChannelDataChanged -= OnCourseChannelDataChanged;
            TeachingManager.CourseTerminalChanged -= OnCourseTerminalChanged;
            TeachingManager.CourseDetailUpdated -= OnCourseDetailUpdated;
            TeachingManager.TeacherHasLeft -= OnTeacherHasLeft;

            DeskLive.RetryEvent -= OnReTry;
            TerminalLive.RetryEvent -= OnReTry;
            // Players are closed after the unsubscribes, so no channel event can reopen them
            // during teardown.
            TerminalLive.CloseVideoPlayer();
            DeskLive.CloseVideoPlayer();
        }
    }
}
