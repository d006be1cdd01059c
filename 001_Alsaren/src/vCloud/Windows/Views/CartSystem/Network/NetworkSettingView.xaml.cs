/*
 * A network settings view that disposes its NetworkInterfacesViewModel when unloaded and reroutes
 * mouse-wheel input out of nested ListBoxes. The wheel handler raises a fresh MouseWheel event on
 * the outer ListBox and another on the element that received the preview, so both get to scroll.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vCloud.Windows.CartSystem.Network;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.CartSystem.Network
{
    /// <summary>
    /// NetworkSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkSettingView : UserControl
    {
        public NetworkSettingView()
        {
            InitializeComponent();
            this.Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Disposal happens only when the DataContext is a NetworkInterfacesViewModel; any
            // other type is ignored.
            var networkModel = this.DataContext as NetworkInterfacesViewModel;
            networkModel?.Dispose();
        }

        /// <summary>
        /// 防止嵌套的ListBox在滑动时，触发外层的ListBox和内层ListBox。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Any exception inside is swallowed, so a failed reroute never escapes the input
            // handler.
            try
            {
                var uiElement = sender as UIElement;
                if (uiElement == null) return;
                // Get the control that rasied the event
                var s = e.OriginalSource as DependencyObject;
                // This finds the nearest ListBox above the element under the pointer; without one,
                // the event keeps its normal routing.
                var innerItemscontrol = UIHelper.FindVisualParent<ListBox>(s);
                if (innerItemscontrol == null) return;
                //Get the OuterItemsControl
                var outerItemsControl = UIHelper.FindVisualParent<ListBox>(innerItemscontrol);
                if (outerItemsControl != null)
                {
                    //Convert the event and send it to the Parent 
                    var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = MouseWheelEvent,
                        Source = innerItemscontrol
                    };
                    // The copy is the bubbling MouseWheel event, not the preview, so raising it
                    // does not re-enter this handler.
                    outerItemsControl.RaiseEvent(eventArg);
                }
                //Handle event from the Child in this ItemsControl
                var eargs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = uiElement
                };
                // A second copy starts from the sender itself, again as MouseWheel, so the preview
                // handler does not recurse.
                uiElement.RaiseEvent(eargs);
            }
            catch
            {
            }
        }

    }
}
