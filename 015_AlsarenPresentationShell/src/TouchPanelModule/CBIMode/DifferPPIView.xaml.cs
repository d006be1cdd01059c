/*
 * Code-behind for the parametric imaging touch-panel window, relaying image list selection to a
 * PerfusionParametricImagingViewModel that GenerateViewModel builds from the function object. A
 * plain selection forwards the chosen ParametricImageViewModel to OnImageSelected. Tapping an
 * already selected item deselects it, and the view model is told that no image is chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Alsaren.Infrastructure.ViewModels;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    public partial class PPIView : FunctionWindow
    {
        public PPIView()
        {
            InitializeComponent();

            // The final true argument makes these handlers run even for events that an inner
            // element has already marked handled.
            ImagesList.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnImageListItemSelected), true);
            ImagesList.AddHandler(AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnImageListItemReselected), true);
        }

        #region Event Handlers

        private void OnImageListItemReselected(object sender, RoutedEventArgs e)
        {
            // BeginInvoke queues the deselection on the dispatcher, so it runs after the current
            // event routing has finished rather than inside it.
            ImagesList.Dispatcher.BeginInvoke(new Action(() =>
            {
                var replayViewModel = DataContext as PerfusionParametricImagingViewModel;
                var image = (e.OriginalSource as FrameworkElement).DataContext as ParametricImageViewModel;
                if (replayViewModel != null && image != null)
                {
                    // Clearing IsSelected and passing null makes a second tap on the same image
                    // work as a toggle that leaves no image selected.
                    image.IsSelected = false;
                    replayViewModel.OnImageSelected(null);
                }
            }));
        }

        private void OnImageListItemSelected(object sender, RoutedEventArgs e)
        {
            var replayViewModel = DataContext as PerfusionParametricImagingViewModel;
            var image = (e.OriginalSource as FrameworkElement).DataContext as ParametricImageViewModel;
            if (replayViewModel != null && image != null)
            {
                replayViewModel.OnImageSelected(image);
            }
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// The base call runs first, and a view model is created only when DataContext does not
        /// already hold one of this type, so repeated calls keep the existing instance.
        /// </summary>
        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            PerfusionParametricImagingFunction functionInstance = dataContext as PerfusionParametricImagingFunction;
            if (functionInstance != null)
            {
                var viewModel = DataContext as PerfusionParametricImagingViewModel;
                if (viewModel == null)
                {
                    viewModel = new PerfusionParametricImagingViewModel(functionInstance);
                    DataContext = viewModel;
                }
            }
        }

        #endregion
    }
}
