using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels
{
    /// <summary>
    /// The assign dialog's page: its title is the translation of the key it is opened with ("AssignDevice"
    /// lists terminals); all are selected when every item is.
    /// </summary>
    internal class AssignDependenciesDialogViewModel : ModalPageViewModel, IAssignDependenciesDialogViewModel
    {
        private readonly string _dialogTitle;

        public AssignDependenciesDialogViewModel(string dialogTitle)
        {
            _dialogTitle = dialogTitle;
        }

        public string DialogTitleTranslate => _dialogTitle.Translate();

        public ObservableCollection<TerminalOptionViewModel> Items { get; } = new ObservableCollection<TerminalOptionViewModel>();

        public bool IsSelectedAll => Items.Count > 0 && Items.All(item => item.IsSelected);

        /// <summary>
        /// Called by the view after a checkbox click changed an item.
        /// </summary>
        public void RaiseSelectedAllPropertyChanged()
        {
            OnPropertyChanged(() => IsSelectedAll);
        }
    }
}
