/*
 * Base view model for one course entry in a course list. It wraps a LocalCourse whose fields the
 * properties read and write directly, raising change notifications only when a value differs. At
 * construction it computes the week that the course start falls in, used both as a group label and
 * as a sort key, and loads a locally stored poster. Entering a course sets a busy flag, then runs
 * a subclass check and a subclass view opener. Subclasses also handle course detail updates, and
 * Dispose detaches that handler.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    internal abstract class AbstractCourseViewModel : ViewModel
    {
        private bool _isBusy;

        protected ITeachingManager TeachingManager { get; private set; }

        protected IUIManager UiManager { get; private set; }

        public string Id => Course.Id;


        public string Name
        {
            get { return Course.Name; }
            set
            {
                if (Course.Name != value)
                {
                    Course.Name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }

        public CourseState State
        {
            get { return Course.State; }
            set
            {
                if (Course.State != value)
                {
                    Course.State = value;
                    OnPropertyChanged(() => State);
                }
            }
        }

        public DateTime StarTime
        {
            get { return Course.StarTime; }
            set
            {
                if (Course.StarTime != value)
                {
                    Course.StarTime = value;
                    OnPropertyChanged(() => StarTime);
                }
            }
        }

        public DateTime Deadline
        {
            get { return Course.Deadline; }
            set
            {
                if (Course.Deadline != value)
                {
                    Course.Deadline = value;
                    OnPropertyChanged(() => Deadline);
                }
            }
        }

        /// <summary>
        /// Both sides are ints, so any change of 1 or more passes the 0.1 tolerance and is written
        /// through to the course.
        /// </summary>
        public int Duration
        {
            get { return Course.Duration; }
            set
            {
                double fuzzyValue = 0.1;
                if (Math.Abs(Course.Duration - value) > fuzzyValue)
                {
                    Course.Duration = value;
                    OnPropertyChanged(() => Duration);
                }
            }
        }

        /// <summary>
        /// Poster image data, loaded from local storage at construction. UpdatePoster and
        /// InitializePosterBytes replace it and raise the change notification themselves.
        /// </summary>
        public byte[] PosterBytes { get; set; }

        protected LocalCourse Course { get; }

        public ButtonCommand EnterCourseCommand { get; }


        public string GroupDescription { get; }

        /// <summary>
        /// First day of the course's week, set as a side effect of GetDescription during
        /// construction. It keeps its default when no current date format is available.
        /// </summary>
        public DateTime SortTime { get; private set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                }
            }
        }

        /// <summary>
        /// GetDescription runs here, so SortTime is filled in together with GroupDescription before
        /// the object is used.
        /// </summary>
        protected AbstractCourseViewModel(LocalCourse course)
        {
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            TeachingManager = AppManager.Instance.GetManager<ITeachingManager>();

            Course = course;
            EnterCourseCommand = new ButtonCommand(EnterCourse, "EnterCourse");
            TeachingManager.CourseDetailUpdated += OnCourseDetailUpdated;

            GroupDescription = GetDescription(course.StarTime);
            PosterBytes = TeachingManager.GetLocalPoster(course.Poster);
        }

        protected abstract void OnCourseDetailUpdated(object sender, CourseDetailUpdateArgs e);

        /// <summary>
        /// Replaces the poster with the result of the synchronous GetCoursePoster call and raises
        /// the notification on the calling thread.
        /// </summary>
        public void UpdatePoster()
        {
            PosterBytes = TeachingManager.GetCoursePoster(Course.Poster);
            OnPropertyChanged(() => PosterBytes);
        }

        /// <summary>
        /// Finds the first day of the week containing dateTime under the current culture. weekDay
        /// is the offset back to that day and is kept at zero or below. With Monday first, a
        /// Wednesday gives 1 - 3 = -2; a Sunday gives 1 - 0 = 1, adjusted to -6, the preceding
        /// Monday. The label spans that day through six days later, each shown as year-month-day.
        /// </summary>
        private string GetDescription(DateTime dateTime)
        {
            var dateFormat = DateTimeFormatInfo.CurrentInfo;
            if (dateFormat == null)
                return string.Empty;
            var weekDay = (int) dateFormat.FirstDayOfWeek - (int) dateTime.DayOfWeek;
            if (weekDay > 0)
                weekDay -= 7;
            var startOfWeek = dateTime.AddDays(weekDay);
            var endOfWeek = startOfWeek.AddDays(6);

            SortTime = startOfWeek;

            return string.Format("{0:yyyy-MM-dd} - {1:yyyy-MM-dd}", startOfWeek, endOfWeek.Date);
        }

        protected abstract bool CheckBeforeEnterCourse();

        /// <summary>
        /// IsBusy is cleared in finally whether the check fails, the view opens, or an exception is
        /// logged. Errors are not rethrown because this is async void.
        /// </summary>
        protected virtual async void EnterCourse(object obj)
        {
            try
            {
                IsBusy = true;
                if (CheckBeforeEnterCourse())
                {
                    await OpenLiveCourseView();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Enter course error:{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected abstract Task OpenLiveCourseView();

        /// <summary>
        /// Uses the default poster when the course has none and downloads it otherwise. The
        /// notification goes through the main dispatcher because the code after the await may run
        /// on another thread.
        /// </summary>
        protected async void InitializePosterBytes()
        {
            if (string.IsNullOrEmpty(Course.Poster))
                PosterBytes = LoadImageHelper.LoadDefaultCoursePoster();
            else
                PosterBytes = await TeachingManager.GetCoursePosterAsync(Course.Poster);

            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(
                () => OnPropertyChanged(() => PosterBytes)
            );
        }

        /// <summary>
        /// Detaches the course-detail handler before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            TeachingManager.CourseDetailUpdated -= OnCourseDetailUpdated;
            base.Dispose();
        }
    }
}
