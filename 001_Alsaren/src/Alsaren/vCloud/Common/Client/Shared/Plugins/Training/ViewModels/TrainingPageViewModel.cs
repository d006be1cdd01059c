using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// The training menu and page: the courses not started yet and the courses signed up for, kept
    /// in step with the training manager, each list a tab of the page; a click on the menu shows
    /// the page and reloads both from the server. The menu entry lives as long as its plugin: a page shown over it
    /// (a course's detail) disposes it, and it keeps following the manager's lists.
    /// </summary>
    internal class TrainingPageViewModel : MainMenuItemViewModel, ITrainingPageViewModel
    {
        private readonly ITrainingManager _trainingManager;
        private readonly IPlatformManager _platformManager;
        private readonly IUIManager _uiManager;
        private TabItemViewModel _selectedTabItem;

        /// <summary>
        /// Raised when the lists are loaded anew from the server (the view scrolls the tab's list to its top).
        /// </summary>
        public event EventHandler CourseRefresh;

        public ObservableCollection<TabItemViewModel> TabItems { get; }

        public TabItemViewModel SelectedTabItem
        {
            get { return _selectedTabItem; }
            set
            {
                if (_selectedTabItem != value)
                {
                    _selectedTabItem = value;
                    OnPropertyChanged(() => SelectedTabItem);
                }
            }
        }

        /// <summary>
        /// Appends the next page of the shown tab's courses (the view runs it at the list's end).
        /// </summary>
        public ButtonCommand ShowMoreCommand { get; }

        public ObservableCollection<CourseItemCellViewModel> NotStartedCourses { get; }

        public ObservableCollection<CourseItemCellViewModel> SignedUpCourses { get; }

        public TrainingPageViewModel()
        {
            PluginType = PluginType.Training;
            _trainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            NotStartedCourses = new ObservableCollection<CourseItemCellViewModel>(_trainingManager.NotStartedCourses.Select(c => new CourseItemCellViewModel(c)));
            SignedUpCourses = new ObservableCollection<CourseItemCellViewModel>(_trainingManager.SignedUpCourses.Select(c => new CourseItemCellViewModel(c)));
            _trainingManager.NotStartedCourseCollectionChanged += OnNotStartedCourseCollectionChanged;
            _trainingManager.SignedUpCourseCollectionChanged += OnSignedUpCourseCollectionChanged;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            TabItems = new ObservableCollection<TabItemViewModel>
            {
                new CourseTabItemViewModel("SubscribedCourses", CourseFilter.Subscribed, SignedUpCourses),
                new CourseTabItemViewModel("UnSubscribedCourses", CourseFilter.UnSubscribed, NotStartedCourses)
            };
            _selectedTabItem = TabItems[0];
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore, "ShowMore");
        }

        protected override async void OnClickMenuItem(object o)
        {
            IsBusy = true;
            await _uiManager.ShowPageAsync<ITrainingPageViewModel>(this);
            await _trainingManager.RefreshNotStartedCoursesAsync();
            await _trainingManager.RefreshSignedUpCoursesAsync();
            IsBusy = false;
            CourseRefresh?.Invoke(this, EventArgs.Empty);
        }

        private async void OnExecuteShowMore(object o)
        {
            if (IsBusy || !(SelectedTabItem is CourseTabItemViewModel tab))
            {
                return;
            }
            IsBusy = true;
            if (tab.CourseFilter == CourseFilter.Subscribed)
            {
                await _trainingManager.ShowMoreSignedUpCoursesAsync();
            }
            else
            {
                await _trainingManager.ShowMoreNotStartedCoursesAsync();
            }
            IsBusy = false;
        }

        private void OnNotStartedCourseCollectionChanged(object sender, CollectionChangedArgs<LocalCourse> e)
        {
            Update(NotStartedCourses, e);
        }

        private void OnSignedUpCourseCollectionChanged(object sender, CollectionChangedArgs<LocalCourse> e)
        {
            Update(SignedUpCourses, e);
        }

        private void Update(ObservableCollection<CourseItemCellViewModel> cells, CollectionChangedArgs<LocalCourse> e)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                foreach (var cell in cells.Where(c => e.RemovedItems.Any(r => r.Id == c.Course.Id)).ToList())
                {
                    cells.Remove(cell);
                    cell.Dispose();
                }
                foreach (var course in e.AddedItems.Where(a => cells.All(c => c.Course.Id != a.Id)))
                {
                    cells.Insert(0, new CourseItemCellViewModel(course));
                }
            });
        }
    }
}
