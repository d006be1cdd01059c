/*
 * Shows one training course's details with its teacher, price and start time, and lets the current
 * account sign up or cancel. Initial values come from the LocalCourse through SetInfo; afterwards
 * the training manager's CourseDetailUpdated and SignedUpStateChanged events keep fields and
 * buttons current until Dispose unsubscribes. Only one of the two commands is visible at a time,
 * and both are hidden once the course start time has passed.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    public class CourseDetailPageViewModel : AbstractCourseDetailPageViewModel,
        ICourseDetailPageViewModel
    {
        /// <summary>
        /// Four-digit year and 24-hour clock, used for the start time from detail updates.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly ITrainingManager _trainingManager;

        private readonly IUIManager _uiManager;

        private readonly ILocalDataManager _localDataManager;

        private string _price;

        private string _teacherName;

        private byte[] _teacherAvatar;

        private string _teacherIntroduction;

        private string _startTimeString;

        public string Price
        {
            get { return _price; }
            set
            {
                if (_price == value) return;

                _price = value;
                OnPropertyChanged("Price");
            }
        }

        public string TeacherName
        {
            get { return _teacherName; }
            set
            {
                if (_teacherName == value) return;

                _teacherName = value;
                OnPropertyChanged("TeacherName");
            }
        }

        public byte[] TeacherAvatar
        {
            get { return _teacherAvatar; }
            set
            {
                if (_teacherAvatar == value) return;

                _teacherAvatar = value;
                OnPropertyChanged("TeacherAvatar");
            }
        }

        public string TeacherIntroduction
        {
            get { return _teacherIntroduction; }
            set
            {
                if (_teacherIntroduction == value) return;

                _teacherIntroduction = value;
                OnPropertyChanged("TeacherIntroduction");
            }
        }

        public string StartTimeString
        {
            get { return _startTimeString; }
            set
            {
                if (value != _startTimeString)
                {
                    _startTimeString = value;
                    OnPropertyChanged(() => StartTimeString);
                }
            }
        }

        public ButtonCommand SignedUpCommand { get; private set; }

        public ButtonCommand CancelSignedUpCommand { get; private set; }

        /// <summary>
        /// Managers and both commands are created before SetInfo because SetInfo reads signed-up
        /// courses and sets command visibility.
        /// </summary>
        public CourseDetailPageViewModel(LocalCourse course)
            : base(course)
        {
            _trainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            SignedUpCommand = new ButtonCommand(OnSignedUp, "SignUp");
            CancelSignedUpCommand = new ButtonCommand(OnCancelSignedUp, "CancelSignedUp");
            SetInfo();

            _trainingManager.CourseDetailUpdated += OnCourseDetailUpdated;
            _trainingManager.SignedUpStateChanged += OnSignedUpStateChanged;
        }

        private void OnSignedUpStateChanged(object sender, SignUpStateChangedArgs e)
        {
            // Only events for the logged-in account and this course change the buttons.
            if (e.StudentId != _localDataManager.AccountId) return;

            if (e.CourseId != Course.Id) return;

            SetButtonState(e.IsSignedUp);
        }

        private void OnCourseDetailUpdated(object sender, CourseDetailUpdateArgs e)
        {
            if (e.CourseId != Course.Id) return;

            // Items are materialized once so the Any check and the loop do not enumerate the
            // source twice; item types not listed in the switch are ignored.
            var items = e.Items.ToList();

            if (!items.Any()) return;

            foreach (var item in items)
            {
                switch (item.CourseDetailItemType)
                {
                    case CourseDetailItemType.Name:
                        CourseName = item.GetValue<string>();
                        break;

                    case CourseDetailItemType.StarTime:
                        StartTimeString = item.GetValue<DateTime>().ToString(DateTimeFormat);
                        break;

                    case CourseDetailItemType.Price:
                        SetPrice(item.GetValue<float>());
                        break;

                    case CourseDetailItemType.Information:
                        Information = item.GetValue<string>();
                        break;

                    case CourseDetailItemType.TeacherName:
                        TeacherName = item.GetValue<string>();
                        break;

                    case CourseDetailItemType.Introduction:
                        TeacherIntroduction = item.GetValue<string>();
                        break;

                    case CourseDetailItemType.SmallAvatar:
                        SetUserAvatar(item.GetValue<byte[]>());
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the manager's CourseUpdateNotNotify flag before the call. On success the buttons
        /// flip and the page asks to close. DuplicatedName shows the "UserHasSignedUp" hint; any
        /// other result, Success included, shows its enum name.
        /// </summary>
        private async void OnSignedUp(object obj)
        {
            _trainingManager.CourseUpdateNotNotify = true;

            var result = await _trainingManager.SignUpCourseAsync(Course.Id);

            if (result == CourseResult.Success)
            {
                SetButtonState(true);
                OnClosedRequest();
            }

            if (result == CourseResult.DuplicatedName)
                _uiManager.ShowHintMessage("UserHasSignedUp");
            else
                _uiManager.ShowHintMessage(result.ToString());
        }

        /// <summary>
        /// A hint is always shown, then the start-time check runs so an already started course
        /// keeps both buttons hidden.
        /// </summary>
        private async void OnCancelSignedUp(object obj)
        {
            _trainingManager.CourseUpdateNotNotify = true;

            var result = await _trainingManager.CancelSignedUpCourseAsync(Course.Id);

            _uiManager.ShowHintMessage(result.ToString());

            if (result == CourseResult.Success)
                SetButtonState(false);

            SetButtonFinialState();
        }

        private void SetInfo()
        {
            // Base initialization runs first; teacher, price, avatar and button state are then
            // filled from the same course.
            Initialize(Course);
            TeacherName = Course.Teacher.Name;
            TeacherIntroduction = Course.Teacher.Introduction;
            SetPrice(Course.Price);
            SetUserAvatar(Course.Teacher.SmallAvatar);
            // Signed up means the manager's SignedUpCourses contains a course with this id.
            SetButtonState(_trainingManager.SignedUpCourses.FirstOrDefault(c => c.Id == Course.Id) != null);
            SetButtonFinialState();
        }

        private void SetPrice(float coursePrice)
        {
            // A price of 0 shows the translated "Free"; 99.5 shows "99.5" followed directly by the
            // translated "RMB" text.
            Price = coursePrice == 0 ? TranslateHelper.Translate("Free") :
                string.Format("{0}{1}", coursePrice, TranslateHelper.Translate("RMB"));
        }

        private void SetUserAvatar(byte[] smallAvatar)
        {
            // A null or empty avatar falls back to the default user avatar, so the view always has
            // image bytes.
            if (smallAvatar == null || smallAvatar.Length == 0)
            {
                TeacherAvatar = LoadImageHelper.LoadDefaultUserAvatar();
            }
            else
            {
                TeacherAvatar = smallAvatar;
            }
        }

        private void SetButtonState(bool hasSignedUp)
        {
            SignedUpCommand.IsVisible = !hasSignedUp;
            CancelSignedUpCommand.IsVisible = hasSignedUp;
        }

        /// <summary>
        /// Runs after SetButtonState and overrides it: once StarTime is earlier than the local
        /// DateTime.Now, neither command is shown.
        /// </summary>
        private void SetButtonFinialState()
        {
            if (Course.StarTime < DateTime.Now)
            {
                SignedUpCommand.IsVisible = false;
                CancelSignedUpCommand.IsVisible = false;
            }
        }

        public override void Dispose()
        {
            _trainingManager.CourseDetailUpdated -= OnCourseDetailUpdated;
            _trainingManager.SignedUpStateChanged -= OnSignedUpStateChanged;

            base.Dispose();
        }
    }
}
