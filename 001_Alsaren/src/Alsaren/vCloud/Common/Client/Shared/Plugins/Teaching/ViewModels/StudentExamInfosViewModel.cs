using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Tab of a student's exams, a page at a time.
    /// No protocol message lists a student's exams, so the list stays local: it holds none and has no next page.
    /// </summary>
    public class StudentExamInfosViewModel : ViewModel
    {
        public StudentExamInfosViewModel()
        {
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore, "ShowMore");
        }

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
