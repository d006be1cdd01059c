/*
 * Sliding container that pages its inner grid horizontally, one canvas width at a time, in
 * response to a left-button drag. The press position is stored on mouse down. On release, a mostly
 * horizontal drag moves grdTransfer's Canvas.Left by plus or minus the canvas width through an
 * animation. Hit testing stays off until that animation ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.ArchiveModule.Import
{
    /// <summary>
    ///     SlideContainer.xaml 的交互逻辑
    /// </summary>
    public partial class SlideContainer
    {
        private Point _pressedPoint;
        public SlideContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Attached flag with a default of true; the drag handler reads it from PatientsImport to
        /// allow or block sliding.
        /// </summary>
        public static readonly DependencyProperty CanSlideProperty =
            DependencyProperty.RegisterAttached(
                "CanSlide", typeof (bool), typeof (SlideContainer), new UIPropertyMetadata(true));

        public event EventHandler ContentChanged;

        public static bool GetCanSlide(DependencyObject obj)
        {
            return (bool) obj.GetValue(CanSlideProperty);
        }

        public static void SetCanSlide(DependencyObject obj, bool value)
        {
            obj.SetValue(CanSlideProperty, value);
        }

        private void DoMove(DependencyProperty dp, double to, double ar, double dr, double duration)
        {
            var da = new DoubleAnimation
                         {
                             To = to,
                             Duration = TimeSpan.FromSeconds(duration),
                             AccelerationRatio = ar,
                             DecelerationRatio = dr,
                             FillBehavior = FillBehavior.HoldEnd
                         };
            // Hit testing is restored only when the animation completes, but ContentChanged below
            // fires as soon as the animation starts.
            da.Completed += (d, e) =>
                                 {
                                     IsHitTestVisible = true;
                                 };
            grdTransfer.BeginAnimation(dp, da);

            var handler = ContentChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void StackPanelPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPoint = e.GetPosition(cvsGround);
        }

        private void StackPanelPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!GetCanSlide(PatientsImport))
                return;

            // Only the resting positions 0 and minus the canvas width are accepted. Because of
            // HoldEnd, this reads the held animated value.
            var oldvalue = Convert.ToDouble(grdTransfer.GetValue(Canvas.LeftProperty));
            if (oldvalue != 0d && oldvalue != -cvsGround.ActualWidth)
                return;

            var point = e.GetPosition(cvsGround);
            var subX = point.X - _pressedPoint.X;
            var subY = point.Y - _pressedPoint.Y;
            if (Math.Abs(subX) < Math.Abs(subY))
                return;
            if (Math.Abs(subX) <= 0.1)
                return;
            // Example with a 400-wide canvas and an 800-wide grid: at Left 0, a left drag gives
            // 800 + 0 > 400, so Left goes to -400. At -400, 800 - 400 is not above 400, so a
            // further left drag stops, while a right drag returns to 0.
            if (subX > 0d)
            {
                if (oldvalue >= 0d)
                    return;
                else
                    subX = cvsGround.ActualWidth;
            }
            else
            {
                if (grdTransfer.ActualWidth + oldvalue <= cvsGround.ActualWidth)
                    return;
                subX = -1d * cvsGround.ActualWidth;
            }
            IsHitTestVisible = false;
            var newvalue = oldvalue + subX;
            DoMove(Canvas.LeftProperty, newvalue, .1, .5, .5);

            e.Handled = true;
        }

        internal void RearrangeContent()
        {
            // The animation is removed first because a held animation value would override the
            // local value set next.
            grdTransfer.BeginAnimation(Canvas.LeftProperty, null);
            Canvas.SetLeft(grdTransfer, 0d);
        }
    }
}
