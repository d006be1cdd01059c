namespace Alsaren.Presentation.Controls.Commons {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Modules.SoftKeyboardModule;
    using Infrastructure;
    using Infrastructure.Enums;
    using Infrastructure.Utilities;
    using Alsaren.Controls.Interfaces;

    /// <summary>
    /// 继承自ScrollViewer类的可滚动视图类。
    /// </summary>
    public class AlsarenScrollableScrollViewer : ScrollViewer, IScrollViewer {
        /// <summary>
        /// The settable horizontal offset property.
        /// </summary>
        public static readonly DependencyProperty SettableHorizontalOffsetProperty =
            DependencyProperty.Register("SettableHorizontalOffset", typeof(double), typeof(AlsarenScrollableScrollViewer),
                                        new UIPropertyMetadata(OnHorizontalOffsetChanged));

        /// <summary>
        /// Auto adjust property. if this value is true. when mouse is move, the window will auto Adjust to center of view
        /// </summary>
        public static readonly DependencyProperty CanAutoAdjustProperty =
            DependencyProperty.Register("CanAutoAdjust", typeof(bool), typeof(AlsarenScrollableScrollViewer));

        /// <summary>
        /// Which Scroll type should use. Window or RSK or ISK
        /// </summary>
        public static readonly DependencyProperty ScrollTypeProperty =
            DependencyProperty.Register("ScrollType", typeof(ScrollType), typeof(AlsarenScrollableScrollViewer));

        /// <summary>
        /// the mouse is drag mode.
        /// </summary>
        public static readonly DependencyProperty IsUsingByRotation3DProperty =
            DependencyProperty.Register("IsUsingByRotation3D", typeof(bool), typeof(AlsarenScrollableScrollViewer),
                                        new FrameworkPropertyMetadata(OnIsUsingByRotation3DChanged));

        /// <summary>
        /// is break scroll when mouse is move.
        /// </summary>
        public static readonly DependencyProperty IsBreakScrollProperty =
            DependencyProperty.RegisterAttached("IsBreakScroll", typeof(bool), typeof(AlsarenScrollableScrollViewer),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Whether the render window changed event.
        /// </summary>
        public event EventHandler RenderWindowChanged;
        /// <summary>
        /// Gets or sets the Horizontal offset.
        /// </summary>
        /// <value>
        /// The settable horizontal offset.
        /// </value>
        public double SettableHorizontalOffset {
            get { return (double)GetValue(SettableHorizontalOffsetProperty); }
            set { SetValue(SettableHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is using by rotation3 D.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is using by rotation3 D; otherwise, <c>false</c>.
        /// </value>
        public bool IsUsingByRotation3D {
            get { return (bool)GetValue(IsUsingByRotation3DProperty); }
            set { SetValue(IsUsingByRotation3DProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can auto adjust.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can auto adjust; otherwise, <c>false</c>.
        /// </value>
        public bool CanAutoAdjust {
            get { return (bool)GetValue(CanAutoAdjustProperty); }
            set { SetValue(CanAutoAdjustProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the scroll.
        /// </summary>
        /// <value>
        /// The type of the scroll.
        /// </value>
        public ScrollType ScrollType {
            get { return (ScrollType)GetValue(ScrollTypeProperty); }
            set { SetValue(ScrollTypeProperty, value); }
        }

        /// <summary>
        /// Gets the rendered window.
        /// </summary>
        /// <value>
        /// The rendered window.
        /// </value>
        public AlsarenWindow RenderedWindow { get; private set; }

        /// <summary>
        /// The _tolerance
        /// </summary>
        private double _tolerance = 5;
        private Point _mouseDragStartPoint;
        private bool _mouseDragStartOperations;

        private Point _scrollStartOffset;
        private bool _isScrolling;

        /// <summary>
        /// Whether scrolled dafine that a change current window action. so when mouse up the action should not be do.
        /// </summary>
        private bool _hasScrolled;
        /// <summary>
        /// The is doing adjust
        /// </summary>
        private bool _isDoingAdjust = false;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AlsarenScrollableScrollViewer"/> class.
        /// </summary>
        public AlsarenScrollableScrollViewer() {
            // Setting the mode in the constructor runs the mode handling once at creation. Not
            // focusable, so taps do not take focus from text fields.
            ScrollType = ScrollType.NONE;
            Focusable = false;
        }
        /// <summary>
        /// Gets the is break scroll.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static bool GetIsBreakScroll(DependencyObject obj) {
            return (bool)obj.GetValue(IsBreakScrollProperty);
        }

        /// <summary>
        /// Sets the is break scroll.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetIsBreakScroll(DependencyObject obj, bool value) {
            obj.SetValue(IsBreakScrollProperty, value);
        }

        /// <summary>
        /// When Scroll type change, We need to update the Scroll bar visibility.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            // Any change to a scroll bar visibility is overridden to match the mode. Assigning the
            // property again re-enters this method, and the re-entry leaves the value the same.
            if (e.Property == HorizontalScrollBarVisibilityProperty) {
                switch (ScrollType) {
                    case ScrollType.RSK_ISK_OR_WINDOW:
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        break;
                    case ScrollType.SPECIAL_INDICATOR_AREA:
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        break;
                    case ScrollType.NONE:
                        break;
                    case ScrollType.SCROLL_FOR_ROW3_RSK_IMG:
                        break;
                    default:
                        // An unknown mode throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
            if (e.Property == VerticalScrollBarVisibilityProperty) {
                switch (ScrollType) {
                    case ScrollType.RSK_ISK_OR_WINDOW:
                        VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        break;
                    case ScrollType.SPECIAL_INDICATOR_AREA:
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        break;
                    case ScrollType.NONE:
                        break;
                    case ScrollType.SCROLL_FOR_ROW3_RSK_IMG:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // In window mode, changing CanAutoAdjust replaces Content with a new, empty horizontal
            // ItemsControl, so any windows added earlier are dropped. ResetItemsInContent must run
            // after this.
            if (e.Property == CanAutoAdjustProperty) {
                switch (ScrollType) {
                    case ScrollType.RSK_ISK_OR_WINDOW:
                        CanAutoAdjust = true;
                        FrameworkElementFactory frameworkElementFactory
                            = new FrameworkElementFactory(typeof (StackPanel));
                        frameworkElementFactory.SetValue(
                            StackPanel.OrientationProperty, Orientation.Horizontal);
                        ItemsControl itemsControl = new ItemsControl {
                                                                         ItemsPanel =
                                                                             new ItemsPanelTemplate(
                                                                             frameworkElementFactory)
                                                                     };
                        this.Content = itemsControl;
                        break;
                    case ScrollType.SPECIAL_INDICATOR_AREA:
                        CanAutoAdjust = false;
                        break;
                    case ScrollType.NONE:
                        CanAutoAdjust = false;
                        break;
                    case ScrollType.SCROLL_FOR_ROW3_RSK_IMG:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Applies the mode's defaults. Setting CanAutoAdjust here goes through the block
            // above, which may rebuild Content.
            if (e.Property == ScrollTypeProperty) {
                switch ((ScrollType)e.NewValue) {
                    case ScrollType.RSK_ISK_OR_WINDOW:
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        CanAutoAdjust = true;
                        break;
                    case ScrollType.SPECIAL_INDICATOR_AREA:
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        CanAutoAdjust = false;
                        break;
                    case ScrollType.NONE:
                        CanAutoAdjust = false;
                        break;
                    case ScrollType.SCROLL_FOR_ROW3_RSK_IMG:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Called when [horizontal offset changed].
        /// </summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnHorizontalOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            ((ScrollViewer)o).ScrollToHorizontalOffset((double)e.NewValue);
        }

        /// <summary>
        /// Called when [is using by rotation3 D changed].
        /// </summary>
        /// <param name="o">The o.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnIsUsingByRotation3DChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
        }

        /// <summary>
        /// Finds the visual parent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        private static bool FindVisualParent<T>(DependencyObject obj) where T : DependencyObject {
            // Returns true when the element itself, or any element above it in the visual tree, is
            // of type T.
            if (obj is T) return true;
            DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            if (parent != null) {
                if (parent is T) {
                    return true;
                }
                else {
                    return FindVisualParent<T>(parent);
                }
            }
            else return false;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.PreviewMouseUp"/> routed event by performing the inherited behavior when the mouse left button is released and does not remain pressed on a left scroll arrow.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
            IsUsingByRotation3D = false;
            _mouseDragStartOperations = false;
            // A release that ended a drag must not act as a tap. Only a release with no scroll can
            // hide the soft keyboard, and the scrolled flag is cleared here for the next gesture.
            if (!_hasScrolled) {
                // We clear the Rsk and Isk focus. when no scroll happend
                FrameworkElement fe = e.OriginalSource as FrameworkElement;
                if (fe != null) {
                    // Taps on buttons, text boxes and password boxes keep the keyboard, since
                    // those controls may use it. A tap anywhere else hides it when it is visible.
                    if (!FindVisualParent<ButtonBase>(fe)) {
                        if (!FindVisualParent<TextBoxBase>(fe) && !FindVisualParent<PasswordBox>(fe)) {
                            if (SoftKeyboard.Instance.SoftKeyboardWindow.IsVisible) {
                                SoftKeyboard.Instance.Hide(true);
                            }
                        }
                    }
                }
            }
            else {
                _hasScrolled = false;
            }
            base.OnPreviewMouseUp(e);
            // Passes the release through the move handling as well, so base scrolling sees the end
            // of the gesture.
            base.OnPreviewMouseMove(e);

            // Snapping only runs after a drag in auto-adjust mode. RenderedWindow must be set by
            // then, because the log lines read its PanelMode.
            if (CanAutoAdjust && _isScrolling) {
                Logger.WriteLineVerbose("begin OnPreviewMouseUp current RenderedWindow:{0}", RenderedWindow.PanelMode);
                    // When a snap animation starts, the release is consumed and mouse capture is
                    // released, so child controls do not treat it as a click.
                    if (AdjustHorizontalScrollDistance()) {
                        e.Handled = true;
                        Mouse.Capture(null);
                    }
                Logger.WriteLineVerbose("end OnPreviewMouseUp current RenderedWindow:{0}", RenderedWindow.PanelMode);
            }
            // Cleared last, after the snap decision, because AdjustHorizontalScrollDistance runs
            // only while this is still true.
            _isScrolling = false;

        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.MouseLeave"/> routed event by performing the inherited behavior when the mouse leaves the bounding box of the control and scrolling is active.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeave(MouseEventArgs e) {
            _mouseDragStartOperations = false;
            base.OnMouseLeave(e);
            // Leaving the control is treated as a left-button release, so a drag that exits the
            // bounds still ends and snaps.
            base.OnPreviewMouseUp(new MouseButtonEventArgs(e.Device as MouseDevice, e.Timestamp, MouseButton.Left));
            base.OnPreviewMouseMove(e);

            if (CanAutoAdjust && _isScrolling) {
                Logger.WriteLineVerbose("begin OnMouseLeave current RenderedWindow:{0}", RenderedWindow.PanelMode);
                    AdjustHorizontalScrollDistance();
                Logger.WriteLineVerbose("end OnMouseLeave current RenderedWindow:{0}", RenderedWindow.PanelMode);
            }
            _isScrolling = false;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.TouchLeave"/> routed event by performing the inherited behavior when a touch lost capture to this control and scrolling is active.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnTouchLeave(TouchEventArgs e) {
            _mouseDragStartOperations = false;
            base.OnTouchLeave(e);
            // A touch that leaves during a drag snaps the same way a mouse release does.
            if (CanAutoAdjust && _isScrolling) {
                Logger.WriteLineVerbose("begin OnMouseLeave current RenderedWindow:{0}", RenderedWindow.PanelMode);
                AdjustHorizontalScrollDistance();
                Logger.WriteLineVerbose("end OnMouseLeave current RenderedWindow:{0}", RenderedWindow.PanelMode);
            }
            _isScrolling = false;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.PreviewMouseDown"/> routed event by performing the inherited behavior when the left mouse button is pressed while the pointer points to this control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
            // The start point and offsets are recorded only for the left button. Later moves
            // measure against this snapshot, not against the previous move.
            if (e.LeftButton == MouseButtonState.Pressed) {
                _mouseDragStartPoint = e.GetPosition(this);
                _mouseDragStartOperations = true;
                _scrollStartOffset.X = HorizontalOffset;
                _scrollStartOffset.Y = VerticalOffset;
            }
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Determines whether [can start scroll operation] [the specified position].
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>
        /// 	<c>true</c> if [can start scroll operation] [the specified position]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanStartScrollOperation(Point position) {
            // A drag must move more than 50 units before scrolling starts, so small jitter during
            // a tap does not scroll.
            return _mouseDragStartOperations && MouseMovementGreaterThanBias(position, 50, _mouseDragStartPoint, ScrollType);
        }

        /// <summary>
        /// Check if is mouse movement greater than bias .
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="biasValue">The bias value.</param>
        /// <param name="mouseDragStartPoint">The mouse drag start point.</param>
        /// <param name="scrollType">Type of the scroll.</param>
        /// <returns>
        /// 	<c>true</c> if [is mouse movement greater than bias] [the specified position]; otherwise, <c>false</c>.
        /// </returns>
        private static bool MouseMovementGreaterThanBias(Point position, int biasValue, Point mouseDragStartPoint, ScrollType scrollType) {
            // The threshold uses only the axis the mode scrolls on: horizontal for window mode and
            // vertical for the indicator area. Any other mode accepts movement on either axis.
            switch (scrollType) {
                case ScrollType.RSK_ISK_OR_WINDOW:
                    return Math.Abs(mouseDragStartPoint.X - position.X) > biasValue;
                case ScrollType.SPECIAL_INDICATOR_AREA:
                    return Math.Abs(mouseDragStartPoint.Y - position.Y) > biasValue;
            }
            return Math.Abs(mouseDragStartPoint.X - position.X) > biasValue ||
                   Math.Abs(mouseDragStartPoint.Y - position.Y) > biasValue;
        }

        /// <summary>
        /// Determines whether [is mouse actual over] [the specified position].
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>
        /// 	<c>true</c> if [is mouse actual over] [the specified position]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsMouseActualOver(Point p) {
            // Excludes a 1-unit border, so moves at the very edge, for example while the pointer
            // is leaving, do not scroll.
            if (p.X > 1 && p.X < ActualWidth - 1 && p.Y > 1 && p.Y < ActualHeight - 1) return true;
            return false;
        }

        /// <summary>
        /// Gets the offset Y.
        /// </summary>
        /// <param name="mouseDragCurrentPoint">The mouse drag current point.</param>
        /// <returns></returns>
        private double GetOffsetY(Point mouseDragCurrentPoint) {
            // The result is the start value minus the current value: dragging down by 30 gives
            // -30, so the content follows the pointer.
            return (mouseDragCurrentPoint.Y) > _mouseDragStartPoint.Y
                       ? -(mouseDragCurrentPoint.Y - _mouseDragStartPoint.Y)
                       : _mouseDragStartPoint.Y - mouseDragCurrentPoint.Y;
        }

        /// <summary>
        /// Gets the offset X.
        /// </summary>
        /// <param name="mouseDragCurrentPoint">The mouse drag current point.</param>
        /// <returns></returns>
        private double GetOffsetX(Point mouseDragCurrentPoint) {
            return (mouseDragCurrentPoint.X) > _mouseDragStartPoint.X
                       ? -(mouseDragCurrentPoint.X - _mouseDragStartPoint.X)
                       : _mouseDragStartPoint.X - mouseDragCurrentPoint.X;
        }

        /// <summary>
        /// Scrolls the template.
        /// </summary>
        /// <param name="delta">The delta.</param>
        private void ScrollTheTemplate(Point delta) {
            // Offsets are absolute from the press-time snapshot. Repeated moves do not accumulate
            // error.
            ScrollToHorizontalOffset(_scrollStartOffset.X + delta.X);
            ScrollToVerticalOffset(_scrollStartOffset.Y + delta.Y);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.PreviewMouseMove"/> routed event by performing the inherited behavior when the mouse moves while the mouse pointer is over this control.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        protected override void OnPreviewMouseMove(MouseEventArgs e) {
            // While the rotation mode is set, this control ignores moves entirely. That mode is
            // cleared on every mouse up.
            if (IsUsingByRotation3D) return;
            if (e.LeftButton == MouseButtonState.Pressed && !_isScrolling) {
                FrameworkElement fe = e.OriginalSource as FrameworkElement;
                // Elements marked with the inherited IsBreakScroll flag cannot start a drag, but
                // they do not stop one that is already running.
                if (fe == null || (!GetIsBreakScroll(fe))) {
                    Point position = e.GetPosition(this);
                    // This mode never starts a drag-scroll on its own.
                    if (ScrollType != ScrollType.SCROLL_FOR_ROW3_RSK_IMG) {
                        if (CanStartScrollOperation(position)) {
                            _isScrolling = true;
                            _hasScrolled = true;
                        }
                    }
                }
            }
            if (e.LeftButton == MouseButtonState.Pressed) {
                // Once a drag has started it continues regardless of IsBreakScroll, until release
                // or leave.
                if (_isScrolling) {
                    if (IsMouseActualOver(e.GetPosition(this))) {
                        Point mouseDragCurrentPoint = e.GetPosition(this);
                        Point delta = new Point(GetOffsetX(mouseDragCurrentPoint), GetOffsetY(mouseDragCurrentPoint));
                        ScrollTheTemplate(delta);
                    }
                }
            }
            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// Sets the render window manually.
        /// </summary>
        /// <param name="window">The window.</param>
        public void SetRenderWindowManually(AlsarenWindow window) {
            RenderedWindow = window;
        }

        /// <summary>
        /// Adjusts the horizontal scroll distance.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the view will scroll. otherwise, <c>false</c>.
        /// </returns>
        private bool AdjustHorizontalScrollDistance() {
            // Re-entry guard: mouse up, mouse leave and touch leave can each fire while one snap
            // animation is still running.
            if (_isDoingAdjust) {
                Logger.WriteLineVerbose("AdjustHorizontalScrollDistance is doing!Ignore this");
                return false;
            }

            Logger.WriteLineVerbose("Start to adujst horizontal scroll distance");

            // Content must be an ItemsControl holding only AlsarenWindow items; any other content
            // makes this cast throw.
            var list = ((ItemsControl)Content).Items.Cast<AlsarenWindow>();
            // Offset of the rendered window's left edge: the summed ActualWidth of every window
            // before it. Example: with windows of widths 800 and 600 and the third one rendered,
            // the target is 1400. If RenderedWindow is not in the list, the sum covers all
            // windows.
            double targetOffset = list.TakeWhile(x => x != RenderedWindow).Aggregate(0.0, (sum, next) => sum + next.ActualWidth);
            // Within the 5-unit tolerance the view is already on its window, so it is set exactly
            // without animation and the caller is told nothing will scroll.
            if (Math.Abs(targetOffset - HorizontalOffset) < _tolerance) {
                ScrollToHorizontalOffset(targetOffset);
                return false;
            }
            // The drag must pass the window's edge by more than this many units before it counts
            // as a change of window. The default is 50, and a value that is not an integer makes
            // int.Parse throw.
            int slideSensitivity = (int.Parse(ResourceManager.AppSettings("UIAnimation", "slideSensitivity", "50")));

            AlsarenWindow target = null;
            // Example: target 1400 with sensitivity 50. An offset above 1450 moves to the next
            // window, one below 1350 moves to the previous, and anything between snaps back to the
            // current window.
            if (HorizontalOffset > targetOffset + slideSensitivity) {
                //右移是下一个窗口
                target = list.SkipWhile(x => x != RenderedWindow).Skip(1).FirstOrDefault();
            }
            else if (HorizontalOffset < targetOffset - slideSensitivity) {
                //左移是上一个窗口
                target = list.TakeWhile(x => x != RenderedWindow).LastOrDefault();
            }

            // At the first or last window there is no neighbour, so the view animates back to the
            // rendered window.
            if (target == null) {
                target = RenderedWindow;
            }
            if (target != null) {
                IAnimationSupport animationSupport = ServiceManager.Instance.GetService<IAnimationSupport>();
                // Set before the animation starts and cleared only in its callback, so a second
                // release during the animation is ignored. If the callback never runs, later
                // adjustments stay blocked.
                _isDoingAdjust = true;
                animationSupport.ShowPanelAnimation(this, target, () => {
                    Logger.WriteLineVerbose("Render window changed");
                    // RenderedWindow and the change event only update once the animation has
                    // finished, not when the drag ends.
                    RenderedWindow = target;
                    OnRenderWindowChanged();
                    _isDoingAdjust = false;
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the items in content.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <exception cref="System.ArgumentException">items can't be empty.</exception>
        public void ResetItemsInContent(IEnumerable<AlsarenWindow> items) {
            // Items must be non-null and non-empty, because the first item becomes the rendered
            // window.
            Validator.CheckArgumentNotNull(items, "items");
            if (!items.Any()) {
                throw new ArgumentException("items can't be empty.");
            }
            ItemsControl itemsControl = ((ItemsControl)Content);
            itemsControl.Items.Clear();
            foreach (var item in items) {
                itemsControl.Items.Add(item);
            }
            // Starts at offset 0, the left edge of the first window. This matches a target offset
            // of 0 for the first item.
            ScrollToHorizontalOffset(0);
            RenderedWindow = items.First();
            OnRenderWindowChanged();
        }

        /// <summary>
        /// Called when [render window changed].
        /// </summary>
        private void OnRenderWindowChanged() {
            var handler = RenderWindowChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #region Implementation of IScrollViewer

        ScrollBarVisibility IScrollViewer.HorizontalScrollBarVisibility {
            get => HorizontalScrollBarVisibility;
            set => HorizontalScrollBarVisibility = value;
        }

        ScrollBarVisibility IScrollViewer.VerticalScrollBarVisibility {
            get => VerticalScrollBarVisibility;
            set => VerticalScrollBarVisibility = value;
        }

        double IScrollViewer.HorizontalOffset => HorizontalOffset;

        double IScrollViewer.VerticalOffset => VerticalOffset;

        #endregion
		
        #region Implementation of IScrollViewer

        void IScrollViewer.ScrollToHorizontalOffset(double offset) => ScrollToHorizontalOffset(offset);
        void IScrollViewer.ScrollToVerticalOffset(double offset) => ScrollToVerticalOffset(offset);

        #endregion
    }
}
