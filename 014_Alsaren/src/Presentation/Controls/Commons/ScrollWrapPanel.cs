/*
 * Lays out children in lines that each hold a fixed count: rows filled left to right when
 * horizontal, columns filled top to bottom when vertical. Measure gives each child an equal share
 * of the available length along a line and derives the total size from the number of lines.
 * Arrange then moves a cursor point forward by each child's desired size and jumps to the start of
 * the next line after every full line. Both steps assume all children share one size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.Commons
{
    /// <summary>
    /// 带滚动条的自动换行Grid
    /// </summary>
    public class ScrollWrapPanel : Panel
    {
        /// <summary>
        /// Defaults to 4 items per line. It must be positive: zero makes the integer modulo in
        /// ArrangeOverride throw DivideByZeroException.
        /// </summary>
        public static readonly DependencyProperty ItemcountPerLineProperty = DependencyProperty.Register(
            "ItemcountPerLine",
            typeof(int),
            typeof(ScrollWrapPanel),
            new FrameworkPropertyMetadata(4,
                new PropertyChangedCallback(OnRenderPropertyChanged)));

        public int ItemcountPerLine
        {
            get { return (int)GetValue(ItemcountPerLineProperty); }
            set { SetValue(ItemcountPerLineProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation",
            typeof(Orientation),
            typeof(ScrollWrapPanel),
            new FrameworkPropertyMetadata(Orientation.Horizontal,
                new PropertyChangedCallback(OnRenderPropertyChanged)));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Point pt = new Point(0, 0);
            int itemcount = 0;
            foreach (UIElement child in Children)
            {
                // Each child gets exactly its desired size at the cursor; finalSize is never used
                // to place or stretch a child.
                Rect childRect = new Rect(pt, child.DesiredSize);
                child.Arrange(childRect);

                itemcount++;

                // After the last child of a line, the cursor returns to the line start. With 4 per
                // line and 50-pixel-wide children, it sits at x = 150 after the fourth child, and
                // the offset of -50 × 3 brings it back to 0, one child-height lower. The step back
                // uses the current child's size, so the line start only lines up when all children
                // match.
                if (itemcount % ItemcountPerLine == 0)
                {
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            pt.Offset(-childRect.Width * (ItemcountPerLine - 1), childRect.Height);
                            break;

                        case Orientation.Vertical:
                            pt.Offset(childRect.Width, -childRect.Height * (ItemcountPerLine - 1));
                            break;
                    }

                    itemcount = 0;
                }
                else
                {
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            pt.Offset(childRect.Width, 0);
                            break;

                        case Orientation.Vertical:
                            pt.Offset(0, childRect.Height);
                            break;
                    }
                }
            }

            return base.ArrangeOverride(finalSize);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            double height = 0;

            foreach (UIElement child in Children)
            {
                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        // Horizontal lines give each child an equal share of the available width
                        // with unbounded height; vertical lines split the height the same way.
                        child.Measure(new Size(availableSize.Width / ItemcountPerLine, double.PositiveInfinity));
                        break;

                    case Orientation.Vertical:
                        child.Measure(new Size(double.PositiveInfinity, availableSize.Height / ItemcountPerLine));
                        break;
                }

                Size childSize = child.DesiredSize;

                // Each pass overwrites the totals, so the result comes from the last child's
                // desired size. For example, 10 children at 60×30 with 4 per line give 4 × 60 =
                // 240 wide and ceil(10/4) = 3 lines × 30 = 90 high. With no children, it returns
                // zero.
                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        width = ItemcountPerLine * childSize.Width;
                        height = System.Math.Ceiling(Children.Count / (double)ItemcountPerLine) * childSize.Height;
                        break;

                    case Orientation.Vertical:
                        width = System.Math.Ceiling(Children.Count / (double)ItemcountPerLine) * childSize.Width;
                        height = ItemcountPerLine * childSize.Height;
                        break;
                }
            }

            return new Size(width, height); ;
        }

        protected virtual void OnRenderPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Serves as the callback for both property registrations and forwards to the virtual
        /// instance method, whose default asks for a new render pass, so a subclass can react
        /// differently.
        /// </summary>
        protected static void OnRenderPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ScrollWrapPanel).OnRenderPropertyChanged(args);
        }
    }
}
