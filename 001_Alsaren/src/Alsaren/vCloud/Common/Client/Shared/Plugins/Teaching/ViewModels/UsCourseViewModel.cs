/*
 * Course card for a course taught by the logged-on account. It adds Information and Price, which
 * write straight into the wrapped LocalCourse, and Edit, Delete and Finish commands. Command
 * visibility follows the course's State and ApplyState, checked at construction and again when a
 * detail update changes either one. OnCourseDetailUpdated copies changed fields from updates for
 * this course. CheckBeforeEnterCourse controls entry, and OpenLiveCourseView reuses a matching
 * live page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    internal class UsCourseViewModel : AbstractCourseViewModel
    {
        public string Information
        {
            get => Course.Information;
            set
            {
                if (Course.Information != value)
                {
                    Course.Information = value;
                    OnPropertyChanged(() => Information);
                }
            }
        }

        public float Price
        {
            get => Course.Price;
            set
            {
                // Changes of 0.1 or less are ignored. For example, 10.0 to 10.05 keeps 10.0, while
                // 10.0 to 10.2 stores the new value and notifies.
                if (Math.Abs(Course.Price - value) > 0.1)
                {
                    Course.Price = value;
                    OnPropertyChanged(() => Price);
                }
            }
        }

        public ButtonCommand EditCommand { get; }

        public ICommand DeleteCommand { get; }

        public ButtonCommand FinishCommand { get; }

        /// <summary>
        /// Set only in the constructor from the initial state. Later State updates do not change
        /// it.
        /// </summary>
        public bool HasEnded { get; set; }

        private bool _isFilterOpen;

        /// <summary>
        /// Whether the course's list of actions is open (the course manage view opens it with its More button).
        /// </summary>
        public bool IsFilterOpen
        {
            get { return _isFilterOpen; }
            set
            {
                if (_isFilterOpen != value)
                {
                    _isFilterOpen = value;
                    OnPropertyChanged(() => IsFilterOpen);
                }
            }
        }

        /// <summary>
        /// Applies the state rules first and then the approval rule. Both can only hide Edit.
        /// </summary>
        public UsCourseViewModel(LocalCourse course)
            : base(course)
        {
            HasEnded = course.State == CourseState.HasEnded;
            EditCommand = new ButtonCommand(OnExecuteEditAction, "Edit");
            DeleteCommand = new ButtonCommand(OnDelete, "Delete");
            FinishCommand = new ButtonCommand(FinishCourse, "FinishCourse");
            RefreshCommandsVisibility();
            UpdateEditCommandVisibility();
        }

        protected override void OnCourseDetailUpdated(object sender, CourseDetailUpdateArgs e)
        {
            // Updates for other course ids are ignored. Only State and ApplyState changes re-run
            // the visibility rules, and a Poster change reloads the poster bytes.
            if (e.CourseId == Course.Id)
            {
                foreach (var item in e.Items)
                {
                    switch (item.CourseDetailItemType)
                    {
                        case CourseDetailItemType.Name:
                            {
                                Name = item.GetValue<string>();
                                OnPropertyChanged(() => Name);
                                break;
                            }
                        case CourseDetailItemType.State:
                            {
                                State = item.GetValue<CourseState>();
                                OnPropertyChanged(() => State);
                                RefreshCommandsVisibility();
                                break;
                            }
                        case CourseDetailItemType.StarTime:
                            {
                                StarTime = item.GetValue<DateTime>();
                                OnPropertyChanged(() => StarTime);
                                break;
                            }
                        case CourseDetailItemType.Duration:
                            {
                                Duration = item.GetValue<int>();
                                OnPropertyChanged(() => Duration);
                                break;
                            }
                        case CourseDetailItemType.ApplyState:
                            {
                                // Written to the course directly, with no property notification.
                                // Only the Edit visibility is recomputed.
                                Course.ApplyState = item.GetValue<ApplyState>();
                                UpdateEditCommandVisibility();
                                break;
                            }
                        case CourseDetailItemType.Poster:
                            {
                                Course.Poster = item.GetValue<string>();
                                InitializePosterBytes();
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in order, and the first one that fails shows its hint and returns false. For
        /// example, with a start time of 10:00, entry at 17:30 is overdue (more than 7 h late) and
        /// 9:50 is too early (more than 5 min ahead). The last check fails silently.
        /// </summary>
        protected override bool CheckBeforeEnterCourse()
        {
            if (State == CourseState.HasEnded || State == CourseState.HasCanceled)
            {
                UiManager.ShowHintMessage("CourseHasEnded");

                return false;
            }

            if (DateTime.Now - StarTime > TimeSpan.FromHours(7))
            {
                UiManager.ShowHintMessage("CourseHasOverdue");

                return false;
            }

            if (Course != null && Course.ApplyState == ApplyState.NoApproval)
            {
                UiManager.ShowHintMessage("CourseNoApproved");
                return false;
            }

            // 上课时间在当前时间之后5分钟，不能进入上课过程
            if (StarTime - DateTime.Now > TimeSpan.FromMinutes(5))
            {
                UiManager.ShowHintMessage("CourseNotStarted");
                return false;
            }

            // 全局仅可存在一个学生的上课界面
            return UiManager.GetPage<IStudentLiveCoursePageViewModel>() == null;
        }

        /// <summary>
        /// Only ever hides Edit. Once hidden, by approval here or by state in
        /// RefreshCommandsVisibility, nothing in this class shows it again.
        /// </summary>
        private void UpdateEditCommandVisibility()
        {
            // 已经通过的课程不能编辑
            if (Course.ApplyState == ApplyState.Passed)
            {
                EditCommand.IsVisible = false;
            }
        }

        /// <summary>
        /// Started is the only case that shows a command (Finish). Any state not listed, such as
        /// HasCanceled, leaves visibility unchanged.
        /// </summary>
        private void RefreshCommandsVisibility()
        {
            switch (State)
            {
                case CourseState.HasEnded:
                    FinishCommand.IsVisible = false;
                    EditCommand.IsVisible = false;
                    EnterCourseCommand.IsVisible = false;

                    break;
                case CourseState.Started:
                    EditCommand.IsVisible = false;
                    FinishCommand.IsVisible = true;
                    break;

                case CourseState.NotStarted:
                    FinishCommand.IsVisible = false;
                    break;
            }
        }

        /// <summary>
        /// The result is shown only as a hint: Success gives "HasEnded", and any other result gives
        /// "FinishCourseFailed".
        /// </summary>
        private async void FinishCourse(object obj)
        {
            var result = await TeachingManager.FinishCourseAsync(Course.Id);
            UiManager.ShowHintMessage(result == CourseResult.Success ? "HasEnded" : "FinishCourseFailed");
        }

        /// <summary>
        /// Started courses are refused with a hint. Any other course is deleted only after a Yes in
        /// the confirmation box. An exception from the delete shows a failure hint and is logged.
        /// </summary>
        private async void OnDelete(object o)
        {
            try
            {
                if (Course.State == CourseState.Started)
                {
                    UiManager.ShowHintMessage("CannotRemoveStartedCourse");
                    return;
                }

                if (UiManager.ShowMessageBox(
                        "Warning",
                        "ConfirmToRemoveCourse",
                        Common.Enums.MessageBoxButtonEnum.YesNo) ==
                    Common.Enums.MessageBoxResult.Yes)
                {
                    await TeachingManager.DeleteCourseAsync(Course.Id);
                }
            }
            catch (Exception ex)
            {
                UiManager.ShowHintMessage("DeleteCourseFailed");
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"Delete course error {ex}");
            }
        }

        private async void OnExecuteEditAction(object o)
        {
            try
            {
                await UiManager.ShowPageAsync<IUsCoursePageViewModel>(new UsCoursePageViewModel(Course), false, true);
            }
            catch (Exception ex)
            {
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"OnExecuteEditAction course ex :{ex}");
            }
        }

        /// <summary>
        /// Reuses the current live page only if it is still open and belongs to this course id.
        /// Otherwise a new LiveUsCoursePageViewModel is built for this course before the page is
        /// shown.
        /// </summary>
        protected override async Task OpenLiveCourseView()
        {
            var liveClassPage = UiManager.GetPage<ILiveUsCoursePageViewModel>();
            if (liveClassPage == null || liveClassPage.IsClosed || liveClassPage.CourseId != Course.Id)
            {
                liveClassPage = new LiveUsCoursePageViewModel(Course);
            }

            await UiManager.ShowPageAsync<ILiveUsCoursePageViewModel>(liveClassPage);
        }
    }
}
