/*
 * Runs the trigger's actions each time the chosen routed event reaches the attached element,
 * handing the event's arguments to those actions. The handler is added when the trigger is
 * attached and removed when it is detached.
 */
using System.Windows;

namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// Trigger that runs its actions when RoutedEvent is raised on the element it is attached to.
    /// </summary>
    public class RoutedEventTrigger : System.Windows.Interactivity.TriggerBase<DependencyObject>
    {
        public virtual RoutedEvent RoutedEvent { get; set; }

        protected override void OnAttached()
        {
            var element = AssociatedObject as UIElement;
            // RoutedEvent must be set before the trigger is attached, because setting it later
            // adds no handler. An associated object that is not a UIElement gets no handler.
            if (element != null && RoutedEvent != null)
            {
                element.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
            }
        }

        protected override void OnDetaching()
        {
            var element = AssociatedObject as UIElement;
            if (element != null && RoutedEvent != null)
            {
                // A new delegate over the same method and instance compares equal, so this removes
                // the handler added in OnAttached.
                element.RemoveHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
            }
        }

        private void OnRoutedEvent(object sender, RoutedEventArgs e)
        {
            InvokeActions(e);
        }
    }
}
