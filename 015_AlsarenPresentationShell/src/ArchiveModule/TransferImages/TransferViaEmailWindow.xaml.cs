/*
 * Code-behind for the email transfer window. GenerateViewModel wraps the supplied image collection
 * in a new view model. While the preview list is in multiple selection mode, the list's select,
 * unselect and reselect events set IsSelected on the matching ViewModeImage. Every such change
 * makes the view model's SaveToEmail command re-evaluate whether it can run.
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
    /// Interaction logic for TransferViaEmailWindow.xaml
    /// </summary>
    public partial class TransferViaEmailWindow : FunctionWindow
    {
        public TransferViaEmailWindow()
        {
            InitializeComponent();

            // The true argument registers for routed events even after they are marked handled, so
            // these updates are not skipped.
            ImagePreview.AddHandler(ListBoxItem.UnselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemUnselected), true);
            ImagePreview.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemSelected), true);
            ImagePreview.AddHandler(Primitives.AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemReselected), true);

          
        }

        private void OnClipImagesListBoxItemUnselected(object sender, RoutedEventArgs e)
        {
            // Single selection mode leaves IsSelected and the command untouched.
            if (ImagePreview.SelectionMode == SelectionMode.Multiple)
            {
                // The event's original source is the list box item, whose data context is the
                // image it shows.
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

        /// <summary>
        /// A first selection and a reselection produce the same result: the image is marked
        /// selected.
        /// </summary>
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
            var vm = DataContext as TransferViaEmailViewModel;
            if (vm != null)
            {
                // Raising CanExecuteChanged makes controls bound to SaveToEmail query its
                // CanExecute again.
                vm.EmailSender.SaveToEmail.RaiseCanExecuteChanged();
            }
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            var clipImagesList = dataContext as System.Collections.ObjectModel.ObservableCollection<ViewModeImage>;

            // A new view model replaces the data context on each call.
            var viewModel = new TransferViaEmailViewModel(clipImagesList);
            DataContext = viewModel;
        }
    }
}
