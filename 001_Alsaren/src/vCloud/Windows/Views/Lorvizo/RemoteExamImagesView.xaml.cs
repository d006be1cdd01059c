/*
 * Exposes `MouseWheelCommand`, which forwards a mouse-wheel event to nested list boxes. It finds
 * the nearest `ListBox` above the event source and raises a copy of the wheel event on the outer
 * list box that contains it, if there is one. It then raises another copy on the inner list box
 * itself, so both can respond to one wheel turn.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Interaction logic for RemoteExamImagesView.xaml
    /// </summary>
    public partial class RemoteExamImagesView : UserControl
    {
        public RemoteExamImagesView()
        {
            InitializeComponent();
            MouseWheelCommand = new RelayCommand(OnTerminalDatasPreviewMouseWheel);
        }

        public ICommand MouseWheelCommand { get; set; }

        private void OnTerminalDatasPreviewMouseWheel(object e)
        {
            // Arguments of any other type are ignored.
            var mouseWheelArgs = e as MouseWheelEventArgs;
            if (mouseWheelArgs == null)
                return;

            var data = mouseWheelArgs.OriginalSource as System.Windows.DependencyObject;
            var itemList = data.FindVisualParent<ListBox>();
            if (itemList == null)
                return;

            // Each target gets a fresh args instance with the inner list as source, so a `Handled`
            // flag set by the outer list does not stop the inner one.
            var eventArg = new MouseWheelEventArgs(mouseWheelArgs.MouseDevice, mouseWheelArgs.Timestamp, mouseWheelArgs.Delta)
            {RoutedEvent = MouseWheelEvent, Source = itemList};
            var parentList = itemList.FindVisualParent<ListBox>();
            if (parentList != null)
                parentList.RaiseEvent(eventArg);

            eventArg = new MouseWheelEventArgs(mouseWheelArgs.MouseDevice, mouseWheelArgs.Timestamp, mouseWheelArgs.Delta)
            {RoutedEvent = MouseWheelEvent, Source = itemList};
            itemList.RaiseEvent(eventArg);
        }
    }
}
