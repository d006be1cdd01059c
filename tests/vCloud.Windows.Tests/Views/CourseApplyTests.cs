using System;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// An expert applies for a course from the teaching page (ExpertView's ApplyCourseCommand) on the cloud server
    /// stand-in: the form (UsCourseWindow over UsCoursePageViewModel) is filled as the window binds it - name,
    /// information, duration, the start and deadline dates with their hour/minute pickers, the poster its browse button
    /// picks - and its Submit sends the course to the server, which then holds it at the picked times under his name.
    /// </summary>
    public class CourseApplyTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert, Features = { "Training" } }
        });
        private readonly CloudClientRun _tom;

        public CourseApplyTests()
        {
            _tom = new CloudClientRun(_server, "tom", "t-pass");
        }

        public void Dispose()
        {
            _tom.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void TheAppliedCourseReachesTheServerThroughTheFormsSubmit()
        {
            var teaching = _tom.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
            _tom.Ui(() => teaching.ApplyCourseCommand.Execute(null));
            var form = _tom.WaitShown<IUsCoursePageViewModel, UsCoursePageViewModel>();
            var poster = Path.Combine(_server.Folder, "poster.png");
            File.WriteAllBytes(poster, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            var day = DateTime.Today.AddDays(3);

            _tom.Ui(() =>
            {
                form.CourseName = "Thyroid nodules";
                form.Information = "TI-RADS in practice";
                form.Duration = 45;
                form.StartTime = day;
                form.SelectedHour = 14;
                form.SelectedMinute = 35;
                form.Deadline = day.AddDays(-1);
                form.SelectedDeadLineHour = 9;
                form.Poster = poster;
                form.SubmitCommand.Execute(null);
            });

            Assert.True(_tom.Until(() => form.SubmitResult == CourseResult.Success && form.Result == ModalPageResult.Submit));
            var course = _server.Server.Data.Courses.Single();
            Assert.Equal(("Thyroid nodules", "TI-RADS in practice", 45, "acc-t"), (course.Name, course.Information, course.Duration, course.TeacherId));
            Assert.Equal(day.AddHours(14).AddMinutes(35).ToUniversalTime(), course.StartTime);
            Assert.Equal(day.AddDays(-1).AddHours(9).ToUniversalTime(), course.Deadline);
            Assert.False(string.IsNullOrEmpty(course.Poster));
        }
    }
}
