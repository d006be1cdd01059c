using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// The mobile training menu: the courses not started yet and the courses signed up for, kept
    /// in step with the training manager; a click on the menu reloads both from the server.
    /// </summary>
    internal class TrainingPageViewModel : MainMenuItemViewModel
    {
        private readonly ITrainingManager _trainingManager;
        private readonly IPlatformManager _platformManager;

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
        }

        protected override async void OnClickMenuItem(object o)
        {
            IsBusy = true;
            await _trainingManager.RefreshNotStartedCoursesAsync();
            await _trainingManager.RefreshSignedUpCoursesAsync();
            IsBusy = false;
        }

        public override void Dispose()
        {
            _trainingManager.NotStartedCourseCollectionChanged -= OnNotStartedCourseCollectionChanged;
            _trainingManager.SignedUpCourseCollectionChanged -= OnSignedUpCourseCollectionChanged;
            base.Dispose();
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
