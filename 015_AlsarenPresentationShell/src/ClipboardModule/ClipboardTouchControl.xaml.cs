/*
 * Touch version of the clipboard list. It routes the selected and reselected events from
 * clipImageList to ClipboardViewModel.SelectClipImage, passing true as the second argument where
 * the list control passes false. The handlers are registered on the list itself, so item events
 * bubbling up from the list reach them.
 */
using System.Windows;
using System.Windows.Controls;

using Alsaren.Modules.ClipboardModule.View.ClipImage;
using Alsaren.Modules.ClipboardModule.View;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.ClipboardModule
{
    /// <summary>
    /// Interaction logic for ClipboardTouchControl.xaml
    /// </summary>
    public partial class ClipboardTouchControl : UserControl, Alsaren.Modules.ClipboardModule.IClipboardControl
    {
        public ClipboardTouchControl()
        {
            InitializeComponent();
            // Passing true lets the handler see events that were already marked handled.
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
            // Reselecting an item that is already selected still calls the view model. A plain
            // selection of an already selected item is ignored.
            if (vm != null && item != null && (!item.IsSelected | reselect))
            {
                // True is the only difference from ClipboardListControl's call.
                vm.SelectClipImage(item, true);
            }
        }
    }
}
