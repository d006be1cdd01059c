/*
 * A behavior for a Panel that turns horizontal touch swipes into command calls. Input handlers are
 * attached on Loaded. A touch-down records the start point, a touch move shifts the panel
 * horizontally with a RenderTransform, and a touch-up or touch-leave measures the horizontal
 * distance, runs the left or right command, and resets the shift. Among mouse events only
 * left-button-up is subscribed here; it clears the start point and can mark the event handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class SlideBehavior : Behavior<Panel>
    {
        /// <summary>
        /// A horizontal move of 10 units marks the release as handled and starts the mouse drag
        /// shift. A move of 30 units fires a slide command.
        /// </summary>
        static readonly int MovementSensitivity = 10;
        static readonly int SlideSensitivity = 30;

        /// <summary>
        /// Null means no press is in progress. The touch and mouse handlers share this field.
        /// </summary>
        Point? _pressedPoint = null;

        public ICommand SlideLeftCommand
        {
            get { return (ICommand)GetValue(SlideLeftCommandProperty); }
            set { SetValue(SlideLeftCommandProperty, value); }
        }
        public static readonly DependencyProperty SlideLeftCommandProperty =
            DependencyProperty.Register("SlideLeftCommand", typeof(ICommand), typeof(SlideBehavior), new PropertyMetadata(null));

        public ICommand SlideRightCommand
        {
            get { return (ICommand)GetValue(SlideRightCommandProperty); }
            set { SetValue(SlideRightCommandProperty, value); }
        }
        public static readonly DependencyProperty SlideRightCommandProperty =
            DependencyProperty.Register("SlideRightCommand", typeof(ICommand), typeof(SlideBehavior), new PropertyMetadata(null));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(SlideBehavior), new PropertyMetadata(null));



        protected override void OnAttached()
        {
            // Subscriptions are delayed until Loaded, when the panel is in the tree.
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded += OnAssociatedObjectLoaded;
                AssociatedObject.Unloaded += OnAssociatedObjectUnLoaded;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
                AssociatedObject.Unloaded -= OnAssociatedObjectUnLoaded;
            }
        }

        void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject != null && AssociatedObject.Children != null)
            {
                AssociatedObject.PreviewTouchDown += OnPreviewTouchDown;
                AssociatedObject.PreviewTouchUp += OnPreviewTouchUp;
                AssociatedObject.PreviewTouchMove += OnPreviewTouchMove;

                AssociatedObject.TouchLeave += OnTouchLeave;

                AssociatedObject.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
            }
        }

        void OnAssociatedObjectUnLoaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject != null && AssociatedObject.Children != null)
            {
                AssociatedObject.PreviewTouchDown -= OnPreviewTouchDown;
                AssociatedObject.PreviewTouchUp -= OnPreviewTouchUp;
                AssociatedObject.TouchLeave -= OnTouchLeave;


            }
        }

        void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            // The start point is relative to the panel, the same frame used by the move and up
            // handlers.
            _pressedPoint = e.TouchDevice.GetTouchPoint(AssociatedObject).Position;
        }

        void OnPreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (_pressedPoint != null)
            {
                Point position = e.TouchDevice.GetTouchPoint(AssociatedObject).Position;
                double diffX = position.X - _pressedPoint.Value.X;
                double diffY = position.Y - _pressedPoint.Value.Y;
                // The visual shift uses a fixed 40 units, not either constant, and vertical
                // movement is ignored. A swipe of 35 units fires a command on release even though
                // the panel never moved.
                if (Math.Abs(diffX) >= 40)
                {
                    TranslateTransform translate = new TranslateTransform(diffX, 0);
                    AssociatedObject.RenderTransform = translate;
                }
            }
        }

        void OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (_pressedPoint != null)
            {
                Point position = e.TouchDevice.GetTouchPoint(AssociatedObject).Position;


                double diffX = position.X - _pressedPoint.Value.X;
                double diffY = position.Y - _pressedPoint.Value.Y;
                // Start at x 100 and release at x 60 gives diffX -40, which fires
                // SlideLeftCommand. A release at x 120 gives 20, which fires no command but is
                // still marked handled because it is at least 10.
                if (Math.Abs(diffX) >= SlideSensitivity)
                {
                    if (diffX > 0)
                    {
                        // Execute is called without consulting CanExecute.
                        if (SlideRightCommand != null)
                            SlideRightCommand.Execute(CommandParameter);
                    }
                    else
                    {
                        if (SlideLeftCommand != null)
                            SlideLeftCommand.Execute(CommandParameter);
                    }
                }

                if (Math.Abs(diffX) >= MovementSensitivity)
                {
                    // Marking the event handled stops later handlers that did not ask for handled
                    // events from seeing this release.
                    e.Handled = true;
                }
                // The shift is reset on every release, including short taps.
                TranslateTransform translate = new TranslateTransform(0, 0);
                AssociatedObject.RenderTransform = translate;

                // Clearing the point stops a TouchLeave later in the same gesture from firing a
                // second command.
                _pressedPoint = null;
            }
        }

        void OnTouchLeave(object sender, TouchEventArgs e)
        {
            // Leaving the panel is treated as a release, so the decision uses the position where
            // the finger left.
            OnPreviewTouchUp(sender, e);
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {

            // Mouse counterpart of the touch-down handler; the start point is relative to the
            // panel.
            _pressedPoint = e.GetPosition(AssociatedObject);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_pressedPoint != null)
            {
                Point position = e.GetPosition(AssociatedObject);
                double diffX = position.X - _pressedPoint.Value.X;
                double diffY = position.Y - _pressedPoint.Value.Y;
                // The mouse drag starts shifting at MovementSensitivity, unlike the fixed 40 used
                // for touch.
                if (Math.Abs(diffX) >= MovementSensitivity)
                {
                    TranslateTransform translate = new TranslateTransform(diffX, 0);
                    AssociatedObject.RenderTransform = translate;
                }
            }
        }

        private void OnPreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (_pressedPoint != null)
            {
                Point position = e.GetPosition(AssociatedObject);


                double diffX = position.X - _pressedPoint.Value.X;
                double diffY = position.Y - _pressedPoint.Value.Y;
                // A mouse release never runs a command. It only marks long drags handled and
                // clears the start point.
                if (Math.Abs(diffX) >= MovementSensitivity)
                {
                    e.Handled = true;
                }

                _pressedPoint = null;
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Treats the mouse leaving the panel as a button release.
            OnPreviewMouseLeftButtonUp(sender, e);
        }
    }
}
