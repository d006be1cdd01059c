/*
 * Backs the modal editor for one term item. It copies the item's description and summary into its
 * own fields and lets the page edit those copies. It writes them back to the TermItemViewModel
 * only when the confirm command runs, then asks to close. Closing any other way leaves the item
 * unchanged.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    class TermItemEditorWindowViewModel : ModalPageViewModel
    {
        private readonly TermItemViewModel _termItemViewModel;

        private string _termDescription;

        public string TermDescription
        {
            get { return _termDescription; }
            set
            {
                if(_termDescription != value)
                {
                    _termDescription = value;

                    OnPropertyChanged(() => TermDescription);
                }
            }
        }
        private string _termSummary;

        public string TermSummary
        {
            get { return _termSummary; }
            set
            {
                if(_termSummary != value)
                {
                    _termSummary = value;

                    OnPropertyChanged(() => TermSummary);
                }
            }
        }

        public ButtonCommand ConfirCommand { get; }

        public TermItemEditorWindowViewModel(TermItemViewModel termItemViewModel)
        {
            _termItemViewModel = termItemViewModel;

            // The backing fields are set directly, so no change notification is raised during
            // construction.
            _termDescription = termItemViewModel.ItemDescription;
            _termSummary = termItemViewModel.ItemSummary;

            ConfirCommand = new ButtonCommand(UpdateTermItem, "Confirm");
        }

        public void UpdateTermItem(object o)
        {
            // The description is written first. If it is rejected, the item keeps its old
            // description and re-enters editing, and the summary is still written against that old
            // description.
            _termItemViewModel.ItemDescription= _termDescription;
            _termItemViewModel.ItemSummary = _termSummary;
            OnClosedRequest();
        }
    }
}
