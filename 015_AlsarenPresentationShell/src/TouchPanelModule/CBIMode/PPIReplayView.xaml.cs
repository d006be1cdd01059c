/*
 * Code-behind for the replay version of the parametric imaging window, linking its image list to a
 * PerfusionParametricImagingReplayViewModel. GenerateViewModel creates that view model once from a
 * PerfusionParametricImagingReplayFunction. A selection then forwards the chosen image to
 * OnImageSelected, and a second tap on the selected image clears it and sends null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    /// <summary>
    /// PPIReplayView.xaml 的交互逻辑
    /// </summary>
    public partial class PPIReplayView : FunctionWindow
    {
        public PPIReplayView()
        {
            InitializeComponent();

            // Registered with handledEventsToo set to true, so both handlers still fire when the
            // item or list has already handled the routed event.
            ImagesList.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnImageListItemSelected), true);
            ImagesList.AddHandler(AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnImageListItemReselected), true);
        }

        #region Event Handlers

        private void OnImageListItemReselected(object sender, RoutedEventArgs e)
        {
            // The work is posted to the dispatcher, so the item's own reselect handling completes
            // before its IsSelected flag is reset here.
            ImagesList.Dispatcher.BeginInvoke(new Action(()=>{
                var replayViewModel = DataContext as PerfusionParametricImagingReplayViewModel;
                var image = (e.OriginalSource as FrameworkElement).DataContext as ParametricImageViewModel;
                if (replayViewModel != null && image != null)
                {
                    // Both the item flag and the view model are cleared, so the list and the
                    // replay view model agree that nothing is selected.
                    image.IsSelected = false;
                    replayViewModel.OnImageSelected(null);
                }
            }));
        }

        private void OnImageListItemSelected(object sender, RoutedEventArgs e)
        {
            var replayViewModel = DataContext as PerfusionParametricImagingReplayViewModel;
            var image = (e.OriginalSource as FrameworkElement).DataContext as ParametricImageViewModel;
            if (replayViewModel != null && image != null)
            {
                replayViewModel.OnImageSelected(image);
            }
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// When DataContext is already a replay view model, it is kept. A new one is built only if
        /// the argument is a replay function and none exists.
        /// </summary>
        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            PerfusionParametricImagingReplayFunction functionInstance = dataContext as PerfusionParametricImagingReplayFunction;
            if (functionInstance != null)
            {
                var viewModel = DataContext as PerfusionParametricImagingReplayViewModel;
                if (viewModel == null)
                {
                    viewModel = new PerfusionParametricImagingReplayViewModel(functionInstance);
                    DataContext = viewModel;
                }
            }
        }

        #endregion
    }
}
