/*
 * Seeds tom's course c-1, starting in two days with its deadline tomorrow, and runs sue's client
 * with the Training feature. On the teaching page she switches to other courses, finds c-1, and
 * signs up through its command. Then she switches to her own courses. The test checks that c-1
 * shows up there as a fresh view model that is signed up and offers a visible cancel command.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The teaching page (TeachingView, the PC's Training menu page) on the cloud server stand-in: a student finds the
    /// expert's course under Other courses, signs up with its SignUp button, and the course is then listed signed up
    /// under My courses.
    /// </summary>
    public class CourseSignUpTests : IDisposable
    {
        /// <summary>
        /// Only sue has the Training feature; tom is there as the course's teacher and has no
        /// client.
        /// </summary>
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert },
            new Account { Id = "acc-s", Name = "sue", Password = "s-pass", Features = { "Training" } }
        });
        private readonly CloudClientRun _sue;

        public CourseSignUpTests()
        {
            // Added before sue's client starts, so her first course load already includes c-1.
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
        public void AStudentSignsUpForTheExpertsCourseAndSeesItAmongHerCourses()
        {
            var page = _sue.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
            OtherCourseViewModel course = null, mine = null;

            // The other-courses filter lists courses of other teachers, c-1 among them.
            _sue.Ui(() => page.FilterOtherCourseState = true);
            Assert.True(_sue.Until(() => (course = Course(page)) != null));
            Assert.Equal("Liver scan", course.Name);
            _sue.Ui(() => course.SignUpCommand.Execute(null));
            // After signing up, the SignUp button must also hide, not only the flag turn true.
            Assert.True(_sue.Until(() => course.IsSignedUp && !course.SignUpCommand.IsVisible));
            _sue.Ui(() => page.FilterMyCourseState = true);

            // mine != course requires the My courses list to be rebuilt with a new view model for
            // c-1, not the one from the other list.
            Assert.True(_sue.Until(() => (mine = Course(page)) != null && mine != course));
            Assert.True(mine.IsSignedUp);
            Assert.True(mine.CancelSignUpCommand.IsVisible);
        }

        private static OtherCourseViewModel Course(TeachingPageViewModel page)
        {
            // Flattens all groups, keeps only OtherCourseViewModel entries and returns c-1 or
            // null; SingleOrDefault throws if c-1 appears twice.
            return page.Groups.SelectMany(g => g.Courses).OfType<OtherCourseViewModel>().SingleOrDefault(c => c.Id == "c-1");
        }
    }
}
