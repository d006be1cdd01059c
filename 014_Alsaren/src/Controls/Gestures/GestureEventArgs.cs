// Written for the build: the gesture events of the touch screen (the views name Alsaren.Controls.Gestures and
// nothing declared it). The arguments of a hold or double-tap gesture: the touch that made it.
using System.Windows;
using System.Windows.Input;

namespace Alsaren.Controls.Gestures
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public GestureEventArgs(RoutedEvent routedEvent, object source, TouchDevice touchDevice)
            : base(routedEvent, source)
        {
            TouchDevice = touchDevice;
        }

        /// <summary>
        /// The touch whose press made the gesture.
        /// </summary>
        public TouchDevice TouchDevice { get; private set; }
    }
}
