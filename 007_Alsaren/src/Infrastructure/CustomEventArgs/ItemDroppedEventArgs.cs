/*
 * Routed event data carrying two positions, PreviousIndex and CurrentIndex, set once through the
 * constructor along with the routed event.
 */
using System.Windows;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    public class ItemDroppedEventArgs : RoutedEventArgs
    {
        public int PreviousIndex { get; private set; }
        public int CurrentIndex { get; private set; }

        public ItemDroppedEventArgs(RoutedEvent routedEvent, int previousIndex, int currentIndex)
            : base(routedEvent)
        {
            PreviousIndex = previousIndex;
            CurrentIndex = currentIndex;
        }
    }
}
