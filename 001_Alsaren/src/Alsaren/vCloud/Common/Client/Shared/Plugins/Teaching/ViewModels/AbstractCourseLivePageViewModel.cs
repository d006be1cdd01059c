/*
 * Base view model for a live course page. On construction it asks the teaching manager to enter
 * the class, then either shows a state message or builds the chat area and the member list from
 * the returned course info. The full member list is kept in _allMembers, and Members is either
 * that same list or a filtered copy produced by the search bar. Speaking-state and assistant
 * events from the teaching manager update member view models in the full list, and Dispose
 * detaches those handlers. Subclasses supply the forbid-speaking commands and can continue setup
 * in InitializeAfterGetCourseInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    internal abstract class AbstractCourseLivePageViewModel : BasePageViewModel, IAbstractCoursePageViewModel
    {
        /// <summary>
        /// What the page shows: the same instance as _allMembers when the search text is empty,
        /// otherwise a new filtered list.
        /// </summary>
        private IList<LiveUsCourseMemberViewModel> _members;

        /// <summary>
        /// Complete member list, built once when entering the class succeeds. It stays null until
        /// then, so every lookup on it is null-guarded.
        /// </summary>
        private List<LiveUsCourseMemberViewModel> _allMembers;

        private ChatViewModel _charArea;

        private string _courseStateMessage;

        protected ITeachingManager TeachingManager { get; }

        protected IUIManager UiManager { get; }

        protected IPlatformManager PlatformManager { get; }

        public string CourseId { get; }

        protected string AccountId { get; }

        /// <summary>
        /// Every member, whatever the search shows; empty before the members load.
        /// </summary>
        protected IEnumerable<LiveUsCourseMemberViewModel> AllMembers => _allMembers ?? Enumerable.Empty<LiveUsCourseMemberViewModel>();

        public IList<LiveUsCourseMemberViewModel> Members
        {
            get { return _members; }

            private set
            {
                // Lists compare by reference here, so assigning the instance already shown (an
                // empty search while unfiltered) raises no change notification.
                if (!Equals(_members, value))
                {
                    _members = value;
                    OnPropertyChanged(() => Members);
                }
            }
        }

        public ChatViewModel ChatArea
        {
            get { return _charArea; }

            private set
            {
                if (!Equals(_charArea, value))
                {
                    _charArea = value;
                    OnPropertyChanged(() => ChatArea);
                }
            }
        }

        public PrimarySearchBarViewModel SearchViewModel { get; private set; }

        public ButtonCommand ForbidSpeakingForAllCommand { get; }

        public ButtonCommand CancelForbidSpeakingForAllCommand { get; }

        public string Title { get; protected set; }

        public string CourseStateMessage
        {
            get { return _courseStateMessage; }

            set
            {
                if (_courseStateMessage != value)
                {
                    _courseStateMessage = value;
                    OnPropertyChanged(() => CourseStateMessage);
                }
            }
        }

        protected CourseInfo CourseInfo { get; private set; }

        /// <summary>
        /// Managers, the search bar and the commands are set up before Initialize runs, because
        /// Initialize uses TeachingManager and may set Members. Initialize is not awaited: the
        /// constructor continues at its first await, and the three event subscriptions below
        /// follow.
        /// </summary>
        protected AbstractCourseLivePageViewModel(LocalCourse course)
        {
            Title = course.Name;
            CourseId = course.Id;
            
            var dm = AppManager.Instance.GetManager<ILocalDataManager>();
            AccountId = dm.AccountId;
            
            TeachingManager = AppManager.Instance.GetManager<ITeachingManager>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();

            SearchViewModel = new PrimarySearchBarViewModel(OnSearch);
            SearchViewModel.PropertyChanged += SearchViewModel_PropertyChanged;

            ForbidSpeakingForAllCommand = new ButtonCommand(ForbidSpeakingForAll, "NoSpeakingAll");
            CancelForbidSpeakingForAllCommand = new ButtonCommand(CancelFobidSpeakingForAll,
                "CancelNoSpeaking");


            Initialize();

            TeachingManager.AllSpeakingStateChanged += OnAllSpeakingStateChanged;
            TeachingManager.SpeakingStateChanged += OnSpeakingStateChanged;
            TeachingManager.AssistantChanged += OnAssistantChanged;
        }

        protected abstract void CancelFobidSpeakingForAll(object obj);

        protected virtual void OnAssistantChanged(object sender, AssistantChangedArgs e)
        {
            if (e.CourseId == CourseId)
            {
                // Looked up in _allMembers, not the filtered Members, so a student hidden by the
                // search is updated too and shows the change when the filter clears.
                var source = _allMembers?.FirstOrDefault(m => m.Id == e.StudentId);
                if (source != null)
                    source.IsAssistant = e.IsAssistant;
            }
        }

        /// <summary>
        /// Marks a single student as muted or not. Events for other courses, or events that arrive
        /// before the members load, are ignored.
        /// </summary>
        protected virtual void OnSpeakingStateChanged(object sender, SpeakingStateChangedArgs e)
        {
            if (e.CourseId == CourseId)
            {
                var source = _allMembers?.FirstOrDefault(m => m.Id == e.StudentId);
                if (source != null)
                    source.IsNoSpeaking = e.StudentState == Protocol.Infrastructures.StudentState.NoSpeaking;
            }
        }

        /// <summary>
        /// Applies a batch of per-student states from one event. Each student missing from the list
        /// is skipped on its own without stopping the rest.
        /// </summary>
        private void OnAllSpeakingStateChanged(object sender, AllSpeakingStateChangedArgs e)
        {
            if (e.CourseId == CourseId)
            {
                foreach (var studentState in e.StudentSpeakingStates)
                {
                    var source = _allMembers?.FirstOrDefault(s => s.Id == studentState.StudentId);
                    if (source != null)
                        source.IsNoSpeaking = studentState.StudentState == Protocol.Infrastructures.StudentState.NoSpeaking;
                }
            }

        }

        protected abstract void ForbidSpeakingForAll(object obj);

        /// <summary>
        /// Matches by case-insensitive substring on Description: both sides are upper-cased before
        /// Contains, so the keyword "li" matches "Alice". An empty or null keyword restores the
        /// full list. With a keyword but no loaded members, Members is left as it was.
        /// </summary>
        private void OnSearch()
        {
            var keyword = SearchViewModel.SearchBarText;
            if (string.IsNullOrEmpty(keyword))
            {
                Members = _allMembers;
                return;
            }

            if (_allMembers != null && _allMembers.Any())
            {
                Members = _allMembers
                    .Where(m => m.Description.ToUpperInvariant().Contains(keyword.ToUpperInvariant()))
                    .ToList();
            }
        }

        /// <summary>
        /// Re-runs the search on every change of the search text, in addition to the callback
        /// handed to the search bar, so filtering follows typing.
        /// </summary>
        private void SearchViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SearchViewModel.SearchBarText))
            {
                OnSearch();
            }
        }

        /// <summary>
        /// No caller awaits this async void method. Any exception from entering the class or from
        /// the subclass hook is caught and logged here instead of propagating.
        /// </summary>
        private async void Initialize()
        {
            try
            {
                CourseInfo = await TeachingManager.EnterClassAsync(CourseId);
                // Failure results map to a message key through UpdateCourseStateMessage. The
                // remaining listed results, and any unlisted ones, leave the page unchanged.
                switch (CourseInfo.CourseResult)
                {
                    case CourseResult.StartTimeNotArrived:
                        UpdateCourseStateMessage("CourseNotStarted");
                        break;
                    case CourseResult.CourseApplyNotPassed:
                        UpdateCourseStateMessage("CourseApplyNotPassed");
                        break;
                    case CourseResult.Fail:
                        UpdateCourseStateMessage("EnterCourseFailed");
                        break;
                    case CourseResult.Success:
                        ChatArea = new ChatViewModel(CourseInfo.ChatTable);
                        OnPropertyChanged(() => ChatArea);

                        // One member view model per student. Members and _allMembers start out as
                        // the same list.
                        var members = new List<LiveUsCourseMemberViewModel>();
                        foreach (var student in CourseInfo.Students)
                            members.Add(new LiveUsCourseMemberViewModel(student, CourseId));

                        _allMembers = members;
                        Members = members;
                        break;
                    case CourseResult.CourseHasEnded:
                        UpdateCourseStateMessage("CourseHasEnded");
                        break;
                    case CourseResult.CourseHasOverdue:
                        UpdateCourseStateMessage("CourseHasOverdue");
                        break;
                    case CourseResult.NetworkDisconnection:
                        UpdateCourseStateMessage("NetworkDisconnection");
                        break;
                    case CourseResult.CourseNotStart:
                    case CourseResult.CourseHasApprovedOrInApproval:
                    case CourseResult.BeforeCourseNotEnd:
                        break;
                    default:
                        break;
                }

                // Reached for every result, not only Success. An override that relies on the chat
                // or the members sees failures too and can read CourseInfo.CourseResult.
                await InitializeAfterGetCourseInfo();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Course live ex:{ex}");
            }
        }

        /// <summary>
        /// Sets the message through the main dispatcher, so the property change is raised on the
        /// main thread even when this is called after an await.
        /// </summary>
        protected void UpdateCourseStateMessage(string message)
        {
            PlatformManager.MainDispatcher.Invoke(() =>
            {
                CourseStateMessage = message;
            }); 
        }

        /// <summary>
        /// Hook for subclasses. It runs after the course info is fetched and its result handled;
        /// the base version does nothing.
        /// </summary>
        protected virtual async Task InitializeAfterGetCourseInfo()
        {
        }


        /// <summary>
        /// Detaches the handlers added in the constructor, so the teaching manager and the search
        /// bar no longer call into this page.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            SearchViewModel.PropertyChanged -= SearchViewModel_PropertyChanged;
            TeachingManager.AllSpeakingStateChanged -= OnAllSpeakingStateChanged;
            TeachingManager.SpeakingStateChanged -= OnSpeakingStateChanged;
            TeachingManager.AssistantChanged -= OnAssistantChanged;
        }
    }
}
