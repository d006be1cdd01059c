/*
 * Holds the course form's fields as change-notifying properties for a modal page to bind to. The
 * constructor only keeps the course, and a derived page then calls Initialize to copy a course's
 * values into the fields. Initialize drops the time of day from both dates and loads the poster
 * bytes from the teaching manager by the course's Poster value. Each setter raises a change notice
 * only when the new value differs from the stored one.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// The course form both course pages show: name, information, duration, start and deadline
    /// dates (their times are picked apart) and the poster.
    /// </summary>
    public abstract class AbstractCourseDetailPageViewModel : ModalPageViewModel
    {
        private string _courseName;
        private string _information;
        private int _duration;
        private DateTime _startTime;
        private DateTime _deadline;
        private byte[] _posterBytes;

        /// <summary>
        /// Set by the constructor, and derived pages may replace it; Initialize reads the course it
        /// is passed, not this property.
        /// </summary>
        public LocalCourse Course { get; protected set; }

        public string CourseName
        {
            get { return _courseName; }
            set
            {
                if (_courseName != value)
                {
                    _courseName = value;
                    OnPropertyChanged(() => CourseName);
                }
            }
        }

        public string Information
        {
            get { return _information; }
            set
            {
                if (_information != value)
                {
                    _information = value;
                    OnPropertyChanged(() => Information);
                }
            }
        }

        public int Duration
        {
            get { return _duration; }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged(() => Duration);
                }
            }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    OnPropertyChanged(() => StartTime);
                }
            }
        }

        public DateTime Deadline
        {
            get { return _deadline; }
            set
            {
                if (_deadline != value)
                {
                    _deadline = value;
                    OnPropertyChanged(() => Deadline);
                }
            }
        }

        public byte[] PosterBytes
        {
            get { return _posterBytes; }
            set
            {
                // Arrays compare by reference here, so a new array with the same bytes still
                // raises a change notice.
                if (_posterBytes != value)
                {
                    _posterBytes = value;
                    OnPropertyChanged(() => PosterBytes);
                }
            }
        }

        /// <summary>
        /// The form keeps default values until Initialize runs: null strings, zero duration and
        /// DateTime.MinValue for both dates.
        /// </summary>
        protected AbstractCourseDetailPageViewModel(LocalCourse course)
        {
            Course = course;
        }

        /// <summary>
        /// Fills the form from the course; the poster shown is the one cached for its token.
        /// </summary>
        protected void Initialize(LocalCourse course)
        {
            CourseName = course.Name;
            Information = course.Information;
            Duration = course.Duration;
            // Only the day is kept: a start at 14:30 becomes 00:00 of the same day, so a later
            // time-only change in the course does not show here.
            StartTime = course.StarTime.Date;
            Deadline = course.Deadline.Date;
            // The teaching manager is fetched from the app-wide AppManager instance on each call,
            // and it looks the poster up by the course's Poster value.
            PosterBytes = AppManager.Instance.GetManager<ITeachingManager>().GetLocalPoster(course.Poster);
        }
    }
}
