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
    /// The teaching page (TeachingView, the Training menu's page on the PC) shows the role panel of its view model's
    /// CurrentRoleViewModel: shown as the account's first menu entry, it chooses it from the account logged on, on the
    /// cloud server stand-in (an expert teaches and finds the courses he gives; any other account is a student).
    /// </summary>
    public class TeachingRolePanelTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", UserType = UserTypes.Expert, Features = { "Training" } },
            new Account { Id = "acc-s", Name = "sue", Password = "s-pass", Features = { "Training" } }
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
                var page = tom.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
                Assert.IsType<ExpertViewModel>(page.CurrentRoleViewModel);
                Assert.True(tom.Until(() => page.Groups.SelectMany(g => g.Courses).SingleOrDefault() is UsCourseViewModel));
            }
            using (var sue = new CloudClientRun(_server, "sue", "s-pass"))
            {
                Assert.IsType<StudentViewModel>(sue.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>().CurrentRoleViewModel);
            }
        }
    }
}
