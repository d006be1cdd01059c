/*
 * Turns touch drags into horizontal scrolling, then snaps to whole columns. `OnTouchDown` records
 * the finger id, the starting offset and the starting X. `OnTouchMove` scrolls relative to that
 * start, following the finger on the scroll bar and moving against it on the content. `OnTouchUp`
 * rounds the offset to a multiple of `ItemWidth` by animating `SettableHorizontalOffset`, whose
 * change callback forwards each animated value to `ScrollToHorizontalOffset`.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Alsaren.Presentation.Controls.Primitives;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
    /// <summary>
    /// 可拖拽的ScrollViewer
    /// </summary>
    public class CustomizedScrollViewer : AlsarenScrollViewer
    {
        /// <summary>
        /// Set by the template scroll bar's touch handlers. It decides the drag direction in
        /// `OnTouchMove` and is cleared again on touch up.
        /// </summary>
        private bool _isTouchDownOnScrollBar;
        /// <summary>
        /// Column the view last snapped to; `AdjustHorizontalScrollDistance` compares the new
        /// offset against it to tell which way the user dragged.
        /// </summary>
        private int _columnIndex;
        /// <summary>
        /// Pixels a drag must go past a column boundary before the snap moves to the next column
        /// instead of returning.
        /// </summary>
        private const double Sensitivity = 50;
        private double _originalOffset, _originalDistance;
        /// <summary>
        /// Only the finger that most recently went down is tracked; moves from other fingers are
        /// ignored.
        /// </summary>
        private int _touchID;

        /// <summary>
        /// 设置滚动面板处于拖拽状态
        /// </summary>
        public bool ScrollInDropingState
        {
            get { return (bool)GetValue(ScrollInDropingStatelProperty); }
            set { SetValue(ScrollInDropingStatelProperty, value); }
        }

        /// <summary>
        /// 每项宽度
        /// </summary>
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        /// <summary>
        /// 设置固定水平偏移值
        /// </summary>
        public double SettableHorizontalOffset
        {
            get { return (double)GetValue(SettableHorizontalOffsetProperty); }
            set { SetValue(SettableHorizontalOffsetProperty, value); }
        }

        public static readonly DependencyProperty ScrollInDropingStatelProperty =
            DependencyProperty.Register("ScrollInDropingState", typeof(bool), typeof(CustomizedScrollViewer), new UIPropertyMetadata());

        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(CustomizedScrollViewer), new UIPropertyMetadata(0.0));

        /// <summary>
        /// `ScrollViewer.HorizontalOffset` is read-only and cannot be animated, so the snap
        /// animation targets this property and the callback scrolls to each value.
        /// </summary>
        public static readonly DependencyProperty SettableHorizontalOffsetProperty =
            DependencyProperty.Register("SettableHorizontalOffset", typeof(double), typeof(CustomizedScrollViewer), new UIPropertyMetadata(OnHorizontalOffsetChanged));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no part with this name, no scroll-bar handlers are attached and
            // every drag scrolls like a content drag.
            var scrollBar = Template.FindName("PART_HorizontalScrollBar", this) as ScrollBar;
            if (scrollBar != null)
            {
                scrollBar.PreviewTouchDown += scrollBar_TouchDown;
                scrollBar.PreviewTouchUp += scrollBar_PreviewTouchUp;
            }
        }
        private void scrollBar_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            _isTouchDownOnScrollBar = false;
        }


        private void scrollBar_TouchDown(object sender, TouchEventArgs e)
        {
            _isTouchDownOnScrollBar = true;
        }


        public CustomizedScrollViewer()
        {
            // With manipulation off, scrolling is driven by the raw touch overrides below rather
            // than by manipulation events.
            IsManipulationEnabled = false;
        }

        protected override void OnTouchDown(TouchEventArgs touchEventArgs)
        {
            _touchID = touchEventArgs.TouchDevice.Id;
            _originalOffset = HorizontalOffset;
            _originalDistance = touchEventArgs.GetTouchPoint(this).Position.X;
        }

        protected override void OnTouchMove(TouchEventArgs touchEventArgs)
        {
            if (_touchID != touchEventArgs.TouchDevice.Id || ScrollInDropingState)
            {
                return;
            }

            var currentDistance = touchEventArgs.GetTouchPoint(this).Position.X;

            if (_isTouchDownOnScrollBar)
            {
                // Finger travel across the visible width is scaled to the full extent. For
                // example, with `ExtentWidth` 3000 and `ActualWidth` 1000, a 100 px move right
                // adds 300 to the offset on the scroll bar. The same move on the content subtracts
                // 300.
                ScrollToHorizontalOffset(_originalOffset + ((currentDistance - _originalDistance) * ExtentWidth) / ActualWidth);
            }
            else
            {
                ScrollToHorizontalOffset(_originalOffset - ((currentDistance - _originalDistance) * ExtentWidth) / ActualWidth);
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            // Snapping runs after every touch up, whichever finger lifted.
            AdjustHorizontalScrollDistance();
            _isTouchDownOnScrollBar = false;
        }

        /// <summary>
        /// Expects a positive `ItemWidth`. An offset within 0.5 of a column edge is treated as
        /// aligned, so no animation starts. Example with `ItemWidth` 200 and `_columnIndex` 2
        /// (offset 400): a drag right to 470 leaves remainder 70, which is over 50, so the view
        /// snaps to column 3 at 600. A drag to 430 leaves remainder 30, so it snaps back to column
        /// 2 at 400.
        /// </summary>
        private void AdjustHorizontalScrollDistance()
        {
            if (HorizontalOffset % ItemWidth < 0.5)
            {
                _columnIndex = (int)(HorizontalOffset / ItemWidth);
                return;
            }
            var currentOffset = _columnIndex * ItemWidth;
            if (HorizontalOffset > currentOffset)
            {
                if ((HorizontalOffset % ItemWidth) > Sensitivity)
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
                // For a leftward drag the remainder is measured from the extent's end instead. If
                // it exceeds `Sensitivity`, the view settles on the lower column; otherwise it
                // settles on the upper one.
                if ((ExtentWidth - HorizontalOffset) % ItemWidth > Sensitivity)
                {
                    _columnIndex = (int)(HorizontalOffset / ItemWidth);
                }
                else
                {
                    _columnIndex = (int)(HorizontalOffset / ItemWidth + 1);
                }
            }

            // The view eases into the column edge over 200 ms, decelerating during the last fifth.
            var doubleAnimation = new DoubleAnimation
            {
                From = HorizontalOffset,
                To = _columnIndex * ItemWidth,
                DecelerationRatio = 0.20,
                Duration = new Duration(TimeSpan.FromMilliseconds(200))
            };
            BeginAnimation(SettableHorizontalOffsetProperty, doubleAnimation);
        }

        private static void OnHorizontalOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = o as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }
    }
}
