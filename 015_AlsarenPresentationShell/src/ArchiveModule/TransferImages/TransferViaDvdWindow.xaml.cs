/*
 * Code-behind for the DVD transfer window. A new view model wraps the image collection. In
 * multiple selection mode, each preview item's selected, unselected or reselected event is copied
 * onto its ViewModeImage. Each change then calls the view model's UpdateDvdStatus, so the DVD
 * state reflects the current selection.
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
    /// Interaction logic for TransferViaDvdWindow.xaml
    /// </summary>
    public partial class TransferViaDvdWindow : FunctionWindow
    {
        public TransferViaDvdWindow()
        {
            InitializeComponent();

            // Passing true as the last argument makes the handlers fire even for events already
            // marked handled.
            ImagePreview.AddHandler(ListBoxItem.UnselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemUnselected), true);
            ImagePreview.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemSelected), true);
            // Reselecting an item, an event of the custom list box item, sets IsSelected to true
            // just like a first selection.
            ImagePreview.AddHandler(Primitives.AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemReselected), true);
        }

        private void OnClipImagesListBoxItemUnselected(object sender, RoutedEventArgs e)
        {
            // Outside multiple selection mode nothing is recorded and UpdateDvdStatus is not
            // called.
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
            // Does nothing until GenerateViewModel has set a TransferViaDvdViewModel as the data
            // context.
            var vm = DataContext as TransferViaDvdViewModel;
            if (vm != null)
            {
                vm.UpdateDvdStatus();
            }
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            // Any data context other than an image collection becomes null here and is still
            // passed to the view model.
            var clipImagesList = dataContext as System.Collections.ObjectModel.ObservableCollection<ViewModeImage>;

            var viewModel = new TransferViaDvdViewModel(clipImagesList);
            DataContext = viewModel;
        }
    }
}
