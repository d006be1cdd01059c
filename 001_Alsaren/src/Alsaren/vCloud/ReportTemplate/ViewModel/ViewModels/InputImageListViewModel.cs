// Written from its caller (ImageListView): the view model of a report template element holding a list of images,
// each of which shows its operation panel while the mouse is over it.
using System.Collections.ObjectModel;
using Alsaren.vCloud.Report.Models;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class InputImageListViewModel : ElementViewModel
    {
        public InputImageListViewModel(Element element) : base(element)
        {
        }

        public ObservableCollection<ImageItemViewModel> Images { get; } = new ObservableCollection<ImageItemViewModel>();
    }

    public class ImageItemViewModel : Common.Client.Shared.Common.ViewModels.ViewModel
    {
        private bool _isOperationPanelVisible;

        public bool IsOperationPanelVisible
        {
            get => _isOperationPanelVisible;
            set
            {
                _isOperationPanelVisible = value;
                OnPropertyChanged(nameof(IsOperationPanelVisible));
            }
        }
    }
}
