/*
 * Seeds tom's course c-1 and c-2, "Carotid basics", held by another account, then runs tom's
 * client. Tom opens the edit form of c-1 from the teaching page and first submits the name c-2
 * already holds. That must end as DuplicatedName with the form left open. A new name then
 * succeeds: the form submits and closes exactly once, and the server's c-1 holds the new name and
 * duration.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;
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
    /// The course edit window (EditCourseWindow over UsCoursePageViewModel), opened by the Edit of tom's course on the
    /// teaching page, on the cloud server stand-in: its Submit sends the edited course through the teaching manager,
    /// and the page closes only when the server accepts it (a name another course holds is refused).
    /// </summary>
    public class EditCourseSubmitTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert, Features = { "Training" } }
        });
        private readonly CloudClientRun _tom;

        public EditCourseSubmitTests()
        {
            var start = DateTime.UtcNow.AddDays(2);
            // Tom's only course, with its deadline one day before its start.
            _server.Server.Data.Courses.Add(new Course { Id = "c-1", Name = "Liver scan", TeacherId = "acc-t", Duration = 30, StartTime = start, Deadline = start.AddDays(-1), ApplyState = ApplyState.NoApproval });
            // Held by another account, this course supplies the name that clashes on the first
            // submit.
            _server.Server.Data.Courses.Add(new Course { Id = "c-2", Name = "Carotid basics", TeacherId = "acc-x", StartTime = start, Deadline = start });
            _tom = new CloudClientRun(_server, "tom", "t-pass");
        }

        public void Dispose()
        {
            _tom.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void SubmitSendsTheEditedCourseAndClosesOnlyWhenAccepted()
        {
            var teaching = _tom.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
            UsCourseViewModel course = null;
            // Polls until the page lists exactly one UsCourseViewModel and keeps it for its Edit
            // command.
            Assert.True(_tom.Until(() => (course = teaching.Groups.SelectMany(g => g.Courses).OfType<UsCourseViewModel>().SingleOrDefault()) != null));
            _tom.Ui(() => course.EditCommand.Execute(null));
            var form = _tom.WaitShown<IUsCoursePageViewModel, UsCoursePageViewModel>();
            var closed = 0;

            _tom.Ui(() =>
            {
                // Subscribed on the UI thread before any submit, so both attempts are counted.
                form.ClosedRequest += (s, e) => closed++;
                form.CourseName = "Carotid basics";
                form.Duration = 45;
                form.SubmitCommand.Execute(null);
            });
            // Waiting for IsBusy to clear too makes the close check below run after the refused
            // submit has finished.
            Assert.True(_tom.Until(() => form.SubmitResult == CourseResult.DuplicatedName && !form.IsBusy));
            // Still 0: a refused name must not close the form.
            _tom.Ui(() => Assert.Equal(0, closed));

            _tom.Ui(() =>
            {
                form.CourseName = "Carotid advanced";
                // Duration 45 stays from the first attempt; only the name changes.
                form.SubmitCommand.Execute(null);
            });
            // Success, a Submit result and exactly one close must all hold together.
            Assert.True(_tom.Until(() => form.SubmitResult == CourseResult.Success && form.Result == ModalPageResult.Submit && closed == 1));
            var stored = _server.Server.Data.Courses.Single(c => c.Id == "c-1");
            // The server's c-1 holds the new name and the duration from the first attempt.
            Assert.Equal(("Carotid advanced", 45), (stored.Name, stored.Duration));
        }
    }
}
