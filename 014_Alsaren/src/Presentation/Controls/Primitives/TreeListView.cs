using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary>
    /// A tree view whose rows are laid out in GridViewColumn columns, with optional header, index
    /// columns and auto-resize.
    /// </summary>
    public class TreeListView : TreeView
    {
        public static readonly DependencyProperty ShowHeaderProperty;
        public static readonly DependencyProperty ColumnsProperty;
        public static readonly DependencyProperty IndexColumnsProperty;
        public static readonly DependencyProperty AllowAutoResizeProperty;
        public static readonly DependencyProperty BindingableVerticalOffsetProperty;
        public static readonly DependencyProperty DisplayTargetProperty = DependencyProperty.Register(
            "DisplayTarget", typeof(DisplayTarget), typeof(TreeListView), new PropertyMetadata(default(DisplayTarget)));
        public DisplayTarget DisplayTarget
        {
            get { return (DisplayTarget)GetValue(DisplayTargetProperty); }
            set { SetValue(DisplayTargetProperty, value); }
        }
        public static readonly DependencyProperty BackgroundColumnHeaderStyleProperty = DependencyProperty.Register(
            "BackgroundColumnHeaderStyle", typeof(Style), typeof(TreeListView), new PropertyMetadata(null));
        public Style BackgroundColumnHeaderStyle
        {
            get { return (Style)GetValue(BackgroundColumnHeaderStyleProperty); }
            set { SetValue(BackgroundColumnHeaderStyleProperty, value); }
        }
        /// <summary>
        /// Holding the pending element only until the next Background-priority tick keeps it from
        /// being referenced any longer than needed.
        /// </summary>
        private readonly DispatcherTimer _bringToViewTimer; // Clears the element after BringIntoView or on TimeOut.
        private FrameworkElement _needBringToViewElement; // Current represented item. Who caused the TimeOut.
        public double BindingableVerticalOffset
        {
            get
            {
                return (double)GetValue(BindingableVerticalOffsetProperty);
            }
            set
            {
                SetValue(BindingableVerticalOffsetProperty, value);
            }
        }
        public bool ShowHeader
        {
            get
            {
                return (bool)GetValue(ShowHeaderProperty);
            }
            set
            {
                SetValue(ShowHeaderProperty, value);
            }
        }

        public GridViewColumnCollection Columns
        {
            get
            {
                return (GridViewColumnCollection)GetValue(ColumnsProperty);
            }
            set
            {
                SetValue(ColumnsProperty, value);
            }
        }

        public GridViewColumnCollection IndexColumns
        {
            get
            {
                return (GridViewColumnCollection)GetValue(IndexColumnsProperty);
            }
            set
            {
                SetValue(IndexColumnsProperty, value);
            }
        }
        static TreeListView()
        {
            ShowHeaderProperty = DependencyProperty.Register("ShowHeader",
                typeof (bool),
                typeof (TreeListView), new UIPropertyMetadata(false));

            ColumnsProperty = DependencyProperty.Register("Columns",
                typeof (GridViewColumnCollection),
                typeof (TreeListView),
                new UIPropertyMetadata(new GridViewColumnCollection()));

            IndexColumnsProperty = DependencyProperty.Register("IndexColumns",
                typeof (GridViewColumnCollection),
                typeof (TreeListView),
                new UIPropertyMetadata(new GridViewColumnCollection()));

            // Inherits lets every descendant item and row presenter read the flag set on the tree
            // without setting it on each one.
            AllowAutoResizeProperty = DependencyProperty.RegisterAttached("AllowAutoResize",
                                                                                      typeof (bool),
                                                                                      typeof (TreeListView),
                                                                                      new FrameworkPropertyMetadata(
                                                                                          false,
                                                                                          FrameworkPropertyMetadataOptions
                                                                                              .Inherits));
            BindingableVerticalOffsetProperty = DependencyProperty.Register("BindingableVerticalOffset",
                                                                                        typeof (double),
                                                                                        typeof (TreeListView)
                                                                                        );

            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), 
                new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TreeListView()
        {
            // Initiate the BringIntoView timeout timer. Default the interval to 200ms.
            // Use this timer to clear the container reference after BringIntoView, 
            // or clear it on TimeOut. This prevents the container from staying reference
            // longer than necessary.
            _bringToViewTimer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromMilliseconds(200.0)
            };
            _bringToViewTimer.Tick += OnBringToViewTimeOut;
            SetCurrentValue(ColumnsProperty, new GridViewColumnCollection());
            SetCurrentValue(IndexColumnsProperty, new GridViewColumnCollection());
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
        }

        #region internal methods
        /// <summary>
        /// Should only call BringIntoView after receiving layout update.
        /// Remembers the most child object in the tree. Reset the timer if the representing element is not contained in the previous one.
        /// </summary>
        /// <param name="element">item container object.</param>
        internal void BringInToView(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }
            _bringToViewTimer.Stop();
            if (_needBringToViewElement == null)
            {
                _needBringToViewElement = element;
            }
            // Avoid the case that child get in the first and parent remains.
            else if (!ReferenceEquals(_needBringToViewElement, element))
            {
                // An incoming ancestor of the pending element is ignored, so the deepest element
                // wins. For example, if a child is queued and its parent loads afterwards, the
                // child is still the one scrolled to.
                bool isAncestor = element.IsAncestorOf(_needBringToViewElement);
                if (!isAncestor)
                {
                    _needBringToViewElement = element;
                }
            }

            _bringToViewTimer.Start();
        }

        // Handler for _bringToViewTimer.Tick event.
        private void OnBringToViewTimeOut(object sender, EventArgs e)
        {
            // The timer fires only once per burst and is started again by the next request.
            _bringToViewTimer.Stop();
            if (_needBringToViewElement != null)
            {
                _needBringToViewElement.BringIntoView();
                _needBringToViewElement = null;
            }
        }

        #endregion // internal methods
        #region Override Methods
        /// <summary>
        /// Override the GetContainerForItemOverride method.
        /// </summary>
        /// <returns>The new container object.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        /// <summary>
        /// Overrides the IsItemItsOwnContainerOverride method.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>True if it is own container.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        /// <summary>
        /// Scrolls down the list view to show the last item.
        /// The element should have been measured.
        /// </summary>
        public void ScrollToEnd()
        {
            // This returns null before the template is applied, or if the template has no
            // PART_AlsarenScrollViewer of that type. In that case the method does nothing.
            var svDetails = Template.FindName("PART_AlsarenScrollViewer", this) as AlsarenScrollViewer;
            // Immediately scroll down VScroll to show the last items.
            if (svDetails != null)
            {
                svDetails.ScrollToEnd();
            }
        }

        #endregion // Override Methods

        #region Public Methods
        public static bool GetAllowAutoResize(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowAutoResizeProperty);
        }

        public static void SetAllowAutoResize(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowAutoResizeProperty, value);
        }

        #endregion // Public Methods
    }
}
