using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The class join-request list (ClassApplicationListView) and the exam image picker
    /// (SelectExamImageView) run ShowMore at the list's end; no server message lists either, so
    /// the first ShowMore ends the list and leaves the page open.
    /// </summary>
    public class TeachingListPagesTests
    {
        [Fact]
        public void ShowMoreAtTheEndOfAnUnservedListEndsIt()
        {
            var applications = new ClassApplicationListViewModel();
            var images = new SelectExamImageViewModel();

            applications.ShowMoreCommand.Execute(null);
            images.ShowMoreCommand.Execute(null);

            Assert.False(applications.ShowMoreCommand.IsVisible);
            Assert.False(images.ShowMoreCommand.IsVisible);
            Assert.False(applications.IsClosed);
            Assert.False(images.IsClosed);
        }
    }
}
