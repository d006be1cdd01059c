/*
 * Holds the search bar's typed text and a Search command that calls the owner's action. A text
 * change raises PropertyChanged only when the value differs.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// Search bar: the typed text, and a command that runs the owner's search.
    /// </summary>
    public class PrimarySearchBarViewModel : ViewModel
    {
        private string _searchBarText;

        public PrimarySearchBarViewModel(Action search)
        {
            // A null search action leaves a command that does nothing when run.
            SearchCommand = new ButtonCommand(o => search?.Invoke(), "Search");
        }

        public ButtonCommand SearchCommand { get; }

        public string SearchBarText
        {
            get { return _searchBarText; }
            set
            {
                if (_searchBarText != value)
                {
                    _searchBarText = value;
                    OnPropertyChanged(() => SearchBarText);
                }
            }
        }
    }
}
