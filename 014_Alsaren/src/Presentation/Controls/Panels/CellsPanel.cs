/*
 * Lays its children out on a grid of equal cells, Rows high and Columns wide, and lets the user
 * drag a child to another cell of the same panel. Each child's cell comes from the attached
 * Column, Row, ColumnSpan and RowSpan values, which ArrangeOverride turns into pixel rectangles. A
 * left press inside a child records a start point. Moving past the system drag distance starts
 * DoDragDrop with a DragData. DragOver maps the pointer to a cell and shows a translucent
 * DraggedAdorner sized to the item's spans. Drop writes the new Column and Row onto the item,
 * whose change callback re-lays out the panel, while mouse-up and drop clear the shared drag
 * state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Alsaren.Presentation.Controls.Panels
{
    public class CellsPanel : Panel
    {
        /// <summary>
        /// Set only when a left press lands inside one of this panel's children; while it is null,
        /// mouse moves never start a drag.
        /// </summary>
        private Point? _dragStartPoint;

        /// <summary>
        ///     CellsPanel列索引的依赖属性定义
        /// </summary>
        public static readonly DependencyProperty ColumnProperty;


        /// <summary>
        ///     CellsPanel列跨度的依赖属性定义
        /// </summary>
        public static readonly DependencyProperty ColumnSpanProperty;

        /// <summary>
        ///     CellsPanel的列数量的依赖属性定义
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty;

        /// <summary>
        ///     CellsPanel行索引的依赖属性定义
        /// </summary>
        public static readonly DependencyProperty RowProperty;

        /// <summary>
        ///     CellsPanel行跨度的依赖属性定义
        /// </summary>
        public static readonly DependencyProperty RowSpanProperty;

        /// <summary>
        ///     CellsPanel的行数量的依赖属性定义
        /// </summary>
        public static readonly DependencyProperty RowsProperty;



        #region 附加属性

        /// <summary>
        ///     获取元素的列索引的附加属性定义
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static int GetColumn( UIElement element )
        {
            // Checks for null before touching the element, so callers get an ArgumentNullException
            // naming the parameter; every accessor below does the same.
            if( element == null )
                throw new ArgumentNullException( "element" );
            return ( int )element.GetValue( ColumnProperty );
        }

        /// <summary>
        ///     获取元素的列跨度的附加属性定义
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static int GetColumnSpan( UIElement element )
        {
            if( element == null )
                throw new ArgumentNullException( "element" );
            return ( int )element.GetValue( ColumnSpanProperty );
        }

        /// <summary>
        ///     获取元素的行索引的附加属性定义
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static int GetRow( UIElement element )
        {
            if( element == null )
                throw new ArgumentNullException( "element" );
            return ( int )element.GetValue( RowProperty );
        }

        /// <summary>
        ///     获取元素的行跨度的附加属性定义
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static int GetRowSpan( UIElement element )
        {
            if( element == null )
                throw new ArgumentNullException( "element" );
            return ( int )element.GetValue( RowSpanProperty );
        }

        /// <summary>
        ///     设置元素的列索引的附加属性定义
        /// </summary>
        public static void SetColumn( UIElement element,
                                      int value )
        {
            if( element == null )
                throw new ArgumentNullException( "element" );
            // Setting a value goes through the validation callback registered below, so a negative
            // Column or Row, or a span of zero, is rejected by WPF with an ArgumentException
            // instead of being stored.
            element.SetValue( ColumnProperty,
                              value );
        }

        /// <summary>
        ///     设置元素的列跨度的附加属性定义
        /// </summary>
        public static void SetColumnSpan( UIElement element,
                                          int value )
        {
            if( element == null )
                throw new ArgumentNullException( "element" );
            element.SetValue( ColumnSpanProperty,
                              value );
        }

        /// <summary>
        ///     设置元素的行索引的附加属性定义
        /// </summary>
        public static void SetRow( UIElement element,
                                   int value )
        {
            if( element == null )
                throw new ArgumentNullException( "element" );
            element.SetValue( RowProperty,
                              value );
        }

        /// <summary>
        ///     设置元素的行跨度的附加属性定义
        /// </summary>
        public static void SetRowSpan( UIElement element,
                                       int value )
        {
            if( element == null )
                throw new ArgumentNullException( "element" );
            element.SetValue( RowSpanProperty,
                              value );
        }

        #endregion

        #region 静态构造

        static CellsPanel()
        {
            // Column and Row default to 0 and must be zero or more; the spans default to 1 and
            // must be above zero. All four attached properties share
            // OnCellAttachedPropertyChanged, so changing a cell value re-lays out the parent
            // panel.
            ColumnProperty = DependencyProperty.RegisterAttached( "Column",
                                                                  typeof( int ),
                                                                  typeof( CellsPanel ),
                                                                  new FrameworkPropertyMetadata( 0,
                                                                                                 OnCellAttachedPropertyChanged ),
                                                                  IsIntValueNotNegative );
            ColumnSpanProperty = DependencyProperty.RegisterAttached( "ColumnSpan",
                                                                      typeof( int ),
                                                                      typeof( CellsPanel ),
                                                                      new FrameworkPropertyMetadata( 1,
                                                                                                     OnCellAttachedPropertyChanged ),
                                                                      IsIntValueGreaterThanZero );
            // Columns and Rows must be above zero, so every division by them in this class has a
            // non-zero divisor. AffectsMeasure makes a change to either one redo layout.
            ColumnsProperty = DependencyProperty.Register( "Columns",
                                                           typeof( int ),
                                                           typeof( CellsPanel ),
                                                           new FrameworkPropertyMetadata( 1,
                                                                                          FrameworkPropertyMetadataOptions.AffectsMeasure ),
                                                           IsIntValueGreaterThanZero );
            RowProperty = DependencyProperty.RegisterAttached( "Row",
                                                               typeof( int ),
                                                               typeof( CellsPanel ),
                                                               new FrameworkPropertyMetadata( 0,
                                                                                              OnCellAttachedPropertyChanged ),
                                                               IsIntValueNotNegative );
            RowSpanProperty = DependencyProperty.RegisterAttached( "RowSpan",
                                                                   typeof( int ),
                                                                   typeof( CellsPanel ),
                                                                   new FrameworkPropertyMetadata( 1,
                                                                                                  OnCellAttachedPropertyChanged ),
                                                                   IsIntValueGreaterThanZero );
            RowsProperty = DependencyProperty.Register( "Rows",
                                                        typeof( int ),
                                                        typeof( CellsPanel ),
                                                        new FrameworkPropertyMetadata( 1,
                                                                                       FrameworkPropertyMetadataOptions.AffectsMeasure ),
                                                        IsIntValueGreaterThanZero );
            // Points the default style key at this type, so an implicit style keyed on CellsPanel
            // applies to instances.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( CellsPanel ),
                                                      new FrameworkPropertyMetadata( typeof( CellsPanel ) ) );
        }

        #endregion

        #region 构造

        public CellsPanel()
        {
            // A Transparent background, unlike a null one, makes the empty cells hit-testable, so
            // mouse and drag events over cells with no child still reach this panel's DragOver and
            // Drop handlers.
            SetValue( BackgroundProperty,
                      Brushes.Transparent );
        }

        #endregion

        #region dependency property accessor

        /// <summary>
        ///     panel水平拆分数
        /// </summary>
        public int Columns
        {
            get
            {
                // The value has already passed the greater-than-zero check, so CellWidth and
                // ParseColumnRow can divide by it.
                return ( int )GetValue( ColumnsProperty );
            }
            set
            {
                SetValue( ColumnsProperty,
                          value );
            }
        }

        /// <summary>
        ///     panel垂直拆分数
        /// </summary>
        public int Rows
        {
            get
            {
                return ( int )GetValue( RowsProperty );
            }
            set
            {
                SetValue( RowsProperty,
                          value );
            }
        }

        #endregion

        #region 属性

        public double CellWidth
        {
            get
            {
                // Based on ActualWidth, so it is 0 before the first layout pass; a 300-pixel-wide
                // panel with 3 columns gives 100.
                return ActualWidth / Columns;
            }
        }

        public double CellHeight
        {
            get
            {
                // Same rule vertically: 240 pixels high with 4 rows gives 60.
                return ActualHeight / Rows;
            }
        }

        #endregion

        #region 私有静态方法

        private static bool IsIntValueGreaterThanZero( object value )
        {
            return ( int )value > 0;
        }

        private static bool IsIntValueNotNegative( object value )
        {
            return ( int )value >= 0;
        }

        /// <summary>
        /// Only reacts when the changed element's direct visual parent is a CellsPanel.
        /// Invalidating measure leads to a new layout pass, which reruns ArrangeOverride, so the
        /// element moves to its new cell.
        /// </summary>
        private static void OnCellAttachedPropertyChanged( DependencyObject d,
                                                           DependencyPropertyChangedEventArgs e )
        {
            //When Cell attached property changed, notify parent panel redraw.
            var visual = d as Visual;
            if( visual != null )
            {
                var panel = VisualTreeHelper.GetParent( visual ) as CellsPanel;
                if( panel != null )
                    panel.InvalidateMeasure();
            }
        }

        #endregion

        #region 受保护方法

        protected override Size ArrangeOverride( Size arrangeSize )
        {
            // Divides the arranged size, not ActualWidth, so the cells match the size being
            // applied in this pass. For example, 400x300 with Columns 4 and Rows 3 gives 100x100
            // cells.
            var cellSize = new Size( arrangeSize.Width / Columns,
                                     arrangeSize.Height / Rows );
            foreach( UIElement element in InternalChildren )
            {
                //Arrange子元素
                Rect elementBounds = CalculateCellLocation( element,
                                                            cellSize );
                // Column and Row are not checked against Columns and Rows here, so a child whose
                // index or span reaches past the last cell is arranged beyond the panel's edge.
                element.Arrange( elementBounds );
            }
            // Returns the full offered size, so the panel always occupies everything it is given.
            return arrangeSize;
        }

        #endregion

        #region 私有静态方法

        /// <summary>
        /// Turns cell coordinates into pixels. With 100x100 cells, Column 1, Row 2 and ColumnSpan 2
        /// give Rect(100, 200, 200, 100).
        /// </summary>
        private static Rect CalculateCellLocation( UIElement element,
                                                   Size cellSize )
        {
            int column = GetColumn( element );
            int row = GetRow( element );
            int columnSpan = GetColumnSpan( element );
            int rowSpan = GetRowSpan( element );
            var result = new Rect( column * cellSize.Width,
                                   row * cellSize.Height,
                                   columnSpan * cellSize.Width,
                                   rowSpan * cellSize.Height );
            return result;
        }

        #endregion

        #region 私有方法

        /// <summary>
        ///     查找当前面板的子元素
        /// </summary>
        /// <param name="current">当前节点</param>
        /// <returns></returns>
        private UIElement FindChild( UIElement current )
        {
            // Starts at the hit element itself, so a press directly on a child returns that child.
            // Otherwise it climbs visual parents until it reaches a direct child. A press on the
            // panel's own background never matches and yields null.
            do
            {
                if( InternalChildren.Contains( current ) )
                    return current;
                current = VisualTreeHelper.GetParent( current ) as UIElement;
            } while( current != null && current != this );

            return null; //The item which will be dragged is not matched.
        }

        #endregion

        #region Drag

        /// <summary>
        /// Uses the tunnelling preview event, so the start point is recorded before a child such as
        /// a button can handle the press.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown( MouseButtonEventArgs e )
        {
            UIElement child = FindChild( ( UIElement )e.OriginalSource );
            if( child != null )
            {
                _dragStartPoint = e.GetPosition( this );
            }
            // Clears the flag so that this new press can start a new drag even if a previous drag
            // left it set.
            _isStartingDrag = false;
            base.OnPreviewMouseLeftButtonDown( e );
        }

        protected override void OnPreviewMouseLeftButtonUp( MouseButtonEventArgs e )
        {
            // Releasing the button ends any pending drag candidate and removes a leftover preview.
            _dragStartPoint = null;
            _isStartingDrag = false;
            RemoveDraggedAdorner();
            base.OnPreviewMouseLeftButtonUp( e );
        }

        /// <summary>
        /// Becomes true once DoDragDrop has returned, so further moves with the button still down
        /// do not start a second drag. The next press or release resets it.
        /// </summary>
        bool _isStartingDrag = false;

        protected override void OnPreviewMouseMove( MouseEventArgs e )
        {
            if( _dragStartPoint != null &&
                !_isStartingDrag )//检查是否允许开始拖拽
            {
                Point currentPosition = e.GetPosition( this );
                // Compares each axis separately. Starting at (10,10) and now at (13,16), the
                // differences are 3 and 6, and a drag starts if either exceeds its system minimum.
                Vector currentPositionVector = _dragStartPoint.Value - currentPosition;
                if( ( e.LeftButton == MouseButtonState.Pressed ) &&
                    ( Math.Abs( currentPositionVector.X ) > SystemParameters.MinimumHorizontalDragDistance ||
                      Math.Abs( currentPositionVector.Y ) > SystemParameters.MinimumVerticalDragDistance ) )
                {
                    // Resolves the child under the current pointer position, which is normally the
                    // child that was pressed, since the pointer has moved only a few pixels.
                    UIElement currtentElement = FindChild( ( UIElement )e.OriginalSource );
                    if( currtentElement != null )
                    {
                        // The "dragData" format name is the key that OnDragOver and OnDrop look
                        // for. DragData carries both this panel and the dragged child.
                        var data = new DataObject( "dragData",
                                                   new DragData( this,
                                                                 currtentElement ) );
                        // DoDragDrop blocks until the drop or cancel, so OnDragOver and OnDrop run
                        // inside this call, and the flag below is set only after the drag has
                        // finished.
                        DragDrop.DoDragDrop( this,
                                             data,
                                             DragDropEffects.Move );
                        _isStartingDrag = true;
                    }
                }
            }
            base.OnPreviewMouseMove( e );
        }

        protected override void OnDragOver( DragEventArgs e )
        {
            if( e.Data.GetDataPresent( "dragData" ) )
            {
                var data = e.Data.GetData( "dragData" ) as DragData;
                if( data != null )
                {
                    // Only drags that started from this same panel are previewed; data from other
                    // panels is ignored.
                    if( data.Source == this )
                    {
                        Point currentPosition = e.GetPosition( this );
                        // The result holds the column at index 0 and the row at index 1.
                        int[] result = ParseColumnRow( currentPosition );
                        ShowDraggedAdorner( result[ 0 ],
                                            result[ 1 ],
                                            data.DragItem );
                    }
                }
            }
            base.OnDragOver( e );
        }

        /// <summary>
        /// The adorner is created on the first DragOver and reused afterwards. Its size comes from
        /// the item's spans at that moment, so later DragOver calls only move it.
        /// </summary>
        private void ShowDraggedAdorner( int column,
                                         int row,
                                         UIElement dragItem )
        {
            if( _draggedAdorner == null )
            {
                _draggedAdorner = new DraggedAdorner( this,
                                                      GetColumnSpan( dragItem ),
                                                      GetRowSpan( dragItem ) );
            }
            _draggedAdorner.UpdatePosition( column,
                                            row );
        }

        /// <summary>
        /// Detaching and nulling it makes the next drag build a fresh adorner sized for whichever
        /// item is then dragged.
        /// </summary>
        private void RemoveDraggedAdorner()
        {
            if( _draggedAdorner != null )
            {
                _draggedAdorner.Detach();
                _draggedAdorner = null;
            }
        }


        protected override void OnDrop( DragEventArgs e )
        {
            // Drag state is cleared before the data is inspected, so it is reset even when the
            // drop is ignored.
            _dragStartPoint = null;
            _isStartingDrag = false;
            RemoveDraggedAdorner();
            if( e.Data.GetDataPresent( "dragData" ) )
            {
                var data = e.Data.GetData( "dragData" ) as DragData;
                if( data != null )
                {
                    if( data.Source == this )
                    {
                        //最终dropped的位置
                        Point droppedPosition = e.GetPosition( this );
                        int[] result = ParseColumnRow( droppedPosition );
                        // The pointer's cell becomes the item's top-left cell while its spans stay
                        // unchanged. Setting Column and Row fires OnCellAttachedPropertyChanged,
                        // which re-lays out this panel.
                        SetColumn( data.DragItem,
                                   result[ 0 ] );
                        SetRow( data.DragItem,
                                result[ 1 ] );
                    }
                }
            }
            base.OnDrop( e );
        }

        /// <summary>
        /// Truncates toward zero. With a 400-pixel width and 4 columns, X = 250 gives 2.5, which
        /// becomes column 2. A point exactly on the right or bottom edge yields Columns or Rows
        /// itself.
        /// </summary>
        private int[] ParseColumnRow( Point currentPosition )
        {
            var cellSize = new Size( ActualWidth / Columns,
                                     ActualHeight / Rows );
            int column = ( int )( currentPosition.X / cellSize.Width );
            int row = ( int )( currentPosition.Y / cellSize.Height );
            return new[] { column,
                row };
        }

        #endregion

        #region Fields
        /// <summary>
        /// Non-null only while a drag preview is showing; ShowDraggedAdorner creates it and
        /// RemoveDraggedAdorner clears it.
        /// </summary>
        private DraggedAdorner _draggedAdorner;
        #endregion
    }

    /// <summary>
    ///     与拖动相关的数据。
    /// </summary>
    internal class DragData
    {
        #region 构造函数
        /// <summary>
        /// Holds the panel the drag started from and the child being moved. Handlers compare Source
        /// with themselves to accept only same-panel drags.
        /// </summary>
        public DragData( CellsPanel source,
                         UIElement dragItem )
        {
            Source = source;
            DragItem = dragItem;
        }
        #endregion

        #region Properties

        public CellsPanel Source { get; private set; }

        public UIElement DragItem { get; private set; }

        #endregion
    }

    /// <summary>
    /// Draws a half-transparent red block, the size of the dragged item's spans, over the panel's
    /// adorner layer. It is shifted to the target cell through GetDesiredTransform rather than by
    /// layout. Construction adds it to the layer, and Detach removes it.
    /// </summary>
    public class DraggedAdorner : Adorner
    {
        #region 字段

        /// <summary>
        /// The target cell from the latest UpdatePosition call; read by GetDesiredTransform.
        /// </summary>
        private int _column;

        /// <summary>
        ///     列跨度
        /// </summary>
        private readonly int _columnSpan;

        /// <summary>
        ///     需要呈现的实际内容
        /// </summary>
        private readonly Canvas _content;

        /// <summary>
        ///     呈现内容
        /// </summary>
        private readonly ContentPresenter _contentPresenter;

        private int _row;

        /// <summary>
        ///     行跨度
        /// </summary>
        private readonly int _rowSpan;

        #endregion

        #region 构造函数

        public DraggedAdorner( CellsPanel grid,
                               int columnSpan = 1,
                               int rowSpan = 1 ) : base( grid )
        {
            _columnSpan = columnSpan;
            _rowSpan = rowSpan;

            // The size is computed once from the panel's current cell size, so resizing the panel
            // during a drag does not resize the preview.
            _content = new Canvas
            {
                Background = Brushes.Red,
                Width = _columnSpan * grid.CellWidth,
                Height = _rowSpan * grid.CellHeight
            };

            // The presenter, not the canvas, applies the 0.5 opacity to the whole preview.
            _contentPresenter = new ContentPresenter
            {
                Content = _content,
                Opacity = 0.5
            };

            // Adds itself to the panel's adorner layer during construction, so callers only create
            // it and later call Detach.
            AdornerLayer.GetAdornerLayer( AdornedElement ).Add( this );
        }

        #endregion

        /// <summary>
        /// The presenter is the only visual child, so GetVisualChild returns it for any index.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        #region 方法

        /// <summary>
        /// Stores the cell and asks the adorner layer to update the adornments for the panel, which
        /// makes GetDesiredTransform run again with the new cell.
        /// </summary>
        public void UpdatePosition( int column,
                                    int row )
        {
            _column = column;
            _row = row;

            // Skips the update when the panel has no adorner layer above it.
            if( AdornerLayer.GetAdornerLayer( AdornedElement ) != null )
                AdornerLayer.GetAdornerLayer( AdornedElement ).Update( AdornedElement );
        }

        protected override Size MeasureOverride( Size constraint )
        {
            // The canvas has an explicit Width and Height, so the presenter's desired size is the
            // span size set in the constructor.
            _contentPresenter.Measure( constraint );
            return _contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride( Size finalSize )
        {
            // Places the presenter at the adorner's origin; the move to the target cell happens in
            // GetDesiredTransform.
            _contentPresenter.Arrange( new Rect( finalSize ) );
            return finalSize;
        }

        protected override Visual GetVisualChild( int index )
        {
            return _contentPresenter;
        }

        public override GeneralTransform GetDesiredTransform( GeneralTransform transform )
        {
            // Keeps the adorner layer's own transform and appends a move to the cell's top-left
            // corner. With CellWidth 100, CellHeight 50, column 2 and row 3, the offset is (200,
            // 150).
            var result = new GeneralTransformGroup();
            result.Children.Add( base.GetDesiredTransform( transform ) );
            var panel = AdornedElement as CellsPanel;
            // Uses the panel's current ActualWidth-based cell size, so the position follows the
            // panel even though the block's size does not.
            result.Children.Add( new TranslateTransform( _column * panel.CellWidth,
                                                         _row * panel.CellHeight ) );
            return result;
        }

        /// <summary>
        ///     从装饰层移除
        /// </summary>
        public void Detach()
        {
            // Uses the same adorner layer lookup as the constructor, so the adorner leaves the
            // layer it was added to.
            AdornerLayer.GetAdornerLayer( AdornedElement ).Remove( this );
        }

        #endregion
    }
}
