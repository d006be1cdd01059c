using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Page listing the requests to join a class, a page at a time. No protocol message lists a
    /// class's join requests, so the list stays local: it holds none and has no next page.
    /// </summary>
    public class ClassApplicationListViewModel : ModalPageViewModel, IClassApplicationListViewModel
    {
        public ClassApplicationListViewModel()
        {
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore, "ShowMore");
        }

        /// <summary>
        /// Loads the next page of join requests (the view runs it at the list's end).
        /// </summary>
        public ButtonCommand ShowMoreCommand { get; }

        private void OnExecuteShowMore(object o)
        {
            // Nothing to ask the server for: the list has no more pages.
            ShowMoreCommand.IsVisible = false;
        }
    }
}
