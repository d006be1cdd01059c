// Written for the build: the base of the display's measure windows (MeasureConfigWindow, OBGraphWindow), declared
// nowhere. A client window over one of the workstation's modal view models; holds only what those windows use.
using System;
using Alsaren.Infrastructure.ViewModels;

namespace vCloud.Windows.Views
{
    /// <summary>
    /// GenerateViewModel makes the modal view model the DataContext; the window closes when the view
    /// model asks its view to close.
    /// </summary>
    public class WorkstationWindow : BaseWindow
    {
        public new ModalUiViewModel ViewModel => DataContext as ModalUiViewModel;

        public virtual void GenerateViewModel(object dataContext)
        {
            DataContext = dataContext;
            if (dataContext is ModalUiViewModel viewModel)
            {
                viewModel.CloseViewRequested += OnCloseViewRequested;
            }
        }

        private void OnCloseViewRequested(object sender, EventArgs e)
        {
            ((ModalUiViewModel)sender).CloseViewRequested -= OnCloseViewRequested;
            Close();
        }
    }
}
