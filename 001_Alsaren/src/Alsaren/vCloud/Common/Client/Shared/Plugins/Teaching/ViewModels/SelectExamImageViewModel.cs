using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Page choosing exam images for a teaching exam, a page of images at a time. No protocol
    /// message lists the images an exam may take, so the list stays local: it holds none and has
    /// no next page.
    /// </summary>
    public class SelectExamImageViewModel : ModalPageViewModel, ISelectExamImageViewModel
    {
        public SelectExamImageViewModel()
        {
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore, "ShowMore");
        }

        /// <summary>
        /// Loads the next page of images (the view runs it at the list's end).
        /// </summary>
        public ButtonCommand ShowMoreCommand { get; }

        private void OnExecuteShowMore(object o)
        {
            ShowMoreCommand.IsVisible = false;
        }
    }
}
