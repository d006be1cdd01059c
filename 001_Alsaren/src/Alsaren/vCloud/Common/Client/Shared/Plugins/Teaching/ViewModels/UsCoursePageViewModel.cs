/*
 * Backs the page that applies for a new course or edits an existing one. Without a course argument
 * it starts from an empty LocalCourse and submits it as a new application; otherwise it submits an
 * update. Hours and minutes are chosen from lists and added to the start and deadline dates at
 * submit time. The result is stored in SubmitResult and shown as a hint.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using System;
using System.Collections.Generic;
using System.IO;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    class UsCoursePageViewModel : AbstractCourseDetailPageViewModel, IUsCoursePageViewModel
    {
        private readonly ITeachingManager _teachingManager;

        /// <summary>
        /// Fixed in the constructor: true only when no course was passed, and it picks
        /// ApplyCourseAsync over UpdateCourseAsync.
        /// </summary>
        private readonly bool _isNew;

        private CourseResult _submitResult;

        private int _selectedHour;
        private int _selectedMinute;
        private int _selectedDeadlineMinute;
        private int _selectedDeadlineHour;

        private string _poster;

        public CourseResult SubmitResult
        {
            get => _submitResult;
            set
            {
                if (_submitResult != value)
                {
                    _submitResult = value;
                    OnPropertyChanged(() => SubmitResult);
                }
            }
        }

        public string Poster
        {
            get => _poster;
            set
            {
                // A new path loads the file's bytes only if the file exists; otherwise PosterBytes
                // keeps its earlier value. No change notification is raised.
                if (_poster != value)
                {
                    _poster = value;
                    if (File.Exists(_poster))
                    {
                        PosterBytes = File.ReadAllBytes(Poster);
                    }
                }
            }
        }

        public IList<int> AvailableHours { get; }
        public int SelectedHour
        {
            get 
            {
                return _selectedHour;
            }
            set
            {
                if (value != _selectedHour)
                {
                    _selectedHour = value;
                    this.OnPropertyChanged(() => SelectedHour);
                }
            }
        }

        public IList<int> AvailableMinutes { get;  }
        public int SelectedMinute
        {
            get { return _selectedMinute; }
            set
            {
                if (_selectedMinute != value)
                {
                    _selectedMinute = value;
                    this.OnPropertyChanged(() => SelectedMinute);
                }
            }
        }

        public int SelectedDeadLineHour
        {
            get { return _selectedDeadlineHour; }
            set
            {
                if (_selectedDeadlineHour != value)
                {
                    _selectedDeadlineHour = value;
                    this.OnPropertyChanged(() => SelectedDeadLineHour);
                }
            }
        }

        public int SelectedDeadLineMinute
        {
            get { return _selectedDeadlineMinute; }
            set
            {
                if (_selectedDeadlineMinute != value)
                {
                    _selectedDeadlineMinute = value;
                    this.OnPropertyChanged(() => SelectedDeadLineMinute);
                }
            }
        }

        public UsCoursePageViewModel(LocalCourse course = null) : base(course)
        {
            Description = "ApplyCourse";

            AvailableHours = new List<int>();
            // Hours 0 to 23, one per entry.
            for (int i = 0; i < 24; i++)
            {
                AvailableHours.Add(i);
            }

            AvailableMinutes = new List<int>();
            // Minutes in steps of five: 0, 5, ..., 55, which gives 12 entries.
            for (int i = 0; i < 60; i = i + 5)
            {
                AvailableMinutes.Add(i);
            }

            CloseCommand.Description = "Cancel";

            _teachingManager = AppManager.Instance.GetManager<ITeachingManager>();
            if (course == null)
            {
                _isNew = true;
                course = new LocalCourse();
            }

            Course = course;

            // Set through the fields, so no change notifications fire and the poster file is not
            // read at construction.
            _poster = course.Poster;

            _selectedHour = course.StarTime.Hour;
            _selectedMinute = course.StarTime.Minute;

            _selectedDeadlineHour = course.Deadline.Hour;
            _selectedDeadlineMinute = course.Deadline.Minute;

            Initialize(course);
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            SubmitApplyCourse(o);
        }

        private async void SubmitApplyCourse(object o)
        {
            try
            {
                Course.Name = CourseName;
                Course.Information = Information;
                Course.Duration = Duration;
                // The chosen hour and minute are added to the date values. If StartTime holds
                // midnight of a day, hour 9 and minute 30 give 09:30 on that day.
                Course.StarTime = StartTime.AddHours(SelectedHour).AddMinutes(SelectedMinute);
                Course.Deadline = Deadline.AddHours(SelectedDeadLineHour).AddMinutes(SelectedDeadLineMinute);
                Course.Poster = Poster;

                // The course fields are copied before IsBusy is set, so an exception while copying
                // still reaches finally.
                IsBusy = true;

                if (_isNew)
                {
                    SubmitResult = await _teachingManager.ApplyCourseAsync(this.Course);
                }
                else
                {
                    SubmitResult = await _teachingManager.UpdateCourseAsync(Course);
                }

                if (SubmitResult == CourseResult.Success)
                {
                    // The base submit step runs only on success; a failed result leaves the page
                    // open.
                    base.OnExecuteSubmitCommand(o);
                }
            }
            catch (Exception e)
            {
                SubmitResult = CourseResult.Fail;
                Logger.WriteLineError($"SubmitApplyCourse ex:{e}");
            }
            finally
            {
                IsBusy = false;
                // The hint always shows: the success key, or the result's enum name as the message
                // key, which is Fail after an exception.
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage(SubmitResult != CourseResult.Success ? SubmitResult.ToString() : "SubmitApplyCourseSuccessed");
            }
        }
    }
}
