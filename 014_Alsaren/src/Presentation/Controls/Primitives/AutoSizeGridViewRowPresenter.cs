using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary>
    /// The special GridViewRowPresenter can auto-resize the columns without extra blank space to fit the content.
    /// </summary>
    public class AutoSizeGridViewRowPresenter : GridViewRowPresenter
    {
        /// <summary>
        /// Read once per instance; when set, a layout pass that finds the InternalChildren getter
        /// unavailable stops in the attached debugger before falling back to the base layout.
        /// </summary>
        private readonly bool _allowDebugBreak;
        private readonly RefreshColumnWidthHandler _handler; // An event handler for ColumnRefreshWidthEventManager.
        private bool _updateAlignment;
        /// <summary>
        /// Static constructor.
        /// Overrides the metadata for the Columns DependencyProperty, listening to changes of it.
        /// </summary>
        static AutoSizeGridViewRowPresenter()
        {
            // Overriding the Columns metadata is what lets this presenter move its width-refresh
            // listeners whenever the column collection is swapped.
            ColumnsProperty.OverrideMetadata(
                typeof(AutoSizeGridViewRowPresenter),
                new FrameworkPropertyMetadata(
                    OnColumnsPropertyChanged));

            // Gets the internal property Children by reflection. Avoid casting to VisualCollection.
            Type targetType = typeof(GridViewRowPresenterBase);
            // DeclaredOnly restricts the lookup to GridViewRowPresenterBase itself. If the
            // property is not found, the delegate stays null and both layout passes fall back to
            // the base behaviour.
            PropertyInfo property = targetType.GetProperty("InternalChildren",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (property == null)
            {
                Logger.WriteLineError("Failed to get <InternalChildren> property by reflection.");
                return;
            }

            // The open-instance delegate (null target) takes the presenter as its first argument,
            // so one static delegate serves every instance.
            GetInternalChildrenDelegate =
                (GetInternalChildren) Delegate.CreateDelegate(typeof (GetInternalChildren), null, property.GetGetMethod(true));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoSizeGridViewRowPresenter()
        {
            _updateAlignment = true;
            // The handler holds a strong reference to this presenter, but the weak event manager
            // references the handler only weakly. The presenter therefore keeps _handler alive,
            // and the columns never keep the presenter alive.
            _handler = new RefreshColumnWidthHandler(this);
            Loaded += OnLoaded;
            _allowDebugBreak = ResourceManager.GetValue("DebugBreaks", "GridViewColumnReflectionError", false);
        }

        /// <summary>
        /// Event handler for Columns DependencyPropertyChanged.
        /// </summary>
        /// <param name="d">sender</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void OnColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = (AutoSizeGridViewRowPresenter) d;

            // Remove event listeners from old columns.
            var oldColumnCollection = (GridViewColumnCollection) e.OldValue;
            if (oldColumnCollection != null)
            {
                // Only AutoSizeGridViewColumn instances raise RefreshColumnWidth, so other column
                // types are skipped here.
                foreach (AutoSizeGridViewColumn column in oldColumnCollection.OfType<AutoSizeGridViewColumn>())
                {
                    ColumnRefreshWidthEventManager.RemoveListener(column, presenter._handler);
                }
            }

            // Add event listeners to new columns.
            var newColumnCollection = (GridViewColumnCollection) e.NewValue;
            if (newColumnCollection != null)
            {
                foreach (AutoSizeGridViewColumn column in newColumnCollection.OfType<AutoSizeGridViewColumn>())
                {
                    ColumnRefreshWidthEventManager.AddListener(column, presenter._handler);
                }
            }
        }

        /// <summary>
        /// Event handler for Loaded event.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes the "Loaded" event.
            Loaded -= OnLoaded;

            // If the Owner listView allows this item auto resize, requests to bring this item into view.
            bool allowAutoResisze = TreeListView.GetAllowAutoResize(this);
            if (allowAutoResisze)
            {
                var item = Utility.GetParentObject<TreeListViewItem>(this);
                if (item != null)
                {
                    item.RequestToBringIntoView();
                }
            }
        }

        /// <summary>
        /// Overrides the MeasureOverride method.
        /// </summary>
        /// <param name="constraint">Constraint to measure.</param>
        /// <returns>The desired size of this element.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Columns == null)
            {
                return new Size();
            }

            // Custom sizing needs both the realized cells and every column being an
            // AutoSizeGridViewColumn. If either is missing, the whole row uses the stock layout.
            if (GetInternalChildrenDelegate == null ||
                !Columns.All(x => x is AutoSizeGridViewColumn))
            {
                if (_allowDebugBreak && GetInternalChildrenDelegate == null)
                {
                    Debugger.Break();
                }
                return base.MeasureOverride(constraint);
            }

            // Cells are indexed in column order, so realizedChildren[i] is assumed to belong to
            // Columns[i].
            UIElementCollection realizedChildren = GetInternalChildrenDelegate(this);

            double totalWidth = 0.0;
            double scrollDeviation = 0.0;

            // Measures each header cell, sets the Width of the column to them. 
            for (int i = 0; i < Columns.Count; i++)
            {
                var column = (AutoSizeGridViewColumn) Columns[i];
                var cell = realizedChildren[i] as FrameworkElement;

                if (cell == null)
                {
                    continue;
                }

                // Sets one-off alignment.
                if (_updateAlignment)
                {
                    cell.HorizontalAlignment = column.HorizontalAlignment;
                }

                // Measure the DesiredSize of the cell with given constraint.
                double width = Math.Max(0.0, constraint.Width - totalWidth);
                cell.Measure(new Size(width, constraint.Height));

                // Remembers the width for measuring, resets the width of the column to the width of the cell.
                // Even the NaN value is set to the column width, it will still return NaN after this presenter measured the MaxWidth.
                var cellWidth = cell.DesiredSize.Width;
                // Widths only grow. A column shrinks only when something else resets its Width, so
                // every row ends up contributing its widest cell.
                if (cellWidth > column.Width
                    || double.IsNaN(column.Width))
                {
                    column.MaxWidthCell = cell; // Remembers which cell that it belongs, in order to evaluate DesiredSize.
                    column.Width = cellWidth;
                }

                // Accumulates the width to total width.
                // "column.Width" should not be NaN no matter if cell.DesiredSize.Width == column.Width.
                totalWidth += column.Width;

                // Keeps the largest cell height in scrollDeviation.
                scrollDeviation = Math.Max(scrollDeviation, cell.DesiredSize.Height);
            }

            // Alignment is copied from the columns only on the first measure. Later changes to a
            // column's HorizontalAlignment do not reach cells that were already measured.
            _updateAlignment = false;
            return new Size(totalWidth, scrollDeviation);
        }

        /// <summary>
        /// Overrides the ArrangeOverride method.
        /// </summary>
        /// <param name="arrangeSize">Constraint to arrange.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Columns == null)
            {
                return arrangeSize;
            }

            if (GetInternalChildrenDelegate == null ||
                !Columns.All(x => x is AutoSizeGridViewColumn))
            {
                return base.ArrangeOverride(arrangeSize);
            }

            // The stretch fill applies only with more than one column, when every column is an
            // AutoSizeGridViewColumn with a positive Width, and when exactly one column is
            // Stretch.
            bool isLeftAlignmentStretch = Columns.Count > 1;
            double totalColumnWidth = arrangeSize.Width;

            // If all columns are sized AutoSizeGridViewColumns and exactly one of them is Stretch, calculates the width left for it.
            if (isLeftAlignmentStretch)
            {
                int stretchColumnCount = 0;
                foreach (GridViewColumn column in Columns)
                {
                    var autoSizeCell = column as AutoSizeGridViewColumn;
                    if (autoSizeCell == null || !(autoSizeCell.Width > 0))
                    {
                        isLeftAlignmentStretch = false;
                        break;
                    }
                    if (autoSizeCell.HorizontalAlignment == HorizontalAlignment.Stretch)
                    {
                        stretchColumnCount++;
                    }
                    else
                    {
                        // totalColumnWidth ends as the arrange width minus the fixed columns. For
                        // example, 500 minus fixed columns of 100 and 150 leaves 250 for the
                        // Stretch column.
                        totalColumnWidth -= autoSizeCell.Width;
                    }
                }

                isLeftAlignmentStretch = isLeftAlignmentStretch && stretchColumnCount == 1;
            }

            UIElementCollection realizedChildren = GetInternalChildrenDelegate(this);

            // Arranges the header cells with the Width of each header column.
            double x = 0;
            double remainingWidth = arrangeSize.Width;
            for (int i = 0; i < Columns.Count; i++)
            {
                UIElement cell = realizedChildren[i];
                if (cell == null)
                {
                    continue;
                }

                var gridColumn = (AutoSizeGridViewColumn) Columns[i];
                Double columnWidth = gridColumn.Width;

                // Non-stretch cells are clipped to what is left, so a row never arranges past
                // arrangeSize.Width.
                double width = Math.Min(remainingWidth, columnWidth);

                // Stretches the single Stretch cell to the width left by the other columns.
                if (gridColumn.HorizontalAlignment == HorizontalAlignment.Stretch
                    && isLeftAlignmentStretch)
                {
                    // The Stretch cell never goes below its own column width, even when the fixed
                    // columns leave less room than that.
                    width = Math.Max(totalColumnWidth, columnWidth);
                }

                cell.Arrange(new Rect(x, 0, width, arrangeSize.Height));

                // Updates the remaining width and the next start point.
                remainingWidth -= width;
                x += (width);
            }

            return arrangeSize;
        }

        /// <summary>
        /// A weak event manager, so subscribing to long-lived columns does not root the row
        /// presenters.
        /// </summary>
        private class ColumnRefreshWidthEventManager : WeakEventManager
        {
            private static ColumnRefreshWidthEventManager CurrentManager
            {
                get
                {
                    Type type = typeof(ColumnRefreshWidthEventManager);
                    var manager = (ColumnRefreshWidthEventManager) GetCurrentManager(type);
                    if (manager == null)
                    {
                        manager = new ColumnRefreshWidthEventManager();
                        SetCurrentManager(type, manager);
                    }

                    return manager;
                }
            }

            private ColumnRefreshWidthEventManager()
            {
            }

            public static void AddListener(AutoSizeGridViewColumn source, IWeakEventListener listener)
            {
                if (source == null)
                    throw new ArgumentNullException("source");
                if (listener == null)
                    throw new ArgumentNullException("listener");

                CurrentManager.ProtectedAddListener(source, listener);
            }

            public static void RemoveListener(AutoSizeGridViewColumn source, IWeakEventListener listener)
            {
                if (source == null)
                    throw new ArgumentNullException("source");
                if (listener == null)
                    throw new ArgumentNullException("listener");

                CurrentManager.ProtectedRemoveListener(source, listener);
            }

            protected override void StartListening(object source)
            {
                var column = (AutoSizeGridViewColumn) source;
                column.RefreshColumnWidth += OnRefreshColumnWidth;
            }

            protected override void StopListening(object source)
            {
                var column = (AutoSizeGridViewColumn) source;
                column.RefreshColumnWidth -= OnRefreshColumnWidth;
            }

            private void OnRefreshColumnWidth(object sender, AutoSizeGridViewColumn.RefreshWidthEventArgs e)
            {
                DeliverEvent(sender, e);
            }
        }

        private delegate UIElementCollection GetInternalChildren(AutoSizeGridViewRowPresenter presenter);

        private static readonly GetInternalChildren GetInternalChildrenDelegate;

        private class RefreshColumnWidthHandler : IWeakEventListener
        {
            private readonly AutoSizeGridViewRowPresenter _owner;

            public RefreshColumnWidthHandler(AutoSizeGridViewRowPresenter owner)
            {
                if (owner == null)
                    throw new ArgumentNullException("owner");

                _owner = owner;
            }

            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                var refreshWidthArgs = e as AutoSizeGridViewColumn.RefreshWidthEventArgs;
                if (managerType == typeof (ColumnRefreshWidthEventManager)
                    && refreshWidthArgs != null)
                {
                    var currentColumn = (AutoSizeGridViewColumn) sender;
                    // The column can already have been removed from this row's Columns, in which
                    // case IndexOf returns -1 and the cell is not touched.
                    int index = _owner.Columns.IndexOf(currentColumn);
                    if (index != -1 && GetInternalChildrenDelegate != null)
                    {
                        // Remembers the largest cell object. Only cell presenters are instant which caused reset.
                        try
                        {
                            var cell = GetInternalChildrenDelegate(_owner)[index] as FrameworkElement;

                            // Avoid the same cells measure multiple times. Especially resize to its MaxWidth.
                            if (cell != null
                                && cell.IsLoaded
                                && (refreshWidthArgs.MaxWidthCell == null ||
                                    cell.DesiredSize.Width > refreshWidthArgs.MaxWidthCell.DesiredSize.Width))
                            {
                                refreshWidthArgs.MaxWidthCell = cell;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Failed reset MaxWidthCell.ex:{0}", ex);
                        }
                    }

                    // Returning true tells the manager the event was handled even when no cell
                    // qualified.
                    return true;
                }

                return false;
            }
        }
    }
}
