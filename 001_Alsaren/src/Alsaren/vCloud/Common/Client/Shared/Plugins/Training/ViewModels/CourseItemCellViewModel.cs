/*
 * Shows one training course as a list cell, with its name and start time formatted for display,
 * and keeps both in step with course detail updates from the training manager. The constructor
 * subscribes to the manager's CourseDetailUpdated event, so Dispose must be called to unsubscribe
 * and stop the manager from keeping this cell alive. Tapping the cell opens a detail page for the
 * same course.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    public class CourseItemCellViewModel : ViewModel, ICourseViewModel
    {
        private readonly ITrainingManager _trainingManager;
        /// <summary>
        /// Month/day with 24-hour time, so 5 March at 2:07 PM becomes "03/05 14:07".
        /// </summary>
        private const string DateTimeFormat = "MM/dd HH:mm";

        private readonly IUIManager _uiManager;
        private string _courseName;

        private string _startTime;

        public string CourseName
        {
            get => _courseName;
            set
            {
                // The equality check avoids raising PropertyChanged when an update resends the
                // same value.
                if (_courseName == value)
                    return;
                _courseName = value;
                OnPropertyChanged("CourseName");
            }
        }

        public string StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime == value)
                    return;
                _startTime = value;
                OnPropertyChanged("StartTime");
            }
        }


        public LocalCourse Course { get; }
        public ICommand TapCommand { get; }

        public CourseItemCellViewModel(LocalCourse course)
        {
           
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _trainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            // The handler is called for updates to every course, and OnCourseDetailUpdated filters
            // them by id.
            _trainingManager.CourseDetailUpdated += OnCourseDetailUpdated;
            TapCommand = new RelayCommand(OnTapped);
            
            Course = course;
            CourseName = course.Name;
            // Kept as formatted text, so a later update replaces this string rather than a date.
            StartTime = course.StarTime.ToLocalTime().ToString(DateTimeFormat);
        }

        private void OnCourseDetailUpdated(object sender, CourseDetailUpdateArgs e)
        {
            // Updates that belong to other courses are ignored.
            if (e.CourseId != Course.Id)
                return;

            var details = e.Items.ToList();
            if (details.Any())
                foreach (var item in details)
                {
                    // Items of any other type are skipped, and when several items of one type
                    // arrive, the last one wins.
                    if (item.CourseDetailItemType == CourseDetailItemType.Name)
                        CourseName = item.GetValue<string>();
                    if (item.CourseDetailItemType == CourseDetailItemType.StarTime)
                        StartTime = item.GetValue<DateTime>().ToString(DateTimeFormat);
                }
        }

        private async void OnTapped()
        {
            // Each tap builds a new detail page view model that wraps the same LocalCourse
            // instance.
            await _uiManager.ShowPageAsync<ICourseDetailPageViewModel>(
                new CourseDetailPageViewModel(Course), false, true);
        }

        public override void Dispose()
        {
            // Unsubscribing before base disposal stops the manager from calling into a disposed
            // cell.
            _trainingManager.CourseDetailUpdated -= OnCourseDetailUpdated;
            base.Dispose();
        }
    }
}
