/*
 * Horizontal scroll viewer that handles touch panning itself and snaps to item-width columns when
 * the finger lifts. OnTouchDown records the touch id, the start offset and the finger's x.
 * OnTouchMove then scrolls by the finger's displacement, scaled by ExtentWidth/ActualWidth. The
 * sign flips when the touch began on the horizontal scroll bar, so the thumb follows the finger
 * there while ordinary content moves opposite. On touch up the offset is rounded to a column and
 * animated through SettableHorizontalOffset, whose change callback forwards each value to
 * ScrollToHorizontalOffset. While ScrollInDropingState is true, touch moves do not scroll.
 */
using System;
using Alsaren.Presentation.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Alsaren.Presentation.Shell.CommentModule
{
    public class CustomizedScrollViewer : AlsarenScrollViewer
    {
        #region Fields
        /// <summary>
        /// Set by the scroll bar's tunneling PreviewTouchDown, which runs before this viewer's own
        /// touch handlers; cleared on the bar's PreviewTouchUp and in OnTouchUp.
        /// </summary>
        private bool _isTouchDownOnScrollBar;
        /// <summary>
        /// Column the view last snapped to; it persists between touches and tells
        /// AdjustHorizontalScrollDistance which way the user moved.
        /// </summary>
        private int _columnIndex;
        /// <summary>
        /// Distance into a column, in offset units, that must be exceeded before snapping moves on
        /// to the neighbouring column.
        /// </summary>
        private const double Sensitivity = 50;
        private double _originalOffset;
        private double _originalDistance;

        /// <summary>
        /// Only the touch device recorded by the latest OnTouchDown drives OnTouchMove; other
        /// simultaneous touches are ignored.
        /// </summary>
        private int _touchID = 0;
        // Dependency properties

        public static readonly DependencyProperty ScrollInDropingStatelProperty =
            DependencyProperty.Register("ScrollInDropingState", typeof(bool), typeof(CustomizedScrollViewer), new UIPropertyMetadata());

        /// <summary>
        /// Width of one column in the same units as HorizontalOffset; snapping divides by it and
        /// takes remainders with it.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(CustomizedScrollViewer), new UIPropertyMetadata(0.0));

        /// <summary>
        /// HorizontalOffset is read-only, so this property serves as the animation target and
        /// pushes each value to the scroll position through its callback.
        /// </summary>
        public static readonly DependencyProperty SettableHorizontalOffsetProperty =
            DependencyProperty.Register("SettableHorizontalOffset", typeof(double), typeof(CustomizedScrollViewer),
            new UIPropertyMetadata(OnHorizontalOffsetChanged));

        #endregion
        #region Overrides

        /// <summary>
        /// Hooks the touch events of the horizontal scroll bar once the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no part of this name, the flag is never set and every drag
            // scrolls in the content direction.
            ScrollBar scrollBar = Template.FindName("PART_HorizontalScrollBar", this) as ScrollBar;
            if (scrollBar != null)
            {
                scrollBar.PreviewTouchDown += scrollBar_TouchDown;
                scrollBar.PreviewTouchUp += scrollBar_PreviewTouchUp;
            }
        }

        void scrollBar_PreviewTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            _isTouchDownOnScrollBar = false;
        }

        void scrollBar_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            _isTouchDownOnScrollBar = true;
        }

        public CustomizedScrollViewer()
        {
            // With manipulation off, the built-in manipulation events are not raised, leaving
            // panning to the touch overrides below.
            IsManipulationEnabled = false;
        }

        protected override void OnTouchDown(System.Windows.Input.TouchEventArgs touchEventArgs)
        {
            _touchID = touchEventArgs.TouchDevice.Id;
            _originalOffset = HorizontalOffset;
            _originalDistance = touchEventArgs.GetTouchPoint(this).Position.X;
        }

        protected override void OnTouchMove(System.Windows.Input.TouchEventArgs touchEventArgs)
        {
            if (_touchID == touchEventArgs.TouchDevice.Id && !ScrollInDropingState)
            {
                var originalDistance = touchEventArgs.GetTouchPoint(this).Position.X;
                if (_isTouchDownOnScrollBar)
                {
                    // Worked example: with ExtentWidth 3000, ActualWidth 1000 and a finger moved
                    // 20 to the right, the offset grows by 60 on the scroll bar and shrinks by 60
                    // on the content.
                    ScrollToHorizontalOffset(_originalOffset + ((originalDistance - _originalDistance) * ExtentWidth / ActualWidth));
                }
                else
                {
                    ScrollToHorizontalOffset(_originalOffset - ((originalDistance - _originalDistance) * ExtentWidth / ActualWidth));
                }
            }
        }

        protected override void OnTouchUp(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchUp(e);
            // Snapping runs before the scroll-bar flag is cleared, but it does not read the flag.
            AdjustHorizontalScrollDistance();
            _isTouchDownOnScrollBar = false;
        }

        private void AdjustHorizontalScrollDistance()
        {
            // A remainder under 0.5 counts as already aligned, so only the column index is updated
            // and no animation runs.
            if (HorizontalOffset % ItemWidth < 0.5)
            {
                _columnIndex = (int)(HorizontalOffset / ItemWidth);
            }
            else
            {
                // Pixel position of the last snapped column; an offset beyond it means the drag
                // went right.
                double tempIndex = _columnIndex * ItemWidth;
                if (HorizontalOffset > tempIndex)
                {
                    // Rightward example: ItemWidth 200 with previous column 2 (at 400). At offset
                    // 470 the remainder 70 exceeds 50, so the view moves to column 3 (600). At
                    // offset 430 the remainder is 30, so it returns to column 2.
                    if (HorizontalOffset % ItemWidth > Sensitivity)
                    {
                        _columnIndex = (int)(HorizontalOffset / ItemWidth + 1);
                    }
                    else
                    {
                        _columnIndex = (int)(HorizontalOffset / ItemWidth);
                    }
                }
                else
                {
                    // Leftward, the remainder is taken from the distance to the extent's end.
                    // Example: extent 2000, offset 330, previous column 2. (2000−330)%200 = 70 >
                    // 50, so the index becomes 1 and the view snaps to 200.
                    if ((ExtentWidth - HorizontalOffset) % ItemWidth > Sensitivity)
                    {
                        _columnIndex = (int)(HorizontalOffset / ItemWidth);
                    }
                    else
                    {
                        _columnIndex = (int)(HorizontalOffset / ItemWidth + 1);
                    }
                }

                // Animates from the current offset to the chosen column boundary over 200 ms,
                // decelerating during the last 20%.
                DoubleAnimation ViewingAnimation = new DoubleAnimation()
                {
                    From = HorizontalOffset,
                    To = _columnIndex * ItemWidth,
                    DecelerationRatio = 0.2,
                    Duration = TimeSpan.FromMilliseconds(200)
                };

                this.BeginAnimation(SettableHorizontalOffsetProperty, ViewingAnimation);
            }
        }

        #endregion

        #region Dependency Property

        public double SettableHorizontalOffset
        {
            get { return (double)GetValue(SettableHorizontalOffsetProperty); }
            set { SetValue(SettableHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// affected by Comment detail window preset move,but not scroll
        /// </summary>
        public bool ScrollInDropingState
        {
            get { return (bool)GetValue(ScrollInDropingStatelProperty); }
            set { SetValue(ScrollInDropingStatelProperty, value); }
        }

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Runs for each value the snap animation produces and moves the real scroll position to
        /// it.
        /// </summary>
        private static void OnHorizontalOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollViewer)o).ScrollToHorizontalOffset((double)e.NewValue);
        }
        #endregion
    }
}
