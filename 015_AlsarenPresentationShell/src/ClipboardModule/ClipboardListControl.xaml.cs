/*
 * Passes clip-image selections from clipImageList to ClipboardViewModel.SelectClipImage with false
 * as the second argument. The touch control makes the same call with true. Both the ordinary
 * selected event and the reselected event from the custom list box item are routed into one
 * method.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.ClipboardModule.View.ClipImage;
using Alsaren.Modules.ClipboardModule.View;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.ClipboardModule
{
    /// <summary>
    /// Interaction logic for ClipboardListControl.xaml
    /// </summary>
    public partial class ClipboardListControl : UserControl, Alsaren.Modules.ClipboardModule.IClipboardControl
    {
        public ClipboardListControl()
        {
            InitializeComponent();
            // Passing true means these handlers run even after another handler has marked the
            // event handled.
            clipImageList.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemSelected), true);
            clipImageList.AddHandler(Presentation.Controls.Primitives.AlsarenListBoxItem.ReselectedEvent, new RoutedEventHandler(OnClipImagesListBoxItemReselected), true);
        }

        private void OnClipImagesListBoxItemReselected(object sender, RoutedEventArgs e)
        {
            SelectClipImage(e, true);
        }

        private void OnClipImagesListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            SelectClipImage(e, false);
        }

        private void SelectClipImage(RoutedEventArgs e, bool reselect)
        {
            ClipboardViewModel vm = this.DataContext as ClipboardViewModel;
            ClipImageViewModel item = (e.OriginalSource as FrameworkElement).DataContext as ClipImageViewModel;
            // A plain selection goes through only if the item is not already selected. A reselect
            // always goes through. The item comes from the DataContext of the element that raised
            // the event.
            if (vm != null && item != null && (!item.IsSelected | reselect))
            {
                vm.SelectClipImage(item, false);
            }
        }
    }
}
