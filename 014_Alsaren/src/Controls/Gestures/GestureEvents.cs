// Written for the build: the gesture events of the touch screen (the views name Alsaren.Controls.Gestures and
// nothing declared it). An element that registers gets HoldGesture (a touch held still for the hold time) and
// DoubleTapGesture (a second tap near the first within the double-tap time), raised where the touch went down.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Alsaren.Controls.Gestures
{
    public static class GestureEvents
    {
        private static readonly TimeSpan DefaultHoldTime = TimeSpan.FromSeconds(1);
        /// <summary>
        /// The default distance, in the units of touch positions relative to the registered
        /// element, that a held touch may drift or a second tap may land from the first.
        /// </summary>
        private const double DefaultTolerance = 10;
        /// <summary>
        /// The double-tap window is fixed and cannot be changed through
        /// RegisterGestureEventSupport.
        /// </summary>
        private static readonly TimeSpan DoubleTapTime = TimeSpan.FromMilliseconds(500);

        public static readonly RoutedEvent HoldGestureEvent = EventManager.RegisterRoutedEvent(
            "HoldGesture", RoutingStrategy.Bubble, typeof(EventHandler<GestureEventArgs>), typeof(GestureEvents));

        public static readonly RoutedEvent DoubleTapGestureEvent = EventManager.RegisterRoutedEvent(
            "DoubleTapGesture", RoutingStrategy.Bubble, typeof(EventHandler<GestureEventArgs>), typeof(GestureEvents));

        /// <summary>
        /// Each registered element holds its one Tracker here, so UnRegisterGestureEventSupport can
        /// find the handlers it must detach.
        /// </summary>
        private static readonly DependencyProperty TrackerProperty = DependencyProperty.RegisterAttached(
            "Tracker", typeof(Tracker), typeof(GestureEvents));

        /// <summary>
        /// The element is cast to UIElement, so passing any other DependencyObject throws
        /// InvalidCastException.
        /// </summary>
        public static void AddHoldGestureHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            ((UIElement)element).AddHandler(HoldGestureEvent, handler);
        }

        public static void RemoveHoldGestureHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            ((UIElement)element).RemoveHandler(HoldGestureEvent, handler);
        }

        public static void AddDoubleTapGestureHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            ((UIElement)element).AddHandler(DoubleTapGestureEvent, handler);
        }

        public static void RemoveDoubleTapGestureHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            ((UIElement)element).RemoveHandler(DoubleTapGestureEvent, handler);
        }

        public static void RegisterGestureEventSupport(UIElement element)
        {
            RegisterGestureEventSupport(element, DefaultHoldTime, DefaultTolerance);
        }

        /// <summary>
        /// holdTime: how long a touch stays down to be a hold; tolerance: how far (in pixels) it may move and
        /// still be a hold, or land from the last tap and still be its double tap.
        /// </summary>
        public static void RegisterGestureEventSupport(UIElement element, TimeSpan holdTime, double tolerance)
        {
            // Registering again first drops the old tracker, so one touch cannot be handled by two
            // trackers and raise each gesture twice.
            UnRegisterGestureEventSupport(element);
            var tracker = new Tracker(element, holdTime, tolerance);
            element.SetValue(TrackerProperty, tracker);
            // The preview (tunnelling) touch events reach the element before its children handle
            // them, so touches on descendants are tracked too.
            element.PreviewTouchDown += tracker.OnTouchDown;
            element.PreviewTouchMove += tracker.OnTouchMove;
            element.PreviewTouchUp += tracker.OnTouchUp;
        }

        public static void UnRegisterGestureEventSupport(UIElement element)
        {
            var tracker = element.GetValue(TrackerProperty) as Tracker;
            if (tracker == null)
                return;
            // The pending hold timer is stopped before detaching, so a hold cannot fire after
            // unregistering.
            tracker.Stop();
            element.PreviewTouchDown -= tracker.OnTouchDown;
            element.PreviewTouchMove -= tracker.OnTouchMove;
            element.PreviewTouchUp -= tracker.OnTouchUp;
            element.ClearValue(TrackerProperty);
        }

        private class Tracker
        {
            private readonly UIElement _element;
            private readonly double _tolerance;
            private readonly DispatcherTimer _holdTimer;
            /// <summary>
            /// Only one touch is followed at a time; the field is null while no touch is down.
            /// </summary>
            private TouchDevice _touch;
            private IInputElement _source;
            private Point _downPoint;
            private Point _lastTapPoint;
            /// <summary>
            /// MinValue means no tap is waiting for a second one, since DateTime.Now minus MinValue
            /// always exceeds the double-tap window.
            /// </summary>
            private DateTime _lastTapTime = DateTime.MinValue;

            public Tracker(UIElement element, TimeSpan holdTime, double tolerance)
            {
                _element = element;
                _tolerance = tolerance;
                // The DispatcherTimer ticks on the UI dispatcher, so OnHold runs on the same
                // thread as the touch handlers.
                _holdTimer = new DispatcherTimer { Interval = holdTime };
                _holdTimer.Tick += OnHold;
            }

            public void OnTouchDown(object sender, TouchEventArgs e)
            {
                // A second finger that goes down while one is tracked is ignored.
                if (_touch != null)
                    return;
                _touch = e.TouchDevice;
                _source = e.OriginalSource as IInputElement;
                _downPoint = e.GetTouchPoint(_element).Position;
                // Example: a tap released at (100,100) 300 ms ago and a new touch at (106,108)
                // gives distance 10 <= 10, so it is a double tap; a touch at (108,108) gives
                // distance 11.3 and starts a hold instead.
                if (DateTime.Now - _lastTapTime <= DoubleTapTime && (_downPoint - _lastTapPoint).Length <= _tolerance)
                {
                    // The tap is consumed so a third tap cannot pair with it again. Because the
                    // hold timer is not started, this touch's release is not recorded as a new
                    // tap.
                    _lastTapTime = DateTime.MinValue;
                    Raise(DoubleTapGestureEvent);
                    return;
                }
                _holdTimer.Start();
            }

            public void OnTouchMove(object sender, TouchEventArgs e)
            {
                // Drifting past the tolerance cancels the hold for good, even if the touch comes
                // back, and its release then does not count as a tap.
                if (e.TouchDevice == _touch && (e.GetTouchPoint(_element).Position - _downPoint).Length > _tolerance)
                    _holdTimer.Stop();
            }

            public void OnTouchUp(object sender, TouchEventArgs e)
            {
                if (e.TouchDevice != _touch)
                    return;
                // A still-running timer means the touch was neither a hold, nor moved away, nor a
                // double tap, so it counts as a tap. The time recorded is the release time.
                if (_holdTimer.IsEnabled)
                {
                    _lastTapTime = DateTime.Now;
                    _lastTapPoint = _downPoint;
                }
                Stop();
            }

            public void Stop()
            {
                _holdTimer.Stop();
                _touch = null;
                _source = null;
            }

            private void OnHold(object sender, EventArgs e)
            {
                _holdTimer.Stop();
                // A hold also cancels any waiting first tap, and stopping the timer keeps this
                // touch's release from counting as a tap.
                _lastTapTime = DateTime.MinValue;
                Raise(HoldGestureEvent);
            }

            private void Raise(RoutedEvent routedEvent)
            {
                // When the touch's original source is not an IInputElement, the event is raised on
                // the registered element instead, and the arguments name the element that raised
                // it.
                var target = _source ?? _element;
                target.RaiseEvent(new GestureEventArgs(routedEvent, target, _touch));
            }
        }
    }
}
