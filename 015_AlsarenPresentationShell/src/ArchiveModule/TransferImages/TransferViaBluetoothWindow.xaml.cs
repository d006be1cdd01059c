/*
 * Code-behind for the Bluetooth transfer window. It wraps the supplied image collection in a new
 * view model. While the preview list allows multiple selection, it copies each item's selection
 * state onto its ViewModeImage. After every such change it asks the Send command to re-evaluate
 * whether it can run, so the command's enabled state follows the chosen images.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.ArchiveModule.View.TransferImages;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Presentation.Controls.Commons;
using Primitives = Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.ArchiveModule.TransferImages
{
    /// <summary>
    /// Interaction logic for TransferViaBluetoothWindow.xaml
    /// </summary>
    public partial class TransferViaBluetoothWindow : FunctionWindow
    {
        public TransferViaBluetoothWindow()
        {
            InitializeComponent();

            // Registered with handledEventsToo set to true so the handlers still run when another
            // handler has already marked the event handled.
            ImagePreview.AddHandler(ListBoxItem.UnselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemUnselected), true);
            ImagePreview.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemSelected), true);
            // The reselect event comes from the custom list box item and is treated as a
            // selection.
            ImagePreview.AddHandler(Primitives.AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemReselected), true);
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            // A data context that is not an image collection reaches the view model as null.
            var clipImagesList = dataContext as System.Collections.ObjectModel.ObservableCollection<ViewModeImage>;
            var viewModel = new TransferViaBluetoothViewModel(clipImagesList);
            DataContext = viewModel;
        }

        private void OnClipImagesListBoxItemUnselected(object sender, RoutedEventArgs e)
        {
            // In single selection mode the handler does nothing, so IsSelected is kept in step
            // with the list only in multiple mode.
            if (ImagePreview.SelectionMode == SelectionMode.Multiple)
            {
                var item = e.OriginalSource as FrameworkElement;
                var image = item.DataContext as ViewModeImage;
                if (image != null)
                {
                    image.IsSelected = false;
                    UpdateSend();
                }
            }
        }

        private void OnClipImagesListBoxItemReselected(object sender, RoutedEventArgs e)
        {
            if (ImagePreview.SelectionMode == SelectionMode.Multiple)
            {
                var item = e.OriginalSource as FrameworkElement;
                var image = item.DataContext as ViewModeImage;
                if (image != null)
                {
                    image.IsSelected = true;
                    UpdateSend();
                }
            }
        }

        private void OnClipImagesListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            if (ImagePreview.SelectionMode == SelectionMode.Multiple)
            {
                var item = e.OriginalSource as FrameworkElement;
                var image = item.DataContext as ViewModeImage;
                if (image != null)
                {
                    image.IsSelected = true;
                    UpdateSend();
                }
            }
        }

        void UpdateSend()
        {
            var vm = DataContext as TransferViaBluetoothViewModel;
            if (vm != null)
            {
                // Raising CanExecuteChanged makes bound controls query the Send command's
                // CanExecute again.
                vm.BluetoothSender.Send.RaiseCanExecuteChanged();
            }
        }
    }
}
