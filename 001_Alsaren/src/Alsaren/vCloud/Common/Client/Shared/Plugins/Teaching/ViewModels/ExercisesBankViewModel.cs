using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Tab of the teacher's exercises, a page at a time.
    /// No protocol message lists exercises, so the list stays local: it holds none and has no next page.
    /// </summary>
    public class ExercisesBankViewModel : ViewModel
    {
        public ExercisesBankViewModel()
        {
            ShowMoreCommand = new ButtonCommand(OnExecuteShowMore, "ShowMore");
        }

        /// <summary>
        /// Raised when the list is emptied for a new search (the view scrolls back to the top).
        /// </summary>
        public event EventHandler DataCleared;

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
