/*
 * Spins an attached Image in place about its centre, a full turn every 1.5 seconds, repeating for
 * as long as IsRotate is true. Setting IsRotate starts or stops the storyboard through the
 * property-changed callback. That callback can fire before the behavior is attached, while there
 * is no image yet, so OnAttached checks IsRotate again to start the spin. Detaching stops the
 * animation. One Storyboard per behavior instance is kept and reused for every start and stop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace vCloud.Windows.Extensions
{
    /// <summary>
    /// Behavior: Rotate
    /// </summary>
    public class RotateBehavior : Behavior<Image>
    {
        /// <summary>
        /// Created once per behavior. Each BeginRotate call adds another animation to its Children,
        /// and nothing here clears them.
        /// </summary>
        private Storyboard _storyboard;

        /// <summary>
        /// Defaults to false, so the image stays still until a binding or setter turns rotation on.
        /// </summary>
        public static readonly DependencyProperty IsRotateProperty = DependencyProperty.Register("IsRotate", typeof(bool), typeof(RotateBehavior), new PropertyMetadata(false, OnIsRotateChanged));

        public bool IsRotate
        {
            get { return (bool)GetValue(IsRotateProperty); }
            set { SetValue(IsRotateProperty, value); }
        }

        public RotateBehavior()
        {
            _storyboard = new Storyboard();
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Covers an IsRotate value that was set before attachment, when the change callback
            // found no image.
            if (IsRotate)
            {
                BeginRotate();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // During OnDetaching, AssociatedObject is still set, so StopRotate can reach the
            // image.
            StopRotate();
        }

        private void BeginRotate()
        {
            var image = this.AssociatedObject;
            if (image == null)
            {
                return;
            }

            // A relative origin of (0.5, 0.5) is the centre of the image, so it turns in place
            // instead of around its top-left corner.
            image.RenderTransformOrigin = new Point(0.5, 0.5);
            var doubleAniamtion = new DoubleAnimation();
            doubleAniamtion.From = 0;
            doubleAniamtion.To = 360;
            doubleAniamtion.Duration = new Duration(TimeSpan.FromSeconds(1.5));
            doubleAniamtion.RepeatBehavior = RepeatBehavior.Forever;
            var rotateTransform = new RotateTransform();
            // The image's existing RenderTransform is replaced by a fresh RotateTransform.
            image.RenderTransform = rotateTransform;
            // The path "(0).(1)" means RenderTransform.Angle: index 0 is RenderTransformProperty
            // and index 1 is RotateTransform.AngleProperty.
            Storyboard.SetTargetProperty(doubleAniamtion,
                new PropertyPath("(0).(1)",
                    UIElement.RenderTransformProperty,
                    RotateTransform.AngleProperty));

            _storyboard.Children.Add(doubleAniamtion);
            // The second argument makes the storyboard controllable; without it, the later
            // Stop(image) call would have no effect.
            _storyboard.Begin(image, true);
        }

        private void StopRotate()
        {
            var image = this.AssociatedObject;
            if (image == null)
            {
                return;
            }
            // Stop needs the same image that was passed to Begin.
            _storyboard.Stop(image);
        }

        private static void OnIsRotateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only RotateBehavior registers this property, but the cast still guards against other
            // objects.
            var rotateBehavior = d as RotateBehavior;
            if (rotateBehavior == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                rotateBehavior.BeginRotate();
            }
            else
            {
                rotateBehavior.StopRotate();
            }
        }
    }
}
