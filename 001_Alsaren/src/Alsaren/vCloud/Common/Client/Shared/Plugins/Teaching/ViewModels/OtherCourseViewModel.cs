/*
 * Shows one course to the logged-in account and decides which of the sign-up, cancel sign-up and
 * enter buttons are visible. The choice depends on whether the account's ID is in the course's
 * student list, on the course state, and on the current time against the deadline and start time.
 * Visibility is set in the constructor, then updated by the subscribe and cancel commands, by
 * teaching manager sign-up events filtered to this account and course, and by course detail
 * updates. Entering is gated by a five-minute start window and opens or reuses the student live
 * course page.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
#endregion

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    internal class OtherCourseViewModel : AbstractCourseViewModel
    {
        private readonly string _accountId;

        public OtherCourseViewModel(LocalCourse course) : base(course)
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _accountId = localDataManager.AccountId;
            SignUpCommand = new ButtonCommand(SubscribeCourse, "SignUp");
            CancelSignUpCommand = new ButtonCommand(CancelSubscribe, "CancelSignedUp");
            DetailCommand = new ButtonCommand(GotoCourseDetailInfo, "GotoCourseDetail");
            // When signed up, cancel is offered only until the start time, and enter while the
            // course is not started or running. When not signed up, only sign-up can show, and
            // only until the deadline. The field is set directly, so no IsSignedUp notification is
            // raised during construction.
            if (Course.StudentIds.Contains(_accountId))
            {
                _isSignedUp = true;
                SignUpCommand.IsVisible = false;
                CancelSignUpCommand.IsVisible = State == CourseState.NotStarted && DateTime.Now <= Course.StarTime;
                EnterCourseCommand.IsVisible = State == CourseState.Started || State == CourseState.NotStarted;
            }
            else
            {
                EnterCourseCommand.IsVisible = false;
                CancelSignUpCommand.IsVisible = false;
                SignUpCommand.IsVisible = State == CourseState.NotStarted && DateTime.Now <= Course.Deadline;
            }
            // The handler stays attached until Dispose, so this instance stays reachable from the
            // teaching manager until then.
            TeachingManager.SignedUpStateChanged += OnSignedUpStateChanegd;
        }

        protected override bool CheckBeforeEnterCourse()
        {
           
            // Example for NotStarted with a start at 10:00: at 09:54, 6 minutes remain, which is
            // more than 5, so a hint is shown and entry is refused. At 09:56 entry is allowed.
            // Entry is also allowed once the start time has passed while the state still reads
            // NotStarted, because the difference is negative.
            switch (State)
            {
                case CourseState.NotStarted:
                    if (StarTime - DateTime.Now > TimeSpan.FromMinutes(5))
                    {
                        UiManager.ShowHintMessage("CourseNotStarted");
                        return false;
                    }
                    return true;
                case CourseState.HasEnded:
                    UiManager.ShowHintMessage("CourseHasEnded");
                    return false;
                case CourseState.Overdue:
                    UiManager.ShowHintMessage("CourseHasOverdue");
                    return false;
                default:
                    // Any other state, such as Started, is allowed only when the UI manager
                    // returns no live course page, and no hint is shown.
                    return UiManager.GetPage<ILiveUsCoursePageViewModel>() == null;
            }
        }

        protected override void EnterCourse(object obj)
        {
            // This check uses the sign-up button rather than IsSignedUp. While sign-up is offered
            // the account is not signed up, and entering is silently ignored.
            if (SignUpCommand.IsVisible)
            {
                return;
            }
            base.EnterCourse(obj);
        }

        public ButtonCommand SignUpCommand { get; }

        public ButtonCommand CancelSignUpCommand { get; }

        public ButtonCommand DetailCommand { get; }

        private bool _isSignedUp;
        public bool IsSignedUp
        {
            get => _isSignedUp;
            set
            {
                if (value == _isSignedUp) return;
                _isSignedUp = value;
                OnPropertyChanged(() => IsSignedUp);
            }
        }

        private async void GotoCourseDetailInfo(object obj)
        {
            try
            {
                await UiManager.ShowPageAsync<ICourseDetailPageViewModel>(new CourseDetailPageViewModel(Course), false, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnExecuteEditAction course ex :{ex}");
            }
        }

        private void OnSignedUpStateChanegd(object sender, SignUpStateChangedArgs e)
        {
            // Events arrive for every student and course; only those for this account and this
            // course change the buttons.
            if (e.StudentId != _accountId)
            {
                return;
            }

            if (e.CourseId != Id)
            {
                return;
            }

            var isSignedUp = e.IsSignedUp;
            IsSignedUp = isSignedUp;
            SignUpCommand.IsVisible = !isSignedUp;
            // Only sign-up, cancel and IsSignedUp are updated here. EnterCourseCommand is left
            // as it was.
            CancelSignUpCommand.IsVisible =  isSignedUp;
        }

        private async void CancelSubscribe(object obj)
        {
            try
            {
                // IsBusy is cleared in finally, even after an exception. On a non-success result,
                // the result's enum name is shown as the hint key and the buttons stay unchanged;
                // exceptions are only logged.
                IsBusy = true;
                var courseResult = await TeachingManager.UnSubscribeCourseAsync(Id);
                if (courseResult == CourseResult.Success)
                {
                    IsSignedUp = false;
                    SignUpCommand.IsVisible = true;
                    CancelSignUpCommand.IsVisible = false;
                    EnterCourseCommand.IsVisible = false;
                    UiManager.ShowHintMessage("CancelSignedUpSuccess");
                }
                else
                {
                    UiManager.ShowHintMessage(courseResult.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Failed to cancel sign up course: {ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void SubscribeCourse(object obj)
        {
            try
            {
                IsBusy = true;
                var courseResult = await TeachingManager.SubscribeCourseAsync(Id);
                if (courseResult == CourseResult.Success)
                {
                    IsSignedUp = true;
                    SignUpCommand.IsVisible = false;
                    CancelSignUpCommand.IsVisible = true;
                    // Unlike in the constructor, success shows the enter button whatever the
                    // course state; the next detail update for this course recomputes it.
                    EnterCourseCommand.IsVisible = true;
                    UiManager.ShowHintMessage("SignUpSuccess");
                }
                else
                {
                    UiManager.ShowHintMessage(courseResult.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Subscribe course failed; {ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void OnCourseDetailUpdated(object sender, CourseDetailUpdateArgs e)
        {
            if (e.CourseId == Course.Id)
            {
                // Each kind of item is applied only when present. Buttons are recomputed even when
                // neither kind is present, which also refreshes the time-based checks.
                var stateitem = e.Items.FirstOrDefault(i => i.CourseDetailItemType == CourseDetailItemType.State);
                if (stateitem != null)
                {
                    State = stateitem.GetValue<CourseState>();
                    OnPropertyChanged(() => State);
                }

                var posterItem =
                    e.Items.FirstOrDefault(
                         i => i.CourseDetailItemType == CourseDetailItemType.Poster);
                if (posterItem != null)
                {
                    Course.Poster = posterItem.GetValue<string>();
                    InitializePosterBytes();
                }

                UpdateCommandVisibility();
            }
        }

        private void UpdateCommandVisibility()
        {
            // Only the set of buttons matching the sign-up status is recomputed from the new
            // state and time. Once hidden by time, sign-up stays hidden.
            if (!IsSignedUp)
            {
                SignUpCommand.IsVisible = State == CourseState.NotStarted && DateTime.Now <= Course.Deadline;
            }
            else
            {
                CancelSignUpCommand.IsVisible = State == CourseState.NotStarted && DateTime.Now <= Course.StarTime;
                EnterCourseCommand.IsVisible = State == CourseState.NotStarted || State == CourseState.Started;
            }
        }

        protected override async Task OpenLiveCourseView()
        {
            var page = UiManager.GetPage<IStudentLiveCoursePageViewModel>();
            // An open page for the same course is reused. A missing page, a closed one or one for
            // another course is replaced by a new page built from this course.
            if (page == null || page.IsClosed || page.CourseId != Course.Id)
            {
                page = new StudentLiveCoursePageViewModel(Course);
            }

            await UiManager.ShowPageAsync<IStudentLiveCoursePageViewModel>(page, true, true);
        }

        public override void Dispose()
        {
            // The handler is detached before base.Dispose, so no sign-up event reaches a disposed
            // view model.
            TeachingManager.SignedUpStateChanged -= OnSignedUpStateChanegd;
            base.Dispose();
        }
    }
}
