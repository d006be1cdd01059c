using System;
using System.Linq;
using System.Threading;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The training page (TrainingView) and a course's detail window (CourseDetailWindow) on the cloud server stand-in:
    /// a student opens the training menu, finds the expert's course among those not started, signs up in its detail
    /// window, and the course is then listed as signed up for, also when the page loads its lists anew.
    /// </summary>
    public class CourseSignUpTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert },
            new Account { Id = "acc-s", Name = "sue", Password = "s-pass" }
        });
        private readonly CloudClientRun _sue;

        public CourseSignUpTests()
        {
            _server.Server.Data.Courses.Add(new Course
            {
                Id = "c-1", Name = "Liver scan", TeacherId = "acc-t", StartTime = DateTime.UtcNow.AddDays(2), Deadline = DateTime.UtcNow.AddDays(1), Duration = 60
            });
            _sue = new CloudClientRun(_server, "sue", "s-pass");
        }

        public void Dispose()
        {
            _sue.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void AStudentSignsUpForTheExpertsCourseAndSeesItListed()
        {
            var training = new TrainingPageViewModel();
            var loads = 0;
            training.CourseRefresh += (s, e) => Interlocked.Increment(ref loads);

            training.ClickCommand.Execute(null);
            Assert.Same(training, _sue.WaitShown<ITrainingPageViewModel, TrainingPageViewModel>());
            Assert.True(SpinWait.SpinUntil(() => loads == 1, 10000));
            Assert.Empty(training.SignedUpCourses);
            training.NotStartedCourses.Single(c => c.Course.Id == "c-1").TapCommand.Execute(null);
            var detail = _sue.WaitShown<ICourseDetailPageViewModel, CourseDetailPageViewModel>();
            Assert.Equal("tom", detail.TeacherName);
            detail.SignedUpCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => training.SignedUpCourses.Any(c => c.Course.Id == "c-1"), 10000));
            training.ClickCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => loads == 2, 10000));
            Assert.Equal("Liver scan", Assert.Single(training.SignedUpCourses).CourseName);
            Assert.DoesNotContain(training.NotStartedCourses, c => c.Course.Id == "c-1");
        }
    }
}
