/*
 * Drives the live page of a course that streams a terminal picture and a desk picture, with mute
 * controls for single students and for the whole class. The constructor wires the managers, builds
 * both video view models hidden and starts a terminal refresh, and each TerminalsChanged event
 * then reorders the Terminals list on the main dispatcher. Starting the course asks the teaching
 * manager for a channel, can first finish an earlier course that is still running, and then shows
 * both videos with the chosen one full screen. Selecting a terminal forwards it to LiveTerminal
 * while ChangTerminalLive is true, and each collapse or expand of LiveTerminal checks again that a
 * terminal is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    class LiveUsCoursePageViewModel : AbstractCourseLivePageViewModel, ILiveUsCoursePageViewModel
    {
        private readonly ILiveUSManager _liveUsManager;
        private readonly IUIManager _uiManager;
        private readonly LocalCourse _course;
        /// <summary>
        /// Backs IsStarted, which only StartCourse sets to true, once a channel has been granted.
        /// </summary>
        private bool _isStart;
        private TerminalViewModel _selectedTerminal;

        #region Properties

        public LiveUsViewModel LiveTerminal { get; }
        public LiveDeskViewModel LiveDesk { get; }

        public ButtonCommand FinishCourseCommand { get; }
        public ButtonCommand StartCourseCommand { get; }
        public ICommand SwitchTerminalAndDeskCommand { get; }

        /// <summary>
        /// Set once from the course state in the constructor; nothing in this class updates it
        /// afterwards.
        /// </summary>
        public bool HasEnded { get; set; }

        public bool IsStarted
        {
            get
            {
                return _isStart;
            }
            set
            {
                if (_isStart != value)
                {
                    _isStart = value;
                    OnPropertyChanged(() => IsStarted);
                }
            }
        }

        public ObservableCollection<TerminalViewModel> Terminals { get; private set; }

        public TerminalViewModel SelectedTerminal
        {
            get
            {
                return _selectedTerminal;
            }
            set
            {
                // Reassigning the same terminal does nothing, so the video is not restarted.
                if (_selectedTerminal != value)
                {
                    _selectedTerminal = value;
                    // When ChangTerminalLive is false the selection changes without switching the
                    // video, so the selection can be set without touching the player.
                    if (ChangTerminalLive)
                    {
                        LiveTerminal.ChangTerminal(_selectedTerminal);
                    }
                    this.OnPropertyChanged(() => SelectedTerminal);
                }
            }
        }

        public bool ChangTerminalLive { get; set; }

        #endregion

        #region Constructor

        public LiveUsCoursePageViewModel(LocalCourse course) : base(course)
        {
            Terminals = new ObservableCollection<TerminalViewModel>();

            // Defaults to true, so picking a terminal switches the terminal video at once.
            ChangTerminalLive = true;

            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _liveUsManager = AppManager.Instance.GetManager<ILiveUSManager>();

            _course = course;
            Title = _course.Name;
            HasEnded = _course.State == CourseState.HasEnded;

            // Both players start hidden; StartCourse makes them visible only after a channel is
            // granted.
            LiveTerminal = new LiveUsViewModel()
            {
                IsVisible = false
            };

            LiveDesk = new LiveDeskViewModel
            {
                IsVisible = false
            };

            FinishCourseCommand = new ButtonCommand(FinishCourse, "FinishCourse");
            StartCourseCommand = new ButtonCommand(StartCourse, "StartCourse");
            SwitchTerminalAndDeskCommand = new RelayCommand(SwitchTerminalAndDeskLive);
            // Both subscriptions are undone in Dispose; otherwise the manager and the player would
            // keep referencing this page and calling into it after it closed.
            _liveUsManager.TerminalsChanged += OnTerminalsChanged;
            LiveTerminal.PropertyChanged += LiveTerminal_PropertyChanged;
            // LoadTerminals is async void, so the constructor returns before the refresh ends;
            // Terminals is filled only by OnTerminalsChanged.
            LoadTerminals();
        }

        private void LiveTerminal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of IsCollapse, whether opening or closing, runs StartTeminalLive again.
            if (e.PropertyName == nameof(LiveTerminal.IsCollapse))
            {
                StartTeminalLive();
            }
        }
        
        private void StartTeminalLive()
        {
            // With no terminals the terminal pane is forced back to collapsed and a hint is shown,
            // so it never stays open with nothing to play.
            if (Terminals == null || !Terminals.Any())
            {
                LiveTerminal.IsCollapse = true;
                _uiManager.ShowHintMessage("NoTerminalsToLive");
                return;
            }
            // The first entry is the top of the online-first order built in OnTerminalsChanged; it
            // is chosen only while the pane is open and nothing is selected yet, and going through
            // the SelectedTerminal setter also starts its video.
            if (!LiveTerminal.IsCollapse && SelectedTerminal == null)
            {
                SelectedTerminal = Terminals.FirstOrDefault();
            }
        }

        #endregion

        #region Functions

        protected override async void CancelFobidSpeakingForAll(object obj)
        {
            // Skipped when no member is muted; otherwise the id of every member is sent, not only
            // the muted ones, and the local flags are cleared only after the server reports
            // success.
            if (Members.Any(m => m.IsNoSpeaking))
            {
                if (await TeachingManager.SetStudentStateAsync(CourseId, Members.Select(m => m.Id), StudentState.Normal,
                    true))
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
            // Sends the whole class only if at least one member can still speak; local flags
            // change only on success.
            if (Members.Any(m => !m.IsNoSpeaking))
            {
                if (await TeachingManager.SetStudentStateAsync(CourseId, Members.Select(m => m.Id), StudentState.NoSpeaking,
                    true))
                {
                    UpdateMemberIsNoSpeaking(true);
                }
                else
                {
                    UiManager.ShowHintMessage("NoSpeakingFailed");
                }
            }
        }

        private void UpdateMemberIsNoSpeaking(bool value)
        {
            // The foreach casts each member to LiveUsCourseMemberViewModel, so Members must hold
            // only that type; each setter also writes the flag into the member's Student.
            foreach (LiveUsCourseMemberViewModel m in Members)
            {
                m.IsNoSpeaking = value;
            }
        }
        private void SwitchTerminalAndDeskLive(object args)
        {
            // args is the view model whose pane was clicked; it becomes full screen and the other
            // pane loses full screen. Clicking the pane that is already full screen, or passing
            // anything else, changes nothing.
            if (args is LiveUsViewModel && LiveTerminal.IsFullScreen == false)
            {
                LiveTerminal.IsFullScreen = true;
                LiveDesk.IsFullScreen = false;
            }
            else if (args is LiveDeskViewModel && LiveDesk.IsFullScreen == false)
            {
                LiveDesk.IsFullScreen = true;
                LiveTerminal.IsFullScreen = false;
            }
        }

        private async void StartCourse(object parameter)
        {
            // Any parameter other than the text "Terminal" selects the desk channel; parameter
            // must not be null, since ToString is called on it.
            ChannelDescription channelDescription = parameter.ToString() == "Terminal"
                    ? ChannelDescription.TerminalChannel
                    : ChannelDescription.DeskChannel;
            CourseStartedInfo info = await TeachingManager.StartCourseAsync(_course.Id, channelDescription);
            // BeforeCourseNotEnd means another course, info.CourseId, is still running. On Yes
            // that course is finished and StartCourse calls itself with the same parameter; on No,
            // or when finishing fails, the start button stays shown.
            if (info.Result == CourseResult.BeforeCourseNotEnd)
            {
                StartCourseCommand.IsVisible = true;
                if ((UiManager.ShowMessageBox("Warning", CourseResult.BeforeCourseNotEnd.ToString(),
                    MessageBoxButtonEnum.YesNo, null)) == MessageBoxResult.Yes)
                {
                    if (await TeachingManager.FinishCourseAsync(info.CourseId) == CourseResult.Success)
                    {
                        StartCourse(parameter);
                    }
                    else
                    {
                        UiManager.ShowHintMessage("FinishCourseFailed");
                    }
                }
            }
            else if (info.ChannelData == null)
            {
                UiManager.ShowHintMessage(info.Result.ToString());
                StartCourseCommand.IsVisible = true;
            }
            else
            {
                StartCourseCommand.IsVisible = false;
                string param = parameter.ToString();
                // Example: "Terminal" gives the terminal full screen and expanded with the desk
                // collapsed; "Desk", or any other value, gives the reverse.
                LiveTerminal.IsVisible = true;
                LiveDesk.IsVisible = true;
                LiveTerminal.IsFullScreen = param == "Terminal";
                LiveTerminal.IsCollapse = !LiveTerminal.IsFullScreen;
                LiveDesk.IsFullScreen = !LiveTerminal.IsFullScreen;
                LiveDesk.IsCollapse = !LiveDesk.IsFullScreen;
                // The desk view gets the upload address of the granted channel before RaiseStarted
                // is called.
                LiveDesk.UploadUrl = info.ChannelData.UpLoadUrl;
                IsStarted = true;
                LiveDesk.RaiseStarted();
                // Only the terminal case picks a terminal at once; in the desk case this waits
                // until the terminal pane is expanded, through LiveTerminal_PropertyChanged.
                if (param == "Terminal")
                {
                    StartTeminalLive();
                }
            }
        }

        private async void FinishCourse(object obj)
        {
            // The page closes only when the server confirms the finish; on failure it stays open
            // and shows a hint.
            if (await TeachingManager.FinishCourseAsync(_course.Id) == CourseResult.Success)
            {
                OnClosedRequest();
            }
            else
            {
                UiManager.ShowHintMessage("FinishCourseFailed");
            }
        }
        protected override void OnClosedRequest()
        {
            // Dispose runs before the base close request, so the class is left and both players
            // are closed first.
            this.Dispose();
            base.OnClosedRequest();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Leaving the class and stopping the pusher come after the base cleanup and before the
            // events are unhooked and the players closed.
            LeaveClass();
            TeachingManager.StopPusher();
            _liveUsManager.TerminalsChanged -= OnTerminalsChanged;
            LiveTerminal.PropertyChanged -= LiveTerminal_PropertyChanged;
            LiveTerminal.CloseVideoPlayer();
            LiveDesk.CloseVideoPlayer();
        }

        public void LeaveClass()
        {
            TeachingManager.LeaveClass(_course?.Id);
        }


        /// <summary>
        /// Exceptions are caught and logged because an async void method has no caller to observe
        /// them; IsBusy is cleared in finally on both outcomes.
        /// </summary>
        public async void LoadTerminals()
        {
            try
            {
                IsBusy = true;
                await _liveUsManager.RefreshTerminalsAsync(string.Empty, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RefreshTerminalsAsync ex:{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnTerminalsChanged(object sender, EventArgs e)
        {
            // Orders online terminals first and, within each group, the newest CreateTime first;
            // Terminals is then brought into this same order. A null or empty result clears the
            // list.
            var newTerminals = _liveUsManager.Terminals?.OrderByDescending(m => m.IsOnline).ThenByDescending(m => m.CreateTime).ToList();
            // This early clear also goes through the dispatcher, as the update below does.
            if (newTerminals == null || !newTerminals.Any())
            {
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    Terminals.Clear();
                });
                return;
            }

            PlatformManager.MainDispatcher.Invoke(() =>
            {
                // Each pass puts newTerminals[i] at position i. An existing view model is reused
                // and only its online flag is refreshed, so SelectedTerminal keeps pointing at it;
                // a new one is appended and then moved into place. Example: Terminals [A, B, X]
                // and new order [B, A]: pass 0 moves B from 1 to 0, giving [B, A, X], and removes
                // X; pass 1 finds A already at 1.
                for (int i = 0; i < newTerminals.Count; i++)
                {
                    var terminal = newTerminals[i];

                    var v = Terminals.FirstOrDefault(m => m.CurrentTerminalInfo.Id == terminal.Id);
                    if (v != null)
                    {
                        v.IsTerminalOnline = terminal.IsOnline;

                    }
                    else
                    {
                        v = new TerminalViewModel(terminal, false);
                        Terminals.Add(v);
                    }

                    var index = Terminals.IndexOf(v);
                    if (index != i)
                    {
                        Terminals.Move(index, i);
                    }

                    // 删除
                    var newIds = newTerminals.Select(m => m.Id);
                    var itemToRemove = Terminals.Where(m => !newIds.Contains(m.CurrentTerminalInfo.Id)).ToList();
                    foreach (var item in itemToRemove)
                    {
                        Terminals.Remove(item);
                    }
                }
            });
        }

        #endregion
    }

    /// <summary>
    /// Wraps one Student for the member list. Each command calls the teaching manager for this
    /// student only and changes the local flag on success; the IsNoSpeaking and IsAssistant setters
    /// also write the value back into the wrapped Student.
    /// </summary>
    public class LiveUsCourseMemberViewModel : ViewModel
    {
        private Student _member;
        private StudentState _state;
        private readonly string _courseId;
        private readonly ITeachingManager _teachingManager;
        private readonly IUIManager _uiManager;

        private bool _isNoSpeaking;

        private bool _isAssistant;

        #region Properties

        public byte[] DisplaySmallAvatar
        {
            get
            {
                // An empty avatar array falls back to the default avatar; SmallAvatar itself must
                // not be null, because Any throws on null.
                if (!_member.SmallAvatar.Any())
                {
                    return Common.Utilities.LoadImageHelper.LoadDefaultUserAvatar();
                }
                return _member.SmallAvatar;
            }
        }

        public bool IsNoSpeaking
        {
            get { return _isNoSpeaking; }
            set
            {
                if (_isNoSpeaking != value)
                {
                    _isNoSpeaking = value;
                    _member.IsNoSpeaking = value;
                    OnPropertyChanged(() => IsNoSpeaking);
                }
            }
        }

        public bool IsAssistant
        {
            get { return _isAssistant; }
            set
            {
                // Writing through to _member keeps the Student flag that SetAssistant and
                // CancelAssistant check in step with this property.
                if (value != _isAssistant)
                {
                    _isAssistant = value;
                    _member.IsAssistant = value;
                    OnPropertyChanged(() => IsAssistant);
                }
            }
        }

        public string Id { get; }
        public ButtonCommand ForbidSpeakingCommand { get; }
        public ButtonCommand SetAssistantCommand { get; }
        public ButtonCommand CancelForbidSpeakingCommand { get; }
        public ButtonCommand CancelAssistantCommand { get; }

        #endregion

        #region Constructor

        public LiveUsCourseMemberViewModel(Student member, string courseId)
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _teachingManager = AppManager.Instance.GetManager<ITeachingManager>();
            _courseId = courseId;
            _member = member;
            // The initial flags go straight into the fields, so there is no change notification
            // and no write-back to the Student.
            _isNoSpeaking = _member.IsNoSpeaking;
            _isAssistant = _member.IsAssistant;

            Description = member.Name;
            Id = member.StudentId;

            ForbidSpeakingCommand = new ButtonCommand(ForbidSpeaking, "NoSpeaking");
            CancelForbidSpeakingCommand = new ButtonCommand(CancelForbidSpeaking, "CancelNoSpeaking");
            SetAssistantCommand = new ButtonCommand(SetAssistant, "SetAssistant");
            CancelAssistantCommand = new ButtonCommand(CancelAssistant, "CancelAssistant");
        }
        #endregion

        private async void CancelAssistant(object obj)
        {
            // Guarded by the Student flag, so the server is not called when the member is not an
            // assistant; the speaking commands below have no such guard.
            if (_member.IsAssistant)
            {
                if (await _teachingManager.AppointOrCancelAssistantAsync(_courseId, Id, false))
                {
                    IsAssistant = false;
                }
                else
                {
                    _uiManager.ShowHintMessage("CancelAssistantFailed");
                }
            }
        }

        private async void SetAssistant(object obj)
        {
            if (!_member.IsAssistant)
            {
                if (await _teachingManager.AppointOrCancelAssistantAsync(_courseId, Id, true))
                {
                    IsAssistant = true;
                }
                else
                {
                    _uiManager.ShowHintMessage("SetAssistantFailed");
                }
            }
        }

        private async void CancelForbidSpeaking(object obj)
        {
            // Sends only this student's id, with false as the last argument, unlike the class-wide
            // commands on the page, which pass true.
            if (await _teachingManager.SetStudentStateAsync(_courseId, new[] { _member.StudentId },
                StudentState.Normal, false))
            {
                IsNoSpeaking = false;
            }
            else
            {
                _uiManager.ShowHintMessage("CancelNoSpeakingFailed");
            }
        }

        /// <summary>
        /// 禁言
        /// </summary>
        /// <param name="obj"></param>
        private async void ForbidSpeaking(object obj)
        {
            if (await _teachingManager.SetStudentStateAsync(_courseId, new List<string> { Id },
                StudentState.NoSpeaking, false))
            {
                IsNoSpeaking = true;
            }
            else
            {
                _uiManager.ShowHintMessage("NoSpeakingFailed");
            }
        }
    }
}
