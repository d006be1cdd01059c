/*
 * A ListBox that creates AlsarenListBoxItem containers and requires a template part named
 * PART_AlsarenScrollViewer, whose PanningCompleted event clears StartItem. Overrides for
 * selection, size and item changes keep either the selected item or the last item scrolled into
 * view, depending on the flags. In Multiple mode, MaxSelections removes the earliest entries of
 * SelectedItems. When the control grows and AutoMoveCursorToFirstLocateItem is set, it moves the
 * system mouse pointer to the centre of FirstLocateItem.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary>
    /// The template must contain a AlsarenScrollViewer with this name, otherwise OnApplyTemplate
    /// throws.
    /// </summary>
    [TemplatePart(Name = "PART_AlsarenScrollViewer", Type = typeof(AlsarenScrollViewer))]
    public class AlsarenListBox : ListBox
    {
        /// <summary>
        /// Read in OnItemsChanged, where it scrolls the last item into view.
        /// </summary>
        public static readonly DependencyProperty AutoScrollToAddedItemProperty = DependencyProperty.Register("AutoScrollToAddedItem", typeof(Boolean), typeof(AlsarenListBox),
                                                         new UIPropertyMetadata(false));
        /// <summary>
        /// Checked on selection changes, resizes and item changes to bring the selected item back
        /// into view.
        /// </summary>
        public static readonly DependencyProperty HoldSelectionInViewProperty = DependencyProperty.Register("HoldSelectionInView", typeof(bool), typeof(AlsarenListBox),
                                                         new UIPropertyMetadata(false));
        /// <summary>
        /// Read only in OnRenderSizeChanged, and only when the control grows.
        /// </summary>
        public static readonly DependencyProperty AutoMoveCursorToFirstLocateItemProperty = DependencyProperty.Register("AutoMoveCursorToFirstLocateItem", typeof(bool), typeof(AlsarenListBox),
                                                         new PropertyMetadata(false));
        public static readonly DependencyProperty ItemReselectProperty = DependencyProperty.Register("ItemReselect", typeof(bool), typeof(AlsarenListBox),
                                                         new UIPropertyMetadata(false));

        /// <summary>
        /// Null means no limit. The value is applied only when SelectionMode is Multiple.
        /// </summary>
        public static readonly DependencyProperty MaxSelectionsProperty = DependencyProperty.Register("MaxSelections", typeof(int?), typeof(AlsarenListBox),
                                                         new PropertyMetadata(null));
        public int? MaxSelections
        {
            get { return (int?)GetValue(MaxSelectionsProperty); }
            set { SetValue(MaxSelectionsProperty, value); }
        }

        public bool AutoMoveCursorToFirstLocateItem
        {
            get { return (bool)GetValue(AutoMoveCursorToFirstLocateItemProperty); }
            set { SetValue(AutoMoveCursorToFirstLocateItemProperty, value); }
        }
        public bool AutoScrollToAddedItem
        {
            get { return (bool)GetValue(AutoScrollToAddedItemProperty); }
            set { SetValue(AutoScrollToAddedItemProperty, value); }
        }

        public bool HoldSelectionInView
        {
            get { return (bool)GetValue(HoldSelectionInViewProperty); }
            set { SetValue(HoldSelectionInViewProperty, value); }
        }

        public bool ItemReselect
        {
            get { return (bool)GetValue(ItemReselectProperty); }
            set { SetValue(ItemReselectProperty, value); }
        }

        /// <summary>
        /// Internal state that is cleared here whenever the scroll viewer finishes panning.
        /// </summary>
        internal AlsarenListBoxItem StartItem { get; set; }

        /// <summary>
        /// Target for the pointer move on growth. It is set to null when it is no longer connected
        /// to a presentation source.
        /// </summary>
        internal AlsarenListBoxItem FirstLocateItem { get; set; }

        /// <summary>
        /// Exposes the sort list of the items view, so adding entries reorders the displayed items.
        /// </summary>
        public System.ComponentModel.SortDescriptionCollection SortDescriptions
        {
            get
            {
                return Items.SortDescriptions;
            }
        }

        /// <summary>
        /// Native call from user32 that takes screen pixel coordinates and returns nonzero on
        /// success.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        internal static extern int SetCursorPos(int x, int y);

        /// <summary>
        /// The style key override makes the theme style for AlsarenListBox apply. The false default
        /// stops selection from following the current item of a shared collection view.
        /// </summary>
        static AlsarenListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AlsarenListBox), new FrameworkPropertyMetadata(typeof(AlsarenListBox)));
            IsSynchronizedWithCurrentItemProperty.OverrideMetadata(typeof(AlsarenListBox),
                                                                   new FrameworkPropertyMetadata(false));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName searches the applied template. A part that is missing or of the wrong type
            // ends in the exception below.
            AlsarenScrollViewer listBoxScrollViewer = Template.FindName("PART_AlsarenScrollViewer", this) as AlsarenScrollViewer;
            if (listBoxScrollViewer == null)
            {
                throw new ArgumentNullException("PART_AlsarenScrollViewer", "There's no AlsarenScrollViewer in template!");
            }
            listBoxScrollViewer.PanningCompleted += OnPanningCompleted;
        }

        private void OnPanningCompleted(object sender, EventArgs e)
        {
            StartItem = null;
        }

        /// <summary>
        /// Every generated container is an AlsarenListBoxItem, which is the type StartItem and
        /// FirstLocateItem hold.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AlsarenListBoxItem();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Removes the first Count minus max entries of SelectedItems. With max 3 and 5
            // selected, the entries at indexes 0 and 1 go. Each removal raises SelectionChanged
            // again and re-enters this method, which then finds Count no greater than max.
            if (SelectionMode == SelectionMode.Multiple && MaxSelections.HasValue)
            {
                int max = MaxSelections.Value;
                if (SelectedItems != null && SelectedItems.Count > max)
                {
                    // Entries are copied first because removing inside the index loop would shift
                    // the remaining entries and skip some.
                    List<object> del = new List<object>();
                    for (int i = 0; i < SelectedItems.Count - max; i++)
                    {
                        del.Add(SelectedItems[i]);
                    }
                    foreach (var item in del)
                    {
                        SelectedItems.Remove(item);
                    }
                }
            }

            // Scrolling happens before base, which raises SelectionChanged to outside handlers.
            if (SelectedIndex != -1 && HoldSelectionInView)
            {
                ScrollIntoView(Items[SelectedIndex]);
            }

            base.OnSelectionChanged(e);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (HoldSelectionInView)
            {
                // After a resize the previously visible selection may be off screen, so it is
                // scrolled back.
                if (SelectedIndex != -1)
                {
                    ScrollIntoView(Items[SelectedIndex]);
                }
            }

            if (AutoMoveCursorToFirstLocateItem)
            {
                double oldWidth = sizeInfo.PreviousSize.Width;
                double oldHeight = sizeInfo.PreviousSize.Height;

                double newWidth = sizeInfo.NewSize.Width;
                double newHeight = sizeInfo.NewSize.Height;

                // Only growth in either dimension triggers the pointer move. Shrinking or equal
                // sizes do nothing.
                if (oldWidth < newWidth || oldHeight < newHeight)
                {

                    // FromVisual returns null when the item is not in a connected visual tree, and
                    // PointToScreen would then fail.
                    if (FirstLocateItem != null && PresentationSource.FromVisual(FirstLocateItem) != null)
                    {
                        AlsarenListBoxItem locateItem = FirstLocateItem;
                        // The mouse is captured until the deferred move ends. The finally block
                        // below releases it whether or not the move succeeds.
                        locateItem.CaptureMouse();

                        // Background priority defers the move until higher-priority layout and
                        // render work is done, so the item's new position is used. A 200 by 40
                        // item maps local point (100, 20) to the screen, and the coordinates are
                        // truncated to int.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                Point point = locateItem.PointToScreen(new Point(locateItem.ActualWidth / 2, locateItem.ActualHeight / 2));
                                SetCursorPos((int)point.X, (int)point.Y);
                            }
                            catch (Exception ex)
                            {
                                // Failures are logged and not rethrown, so a resize never fails
                                // because of the pointer move.
                                Logger.WriteLineError("OnRenderSizeChanged. Can not reset position. ex:{0}", ex);
                            }
                            finally
                            {
                                locateItem.ReleaseMouseCapture();
                            }

                        }), DispatcherPriority.Background, new object[0]);
                    }
                    else
                    {
                        FirstLocateItem = null;
                    }
                }
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (HoldSelectionInView)
            {
                // The SelectedIndex < Items.Count check keeps the indexer in range when items were
                // removed.
                if (SelectedIndex != -1 && SelectedIndex < Items.Count)
                {
                    ScrollIntoView(Items[SelectedIndex]);
                }
                else
                {
                    // When there is no usable selection, the flag falls back to showing the newest
                    // (last) item.
                    if (AutoScrollToAddedItem)
                    {
                        if (Items.Count > 0)
                            ScrollIntoView(Items[Items.Count - 1]);
                    }
                }
            }
            else if (AutoScrollToAddedItem)
            {
                if (Items.Count > 0)
                    ScrollIntoView(Items[Items.Count - 1]);
            }
            // Base runs after the scrolling, so it sees the collection already brought into view.
            base.OnItemsChanged(e);
        }
    }


}
