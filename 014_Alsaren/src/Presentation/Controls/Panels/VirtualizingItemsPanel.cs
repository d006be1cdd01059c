/*
 * Lays out an ItemsControl's items in a grid of equal cells and realizes containers only for the
 * cells in view. In Vertical mode the column count is fixed and rows grow with the item count; in
 * Horizontal mode the row count is fixed and columns grow. The panel implements IScrollInfo
 * itself. It keeps the offset, extent and viewport, and a scroll call clamps the offset, moves a
 * TranslateTransform and invalidates measure. The next MeasureOverride recomputes cell size and
 * extent, generates the containers in the visible range through ItemContainerGenerator, and
 * removes the rest. ArrangeOverride then places each child at its absolute cell position.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Controls.Panels
{
    public class VirtualizingItemsPanel : VirtualizingPanel, IScrollInfo
    {
        public double RowHeight
        {
            get
            {
                return (double)base.GetValue(RowHeightProperty);
            }
            set
            {
                base.SetValue(RowHeightProperty, value);
            }
        }

        public double ColumnWidth
        {
            get
            {
                return (double)base.GetValue(ColumnWidthProperty);
            }
            set
            {
                base.SetValue(ColumnWidthProperty, value);
            }
        }

        public double ItemAspectRatio
        {
            get
            {
                return (double)base.GetValue(ItemAspectRatioProperty);
            }
            set
            {
                base.SetValue(ItemAspectRatioProperty, value);
            }
        }

        public Orientation Orientation
        {
            get
            {
                return (Orientation)base.GetValue(OrientationProperty);
            }
            set
            {
                base.SetValue(OrientationProperty, value);
            }
        }

        public int Columns
        {
            get
            {
                return (int)base.GetValue(ColumnsProperty);
            }
            set
            {
                base.SetValue(ColumnsProperty, value);
            }
        }

        public int Rows
        {
            get
            {
                return (int)base.GetValue(RowsProperty);
            }
            set
            {
                base.SetValue(RowsProperty, value);
            }
        }

        #region IScrollInfo Members

        /// <summary>
        /// This is the ScrollViewer that hosts the panel. It is told to refresh through
        /// InvalidateScrollInfo whenever the extent, viewport or offset changes, and it may be null
        /// when no viewer has been assigned.
        /// </summary>
        private ScrollViewer _owner = null;

        public ScrollViewer ScrollOwner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        /// <summary>
        /// These flags are stored for the scroll owner but not read by this panel's own code.
        /// Offsets are clamped in SetHorizontalOffset and SetVerticalOffset regardless of them.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get;
            set;
        }

        public bool CanVerticallyScroll
        {
            get;
            set;
        }

        public double HorizontalOffset
        {
            get
            {
                return _offset.X;
            }
        }

        public double VerticalOffset
        {
            get
            {
                return _offset.Y;
            }
        }

        public double ExtentHeight
        {
            get
            {
                return _extent.Height;
            }
        }

        public double ExtentWidth
        {
            get
            {
                return _extent.Width;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return _viewport.Height;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return _viewport.Width;
            }
        }


        /// <summary>
        /// Children are arranged at absolute grid positions, and this transform shifts the whole
        /// panel by the negative offset, which is what visibly scrolls the content.
        /// </summary>
        private TranslateTransform _trans = new TranslateTransform();

        #endregion

        #region private fields

        /// <summary>
        /// This is the current scroll position in pixels: X in Horizontal mode and Y in Vertical
        /// mode.
        /// </summary>
        private Point _offset;
        /// <summary>
        /// CalculateExtent recomputes this on every measure and arrange. Visible-range, arrange and
        /// line-scroll math all read it.
        /// </summary>
        private Size _cellSize;
        /// <summary>
        /// These hold the grid dimensions from the last CalculateExtent call. One comes from the
        /// Rows or Columns property and the other is derived from the item count.
        /// </summary>
        private int _rows;
        private int _columns;
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);

        #endregion

        #region Constructors

        public VirtualizingItemsPanel()
        {
            this.CanVerticallyScroll = false;
            this.CanHorizontallyScroll = false;
            this.RenderTransform = _trans;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Scroll info has to be updated first, because GetVisibleRange depends on the cell size
        /// and viewport it sets. The panel always reports the whole available size as its desired
        /// size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            UpdateScrollInfo(availableSize);

            int firstVisibleItemIndex, lastVisibleItemIndex;
            GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            // An Offset of 0 means the item already has a container at child position.Index.
            // Otherwise, the new container goes after that child. For example, with items 0 to 3
            // realized and item 10 first visible, the position is (3, 7) and childIndex is 4. With
            // nothing realized, the position is (-1, 11) and childIndex is 0.
            GeneratorPosition position = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            int childIndex = (position.Offset == 0) ? position.Index : position.Index + 1;

            try
            {
                // Passing true lets generation start on an already realized item, which is then
                // returned with newlyRealized set to false.
                using (generator.StartAt(position, GeneratorDirection.Forward, true))
                {
                    for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++childIndex)
                    {
                        bool newlyRealized;
                        UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;
                        // New containers are inserted at childIndex, so the children stay in item
                        // order. CleanUpItems and ArrangeOverride rely on that order when mapping
                        // a child index back to an item index.
                        if (newlyRealized)
                        {
                            if (childIndex >= children.Count)
                            {
                                base.AddInternalChild(child);
                            }
                            else
                            {
                                base.InsertInternalChild(childIndex, child);
                            }
                            // PrepareItemContainer applies the item's styling and content to the
                            // container after it has joined the panel.
                            generator.PrepareItemContainer(child);
                        }
                        else
                        {
                            Debug.Assert(child == children[childIndex], "Wrong child was generated");
                        }
                        // Each container is measured at exactly one cell, whatever its own content
                        // wants.
                        child.Measure(_cellSize);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure during generation is logged and swallowed, and cleanup still runs
                // afterwards.
                Logger.WriteLineError("Failed MeasureOverride ex:{0}", ex);
            }

            CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            return availableSize;
        }

        /// <summary>
        /// Each realized child is mapped back to its item index through GeneratorPosition(i, 0),
        /// which is valid because the children are kept in item order.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            UpdateScrollInfo(finalSize);

            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = Children[i];

                // Map the child index to an item index
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));

                ArrangeChild(itemIndex, child);
            }

            return finalSize;
        }

        /// <summary>
        /// Removes items that are scrolled out of view.
        /// </summary>
        private void CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            // Walking backwards means removing a child does not shift the indexes of children not
            // yet visited.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
                {
                    // The generator and the panel's children are updated together, so the
                    // container is both released and removed from the visual tree.
                    generator.Remove(childGeneratorPos, 1);
                    this.RemoveInternalChildRange(i, 1);
                }
            }
        }

        /// <summary>
        /// Remove, Replace and Move drop the affected containers, then step back one line along the
        /// orientation. That clamps the offset and invalidates measure, so the visible range is
        /// regenerated. Reset scrolls back to the origin. Other actions, such as Add, get no
        /// handling here.
        /// </summary>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    switch (this.Orientation)
                    {
                        case Orientation.Horizontal:
                            LineLeft();
                            break;

                        case Orientation.Vertical:
                            LineUp();
                            break;
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    SetVerticalOffset(0);
                    SetHorizontalOffset(0);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// In Vertical mode with 4 columns, item 9 lands at row 2, column 1. In Horizontal mode
        /// with 3 rows, item 7 lands at column 2, row 1. The rectangle is the cell's absolute
        /// position before the scroll transform.
        /// </summary>
        private void ArrangeChild(int itemIndex, UIElement child)
        {
            int column = 0;
            int row = 0;

            switch (this.Orientation)
            {
                case Orientation.Horizontal:
                    column = itemIndex / _rows;
                    row = itemIndex % _rows;
                    break;

                case Orientation.Vertical:
                    row = itemIndex / _columns;
                    column = itemIndex % _columns;
                    break;
            }

            child.Arrange(new Rect(column * _cellSize.Width, row * _cellSize.Height, _cellSize.Width, _cellSize.Height));
        }

        #region dependency properities

        /// <summary>
        /// This is an attached, inherited property that defaults to Vertical, and because it
        /// affects measure and arrange, changing it relays out the panel. Columns is used only in
        /// Vertical mode, and Rows only in Horizontal mode.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
         DependencyProperty.RegisterAttached("Orientation", typeof(Orientation),
         typeof(VirtualizingItemsPanel),
         new FrameworkPropertyMetadata(
                          Orientation.Vertical,
                          FrameworkPropertyMetadataOptions.AffectsMeasure |
                          FrameworkPropertyMetadataOptions.AffectsArrange | 
                          FrameworkPropertyMetadataOptions.Inherits,
                          null));

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.RegisterAttached("Columns", typeof(int),
            typeof(VirtualizingItemsPanel),
            new FrameworkPropertyMetadata((int)4,
                                         FrameworkPropertyMetadataOptions.AffectsMeasure |
                                         FrameworkPropertyMetadataOptions.AffectsArrange | 
                                         FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.RegisterAttached("Rows", typeof(int),
            typeof(VirtualizingItemsPanel),
            new FrameworkPropertyMetadata((int)4,
                                         FrameworkPropertyMetadataOptions.AffectsMeasure |
                                         FrameworkPropertyMetadataOptions.AffectsArrange | 
                                         FrameworkPropertyMetadataOptions.Inherits));


        /// <summary>
        /// This is the cell width divided by the cell height, used to derive the other side
        /// whenever RowHeight or ColumnWidth is NaN.
        /// </summary>
        public static readonly DependencyProperty ItemAspectRatioProperty =
            DependencyProperty.RegisterAttached("ItemAspectRatio", typeof(double),
            typeof(VirtualizingItemsPanel),
            new FrameworkPropertyMetadata(1.0,
                                         FrameworkPropertyMetadataOptions.AffectsMeasure |
                                         FrameworkPropertyMetadataOptions.AffectsArrange | 
                                         FrameworkPropertyMetadataOptions.Inherits));


        /// <summary>
        /// RowHeight and ColumnWidth default to NaN, which makes the cell's second dimension come
        /// from ItemAspectRatio.
        /// </summary>
        public static readonly DependencyProperty RowHeightProperty =
            DependencyProperty.Register("RowHeight", typeof(double),
            typeof(VirtualizingItemsPanel),
            new FrameworkPropertyMetadata(double.NaN,
                                         FrameworkPropertyMetadataOptions.AffectsMeasure |
                                         FrameworkPropertyMetadataOptions.AffectsArrange | 
                                         FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty ColumnWidthProperty =
            DependencyProperty.Register("ColumnWidth", typeof(double),
            typeof(VirtualizingItemsPanel),
            new FrameworkPropertyMetadata(double.NaN,
                                         FrameworkPropertyMetadataOptions.AffectsMeasure |
                                         FrameworkPropertyMetadataOptions.AffectsArrange | 
                                         FrameworkPropertyMetadataOptions.Inherits));

        #endregion

        /// <summary>
        /// The item count is 0 when the owner has no items. The scroll owner is notified only when
        /// the extent or viewport actually changes, so its scroll bars stay in step.
        /// </summary>
        private void UpdateScrollInfo(Size availableSize)
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int itemCount = owner.HasItems ? owner.Items.Count : 0;

            Size extent = CalculateExtent(availableSize, itemCount);
            if (extent != _extent)
            {
                _extent = extent;
                if (_owner != null)
                    _owner.InvalidateScrollInfo();
            }

            if (availableSize != _viewport)
            {
                _viewport = availableSize;
                if (_owner != null)
                    _owner.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Besides returning the extent, this sets _rows, _columns and _cellSize. For example, in
        /// Vertical mode with width 800, Columns 4, 10 items and aspect 1.0: cells are 200 wide and
        /// 200 high, rows are ceil(10 / 4) = 3, and the extent is 800 x 600.
        /// </summary>
        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            _rows = 0;
            _columns = 0;
            double width = 0;
            double height = 0;

            switch (this.Orientation)
            {
                case Orientation.Horizontal:
                    {
                        _rows = this.Rows;
                        _columns = (int)Math.Ceiling((double)itemCount / this.Rows);
                        // In Horizontal mode the height is split evenly among the fixed rows, and
                        // the width follows from ColumnWidth or the aspect ratio.
                        height = availableSize.Height / this.Rows;

                        if (double.IsNaN(this.ColumnWidth))
                        {
                            width = height * this.ItemAspectRatio;
                        }
                        else
                        {
                            width = this.ColumnWidth;
                        }
                        break;
                    }

                case Orientation.Vertical:
                    {
                        _columns = this.Columns;
                        _rows = (int)Math.Ceiling((double)itemCount / this.Columns);
                        width = availableSize.Width / this.Columns;

                        if (double.IsNaN(this.RowHeight))
                        {
                            height = width / this.ItemAspectRatio;
                        }
                        else
                        {
                            height = this.RowHeight;
                        }
                        break;
                    }
            }

            _cellSize = new Size(width, height);
            return new Size(width * _columns, height * _rows);
        }

        /// <summary>
        /// This covers every whole line the viewport touches: the first line is floor(offset /
        /// cell) and the last is ceil((offset + viewport) / cell). For example, in Vertical mode
        /// with cell height 200, 4 columns, offset 250 and viewport 600, the first index is 1 * 4 =
        /// 4 and the last is 5 * 4 - 1 = 19.
        /// </summary>
        private void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            firstVisibleItemIndex = -1;
            lastVisibleItemIndex = -1;

            switch (this.Orientation)
            {
                case Orientation.Horizontal:
                    {
                        firstVisibleItemIndex = (int)Math.Floor(_offset.X / _cellSize.Width) * _rows;
                        lastVisibleItemIndex = (int)Math.Ceiling((_offset.X + _viewport.Width) / _cellSize.Width) * _rows - 1;
                        break;
                    }

                case Orientation.Vertical:
                    {
                        firstVisibleItemIndex = (int)Math.Floor(_offset.Y / _cellSize.Height) * _columns;
                        lastVisibleItemIndex = (int)Math.Ceiling((_offset.Y + _viewport.Height) / _cellSize.Height) * _columns - 1;
                        break;
                    }
            }

            // Ensure valid range
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int itemCount = owner.HasItems ? owner.Items.Count : 0;

            // Only the upper bound is clamped. With 10 items, the 19 above becomes 9, and with no
            // items it becomes -1, so the measure loop does nothing.
            if (lastVisibleItemIndex >= itemCount) lastVisibleItemIndex = itemCount - 1;
        }

        #region IScrollInfo Members

        /// <summary>
        /// Line and mouse-wheel steps move by one cell height, and page steps by one viewport
        /// height. Every step goes through SetVerticalOffset, which clamps it.
        /// </summary>
        public void LineUp()
        {
            SetVerticalOffset(this.VerticalOffset - _cellSize.Height);
        }

        public void LineDown()
        {
            SetVerticalOffset(this.VerticalOffset + _cellSize.Height);
        }

        public void PageUp()
        {
            SetVerticalOffset(this.VerticalOffset - _viewport.Height);
        }

        public void PageDown()
        {
            SetVerticalOffset(this.VerticalOffset + _viewport.Height);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(this.VerticalOffset - _cellSize.Height);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(this.VerticalOffset + _cellSize.Height);
        }

        /// <summary>
        /// These horizontal steps mirror the vertical ones, using the cell width and viewport
        /// width.
        /// </summary>
        public void LineLeft()
        {
            SetHorizontalOffset(this.HorizontalOffset - _cellSize.Width);
        }

        public void LineRight()
        {
            SetHorizontalOffset(this.HorizontalOffset + _cellSize.Width);
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return new Rect();
        }

        public void MouseWheelLeft()
        {
            SetHorizontalOffset(this.HorizontalOffset - _cellSize.Width);
        }

        public void MouseWheelRight()
        {
            SetHorizontalOffset(this.HorizontalOffset + _cellSize.Width);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(this.HorizontalOffset - _viewport.Width);
        }

        public void PageRight()
        {
            SetHorizontalOffset(this.HorizontalOffset + _viewport.Width);
        }

        /// <summary>
        /// The offset is clamped to the range 0 to extent minus viewport, and becomes 0 when the
        /// content fits. For example, with extent 1000 and viewport 400, a request for 700 becomes
        /// 600. The new offset then updates the owner and the transform, and forces a measure so
        /// the newly visible cells get containers.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            if (offset < 0 || _viewport.Width >= _extent.Width)
            {
                offset = 0;
            }
            else
            {
                if (offset + _viewport.Width >= _extent.Width)
                {
                    offset = _extent.Width - _viewport.Width;
                }
            }

            _offset.X = offset;

            if (_owner != null)
                _owner.InvalidateScrollInfo();

            _trans.X = -offset;

            // Force a new layout pass.
            this.InvalidateMeasure();
        }

        /// <summary>
        /// This is the vertical counterpart of SetHorizontalOffset, with the same clamping using
        /// heights. For example, with extent 600 and viewport 600, any request gives 0.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            if (offset < 0 || _viewport.Height >= _extent.Height)
            {
                offset = 0;
            }
            else
            {
                if (offset + _viewport.Height >= _extent.Height)
                {
                    offset = _extent.Height - _viewport.Height;
                }
            }

            _offset.Y = offset;

            if (_owner != null)
                _owner.InvalidateScrollInfo();

            _trans.Y = -offset;

            // Force a new layout pass.
            this.InvalidateMeasure();
        }
        #endregion


        /// <summary>
        /// These attached accessors let XAML set the layout properties on an ancestor. Because the
        /// properties inherit, the value reaches the panel.
        /// </summary>
        public static Orientation GetOrientation(DependencyObject obj)
        {
            return (Orientation)obj.GetValue(OrientationProperty);
        }

        public static void SetOrientation(DependencyObject obj, Orientation value)
        {
            obj.SetValue(OrientationProperty, value);
        }

        public static int GetColumns(DependencyObject obj)
        {
            return (int)obj.GetValue(ColumnsProperty);
        }

        public static void SetColumns(DependencyObject obj, int value)
        {
            obj.SetValue(ColumnsProperty, value);
        }

        public static int GetRows(DependencyObject obj)
        {
            return (int)obj.GetValue(RowsProperty);
        }

        public static void SetRows(DependencyObject obj, int value)
        {
            obj.SetValue(RowsProperty, value);
        }

        public static double GetItemAspectRatio(DependencyObject obj)
        {
            return (double)obj.GetValue(ItemAspectRatioProperty);
        }

        public static void SetItemAspectRatio(DependencyObject obj, double value)
        {
            obj.SetValue(ItemAspectRatioProperty, value);
        }

        /// <summary>
        /// Scrolls to the line that holds the item: its row times the cell height in Vertical mode,
        /// or its column times the cell width in Horizontal mode.
        /// </summary>
        protected override void BringIndexIntoView(int index)
        {
            base.BringIndexIntoView(index);
            try
            {
                var itemsOwner = ItemsControl.GetItemsOwner(this);
                // With grouping on, or with an out-of-range index, the offset is left unchanged.
                if (itemsOwner != null && itemsOwner.Items != null && !itemsOwner.IsGrouping)
                {
                    if (index >= 0 && index < itemsOwner.Items.Count)
                    {
                        switch (this.Orientation)
                        {
                            case Orientation.Horizontal:
                                SetHorizontalOffset((index / this.Rows) * _cellSize.Width);
                                break;

                            case Orientation.Vertical:
                                // For example, index 9 with 4 columns and cell height 200 asks for
                                // offset 400, which SetVerticalOffset may then clamp.
                                SetVerticalOffset((index / this.Columns) * _cellSize.Height);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed scroll leaves the current offset in
                // place.
                Logger.WriteLineError("Failed bring item:{0} into view at VirtualizingItemsPanel.ex:{1}", index, ex);
            }
        }
    }
}
