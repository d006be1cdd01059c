/*
 * Forwards mouse-wheel input from a list box nested inside another list box to the outer one, so
 * that wheel input over an inner list also reaches the enclosing list. A copy is then raised on
 * the element that received the preview.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// DetectionAssistantTabItemView.xaml 的交互逻辑
    /// </summary>
    public partial class DetectionAssistantTabItemView
    {
        public DetectionAssistantTabItemView()
        {
            InitializeComponent();
        }

        private void UIElement_OnPreviewMouseWheel(object sender,MouseWheelEventArgs e)
        {
            try
            {
                // Only a UIElement sender can re-raise the event, and wheel input that is not
                // inside a ListBox is left alone.
                if (!(sender is UIElement element))
                {
                    return;
                }

                var innerListBox = UIHelper.FindVisualParent<ListBox>(e.OriginalSource as DependencyObject);
                if (innerListBox == null)
                {
                    return;
                }

                var outerListBox = UIHelper.FindVisualParent<ListBox>(innerListBox);

                if (outerListBox != null)
                {
                    // A new MouseWheel event with the same device, timestamp and delta is raised
                    // on the outer list box, which handles it as its own wheel input.
                    var outerEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = MouseWheelEvent,
                        Source = innerListBox
                    };

                    outerListBox.RaiseEvent(outerEvent);
                }

                // A second copy goes to the sender itself. Any exception thrown while finding
                // parents or raising events is swallowed.
                var senderEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
            
                element.RaiseEvent(senderEvent);
            }
            catch
            {
                //ignored
            }
        }
    }
}
