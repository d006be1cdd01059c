using System;
using System.Linq;
using System.Threading;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The teaching page (TeachingView) shows the role panel of its view model's CurrentRoleViewModel: a click on the
    /// teaching menu chooses it from the account logged on, on the cloud server stand-in (an expert teaches and finds
    /// the courses he gives; any other account is a student).
    /// </summary>
    public class TeachingRolePanelTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert },
            new Account { Id = "acc-s", Name = "sue", Password = "s-pass" }
        });

        public TeachingRolePanelTests()
        {
            _server.Server.Data.Courses.Add(new Course
            {
                Id = "c-1", Name = "Liver scan", TeacherId = "acc-t", StartTime = DateTime.UtcNow.AddDays(2), Deadline = DateTime.UtcNow.AddDays(1)
            });
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheShownPageHoldsTheRoleOfTheLoggedOnAccount()
        {
            using (var tom = new CloudClientRun(_server, "tom", "t-pass"))
            {
                var page = new TeachingPageViewModel();
                page.ClickCommand.Execute(null);
                Assert.Same(page, tom.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>());
                Assert.IsType<ExpertViewModel>(page.CurrentRoleViewModel);
                Assert.True(SpinWait.SpinUntil(() => page.Groups.SelectMany(g => g.Courses).Any(), 10000));
                Assert.IsType<UsCourseViewModel>(page.Groups.SelectMany(g => g.Courses).Single());
            }
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            {
                var page = new TeachingPageViewModel();
                page.ClickCommand.Execute(null);
                Assert.Same(page, sue.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>());
                Assert.IsType<StudentViewModel>(page.CurrentRoleViewModel);
            }
        }
    }
}
