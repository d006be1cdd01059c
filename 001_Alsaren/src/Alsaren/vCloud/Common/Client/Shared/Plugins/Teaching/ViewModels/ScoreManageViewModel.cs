using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Tab of the students' scores (answer sheets), a page at a time; the view exports the loaded ones.
    /// No protocol message lists answer sheets, so the list stays local: it holds none and has no next page.
    /// </summary>
    public class ScoreManageViewModel : ViewModel
    {
        public ScoreManageViewModel()
        {
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore, "ShowMore");
        }

        /// <summary>
        /// The answer sheets loaded so far.
        /// </summary>
        public ObservableCollection<AnswerSheetDataViewModel> AnswerSheets { get; } = new ObservableCollection<AnswerSheetDataViewModel>();

        /// <summary>
        /// Loads the next page (the view runs it at the list's end).
        /// </summary>
        public ButtonCommand ShowMoreCommand { get; }

        private void OnExecuteShowMore(object o)
        {
            // Nothing to ask the server for: the list has no more pages.
            ShowMoreCommand.IsVisible = false;
        }
    }
}
