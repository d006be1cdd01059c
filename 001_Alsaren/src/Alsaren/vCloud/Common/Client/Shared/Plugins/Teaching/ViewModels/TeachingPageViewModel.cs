/*
 * Backs the teaching page, which shows course cards grouped into CourseGroupViewModel entries and
 * filtered by five flags and a search bar. Clicking the menu item chooses a role panel, shows the
 * page, resets the search and filters, and asks the teaching manager to refresh applied courses.
 * The manager's AppliedCourseCollectionChanged event carries the added and removed courses. The
 * handler turns them into course cards and merges them into groups ordered by SortTime. Filter and
 * search changes cancel poster downloads, clear the groups and query again. IsBusy is shared by
 * page operations and by each card's own IsBusy changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    internal class TeachingPageViewModel : MainMenuItemViewModel, ITeachingPageViewModel
    {
        private readonly ITeachingManager _teachingManager;
        private readonly IUIManager _uiManager;
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// Read once at construction. It is compared with each course's TeacherId to decide whether
        /// the course gets an editable UsCourseViewModel or an OtherCourseViewModel.
        /// </summary>
        private readonly string _accountId;
        private ObservableCollection<AbstractCourseViewModel> _courses;

        #region filters

        /// <summary>
        /// FilterMyCourseState and FilterOtherCourseState are kept as opposites by their setters,
        /// and changing either one clears the other three flags. Subscribed and MyCreated are never
        /// on together.
        /// </summary>
        private bool _filterSubscribedCourseState;
        private bool _filterMyCourseState;
        private bool _filterOtherCourseState;
        private bool _filterEndedCourseState;
        private bool _filterMyCreatedCourseState;

        public bool FilterEndedCourseState
        {
            get => _filterEndedCourseState;
            set
            {
                // The equality guard stops a binding that writes back the same value from starting
                // another search.
                if (value == _filterEndedCourseState)
                {
                    return;
                }

                _filterEndedCourseState = value;
                OnPropertyChanged(() => FilterEndedCourseState);
                // Every real change starts a new search through OnSearch, which is async void and
                // does not wait.
                OnSearch();
            }
        }

        public bool FilterSubscribedCourseState
        {
            get => _filterSubscribedCourseState;
            set
            {
                if (value == _filterSubscribedCourseState)
                {
                    return;
                }

                _filterSubscribedCourseState = value;
                // Turning Subscribed on clears MyCreated. Turning it off leaves MyCreated as it
                // is.
                if (value)
                {
                    _filterMyCreatedCourseState = false;
                    OnPropertyChanged(() => FilterMyCreatedCourseState);
                }

                OnPropertyChanged(() => FilterSubscribedCourseState);
                OnSearch();
            }
        }

        public bool FilterMyCreatedCourseState
        {
            get => _filterMyCreatedCourseState;
            set
            {
                if (value == _filterMyCreatedCourseState)
                {
                    return;
                }

                _filterMyCreatedCourseState = value;
                if (value)
                {
                    _filterSubscribedCourseState = false;
                    OnPropertyChanged(() => FilterSubscribedCourseState);
                }

                OnPropertyChanged(() => FilterMyCreatedCourseState);
                OnSearch();
            }
        }

        public bool FilterMyCourseState
        {
            get => _filterMyCourseState;
            set
            {
                if (value == _filterMyCourseState)
                {
                    return;
                }

                // Whichever value is written here, Other becomes its opposite and the extra flags
                // are cleared. For example, My=true while Ended is on gives the filter list
                // [MyCourse].
                _filterMyCourseState = value;
                _filterOtherCourseState = !_filterMyCourseState;
                _filterSubscribedCourseState = false;
                _filterMyCreatedCourseState = false;
                _filterEndedCourseState = false;
                // The fields are written directly, not through their setters, so one search runs
                // for the whole change, and all five notifications are raised by hand to keep the
                // bindings in step.
                OnPropertyChanged(() => FilterMyCourseState);
                OnPropertyChanged(() => FilterOtherCourseState);
                OnPropertyChanged(() => FilterSubscribedCourseState);
                OnPropertyChanged(() => FilterMyCreatedCourseState);
                OnPropertyChanged(() => FilterEndedCourseState);
                OnSearch();
            }
        }

        public bool FilterOtherCourseState
        {
            get => _filterOtherCourseState;
            set
            {
                if (value == _filterOtherCourseState)
                {
                    return;
                }

                // Mirror of FilterMyCourseState: it sets My to the opposite value, clears the
                // three extra flags and runs one search.
                _filterOtherCourseState = value;
                _filterMyCourseState = !_filterOtherCourseState;
                _filterSubscribedCourseState = false;
                _filterMyCreatedCourseState = false;
                _filterEndedCourseState = false;
                OnPropertyChanged(() => FilterOtherCourseState);
                OnPropertyChanged(() => FilterMyCourseState);
                OnPropertyChanged(() => FilterSubscribedCourseState);
                OnPropertyChanged(() => FilterMyCreatedCourseState);
                OnPropertyChanged(() => FilterEndedCourseState);
                OnSearch();
            }
        }

        #endregion

        #region commands

        public ButtonCommand ApplyCourseCommand { get; }

        public ButtonCommand RefreshCommand { get; }

        public ButtonCommand ShowMoreCommand { get; }

        #endregion commands

        /// <summary>
        /// Built with OnSearch as its callback, so a search from the bar follows the same
        /// clear-and-query path as a filter change.
        /// </summary>
        public PrimarySearchBarViewModel SearchViewModel { get; private set; }

        /// <summary>
        /// The role panel of the account logged on when the page is shown (the view picks the panel by its type).
        /// </summary>
        public ViewModel CurrentRoleViewModel { get; private set; }

        public ObservableCollection<CourseGroupViewModel> Groups { get; private set; }

        /// <summary>
        /// Takes its managers from AppManager and subscribes to two events: the teaching manager's
        /// applied-course changes, which fill Groups, and the UI manager's top-page changes, which
        /// cancel poster downloads.
        /// </summary>
        public TeachingPageViewModel()
        {
            Groups = new ObservableCollection<CourseGroupViewModel>();

            var localManger = AppManager.Instance.GetManager<ILocalDataManager>();
            _accountId = localManger.AccountId;
            PluginType = PluginType.Training;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _teachingManager = AppManager.Instance.GetManager<ITeachingManager>();
            _teachingManager.AppliedCourseCollectionChanged += OnAppliedCourseCollectionChanged;
            ApplyCourseCommand = new ButtonCommand(OnExecuteApply, "ApplyCourse");
            RefreshCommand = new ButtonCommand(OnExecuteRefresh, "Refresh");
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore, "ShowMore");
            SearchViewModel = new PrimarySearchBarViewModel(OnSearch);
            _uiManager.TopPageChanged += OnPageChanged;
        }

        /// <summary>
        /// Raised on every top-page change. It acts only when the top page moves from the teaching
        /// page to a different page type.
        /// </summary>
        private async void OnPageChanged(object sender, TopPageChangedEvent e)
        {
            if (e.OriginalPage == typeof(ITeachingPageViewModel)
                && e.TopPage != typeof(ITeachingPageViewModel))
            {
                // 老师退出的时候取消下载课程海报的请求
                await _teachingManager.CancelDownloadPosterAsync();
            }
        }

        /// <summary>
        /// The pending poster downloads are cancelled first and Groups is cleared before querying.
        /// The cleared groups matter because the add loop in OnAppliedCourseCollectionChanged skips
        /// ids that are already in a group. Errors are logged, and IsBusy is always reset.
        /// </summary>
        private async void OnSearch()
        {
            try
            {
                IsBusy = true;

                await _teachingManager.CancelDownloadPosterAsync();
                Groups.Clear();
                await SearchUsCourses();
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineInfo($"OnSearch ex:{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                IsBusy = true;

                // Expert accounts get an ExpertViewModel. Any other user type, or a missing
                // account detail, gets a StudentViewModel. The panel is chosen before the page is
                // shown.
                CurrentRoleViewModel = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail?.UserType == UserTypes.Expert
                    ? (ViewModel)new ExpertViewModel()
                    : new StudentViewModel();
                await _uiManager.ShowPageAsync<ITeachingPageViewModel>(this);
                SearchViewModel.SearchBarText = string.Empty;
                // If this flag is already true, the setter returns early and does not search. The
                // SearchUsCourses call below makes sure a query is still sent, but that call does
                // not clear Groups.
                FilterMyCourseState = true;
                await SearchUsCourses();
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"Show teaching page ex :{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only starts the refresh. Groups is filled later by OnAppliedCourseCollectionChanged. A
        /// false result from the manager is reported as a network-disconnection hint, and an
        /// exception is only logged.
        /// </summary>
        private async Task SearchUsCourses()
        {
            try
            {
                if (!await _teachingManager.RefreshAppliedCoursesAsync(
                    SearchViewModel.SearchBarText, GetCourseFilters()))
                {
                    _uiManager.ShowHintMessage("NetworkDisconnection");
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"SearchLatestExamRecords ex:{ex}");
            }
        }

        /// <summary>
        /// Builds the filter list in a fixed order: Other, My, MyCreated, Subscribed, HasEnded. For
        /// example, after a menu click with Ended then turned on, it returns [MyCourse, HasEnded].
        /// With every flag off, the list is empty.
        /// </summary>
        private List<CourseFilter> GetCourseFilters()
        {
            var result = new List<CourseFilter>();
            if (FilterOtherCourseState)
            {
                result.Add(CourseFilter.OtherCourse);
            }

            if (FilterMyCourseState)
            {
                result.Add(CourseFilter.MyCourse);
            }

            if (FilterMyCreatedCourseState)
            {
                result.Add(CourseFilter.MyCreated);
            }

            if (FilterSubscribedCourseState)
            {
                result.Add(CourseFilter.Subscribed);
            }

            if (FilterEndedCourseState)
            {
                result.Add(CourseFilter.HasEnded);
            }

            return result;
        }

        /// <summary>
        /// Queries again with the current text and filters, without clearing Groups or setting
        /// IsBusy. Cards already shown stay, and only what the change event reports is added or
        /// removed.
        /// </summary>
        private async void OnExecuteRefresh(object o)
        {
            await SearchUsCourses();
        }

        /// <summary>
        /// Asks the manager for more courses using the same search text and filters. Any new
        /// courses come through the change event and are merged into the existing groups.
        /// </summary>
        private async void OnExecuteShowMore(object obj)
        {
            try
            {
                IsBusy = true;
                if (!await _teachingManager.ShowMoreAppliedCourseAsync(
                    SearchViewModel.SearchBarText, GetCourseFilters()))
                {
                    _uiManager.ShowHintMessage("NetworkDisconnection");
                }
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"SearchLatestExamRecords ex:{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// One-shot flag. It is set when Apply runs while the Other filter is on. The next
        /// AppliedCourseCollectionChanged event is then ignored and the flag is cleared.
        /// </summary>
        private bool _notUpdateCourse;
        private async void OnExecuteApply(object o)
        {
            try
            {
                if (FilterOtherCourseState)
                {
                    _notUpdateCourse = true;
                }              

                // Opens the course page with no course, whereas the Edit command passes an
                // existing one.
                await _uiManager.ShowPageAsync<IUsCoursePageViewModel>(new UsCoursePageViewModel(null), false, true);
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"OnExecuteApply  course ex :{ex}");
            }
        }

        private async void OnAppliedCourseCollectionChanged(
            object sender,
            CollectionChangedArgs<LocalCourse> args)
        {
            // When the flag is set, the whole event is dropped, both removals and additions.
            if (_notUpdateCourse)
            {
                _notUpdateCourse = false;

                return;
            }

            SetBusyState(true);

            var newCreatedViewModels = new List<AbstractCourseViewModel>();
            if (args.RemovedItems != null)
            {
                // Each removed id is taken out of whichever group holds it. An id that no group
                // holds is ignored.
                foreach (var item in args.RemovedItems)
                {
                    var group = Groups.FirstOrDefault(g => g.Courses.Any(c => c.Id == item.Id));
                    group?.RemoveCourse(item.Id);
                }
            }

            if (args.AddedItems != null)
            {
                foreach (var item in args.AddedItems)
                {
                    // Courses already shown in any group are skipped, so events that repeat a
                    // course do not make duplicate cards.
                    var existedGroup = Groups.FirstOrDefault(g => g.Courses.Any(c => c.Id == item.Id));
                    if (existedGroup != null)
                    {
                        continue;
                    }

                    AbstractCourseViewModel viewModel;
                    if (item.TeacherId == _accountId)
                    {
                        viewModel = new UsCourseViewModel(item);
                    }
                    else
                    {
                        viewModel = new OtherCourseViewModel(item);
                    }

                    newCreatedViewModels.Add(viewModel);
                    // Groups are matched by GroupDescription. A new group takes the SortTime of
                    // the first course that creates it.
                    existedGroup = Groups.FirstOrDefault(g => g.GroupDescription == viewModel.GroupDescription);
                    if (existedGroup == null)
                    {
                        existedGroup = new CourseGroupViewModel(viewModel.GroupDescription, viewModel.SortTime);
                        _platformManager.MainDispatcher.Invoke(
                            () =>
                            {
                                // Keeps the groups in descending SortTime order. For example, with
                                // groups at [10, 5, 1], a new group at 7 goes before 5, giving
                                // [10, 7, 5, 1]; a group at 0 finds no match and is added at the
                                // end.
                                var group = Groups.FirstOrDefault(g => g.SortTime <= existedGroup.SortTime);
                                if (group == null)
                                {
                                    Groups.Add(existedGroup);
                                }
                                else
                                {
                                    var index = Groups.IndexOf(group);
                                    Groups.Insert(index, existedGroup);
                                }
                            });
                    }

                    existedGroup.AddCourse(viewModel);
                }
            }

            // Handlers are attached only after all groups are updated. For mobile-device logins
            // this also waits an extra 100 ms.
            if (newCreatedViewModels.Any())
            {
                if (_platformManager.LoginSource == LoginSource.MobileDevice)
                {
                    await Task.Delay(100);
                }

                // From now on, each new card's IsBusy changes drive the page's IsBusy through
                // OnCoursePropertyChanged.
                newCreatedViewModels.ForEach(v => v.PropertyChanged += OnCoursePropertyChanged);
            }

            SetBusyState(false);
        }

        /// <summary>
        /// Sets IsBusy through the main dispatcher with a blocking Invoke, so the event handlers
        /// can call it.
        /// </summary>
        private void SetBusyState(bool isBusy)
        {
            _platformManager.MainDispatcher.Invoke(
                () =>
                {
                    IsBusy = isBusy;
                });
        }

        /// <summary>
        /// Any card that changes IsBusy overwrites the page's busy state, so the last card to
        /// change decides it.
        /// </summary>
        private void OnCoursePropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is AbstractCourseViewModel course)
            {
                if (e.PropertyName == "IsBusy")
                {
                    SetBusyState(course.IsBusy);
                }
            }
        }

        /// <summary>
        /// Removes the page-change handler and the handler of every card still in Groups, then
        /// closes through the base class.
        /// </summary>
        protected override void OnClosedRequest()
        {
            _uiManager.TopPageChanged -= OnPageChanged;
            foreach (var course in Groups.SelectMany(g => g.Courses))
            {
                course.PropertyChanged -= OnCoursePropertyChanged;
            }

            base.OnClosedRequest();
        }
    }
}
