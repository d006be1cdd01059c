/*
 * Turns pointer gestures on a window into two behaviours: a rightward swipe on a chosen root
 * element cancels the view model, and drags that begin near the window's edges drive an
 * ISlidePanel in or out. The slide path runs from a press (OnStartSlideIn), through moves
 * (OnSlideMove), to a release (OnSlideComplete) or a leave (OnSlideCancel). A nested
 * SlideOperation tracks each gesture and turns it into SlideEventArgs sent to the panel. Only one
 * input source drives sliding at a time: touch handlers when touch is configured, mouse handlers
 * otherwise. At most one slide-in and one slide-out operation exist at once, and both are cleared
 * when a gesture ends.
 */
namespace Alsaren.Presentation.Controls.Commons
{
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Models.Base.Utilities;
    using Alsaren.Services.StorageVolumeService.Utilities;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Alsaren.Infrastructure.Interfaces;

    public class AlsarenWindow : UserControl, IWindow
    {
        #region static methods

        /// <summary>
        /// (0,0) doubles as the "no press recorded" marker for the root swipe, so a press landing
        /// exactly on the root's origin is treated as no press.
        /// </summary>
        private static readonly Point EmptyPoint = new Point(0, 0);

        /// <summary>
        /// For debug, in case there is no touch screen.
        /// </summary>
        private static bool DebugUseMouse
        {
            // True when there is no secondary monitor or touch is disabled. Every slide handler
            // below checks this, so either the mouse handlers or the touch handlers run, never
            // both.
            get { return MonitorConfiguration.SecondaryMonitor == null || !MonitorConfiguration.IsEnableTouch; }
        }
        #endregion

        private UIElement _root;
        /// <summary>
        /// Minimum rightward travel in root coordinates that a swipe must exceed before it cancels
        /// the window; it is set only by SetSlideRoot.
        /// </summary>
        private int _sensitivity;
        /// <summary>
        /// Set on a left-button press over the root and reset to EmptyPoint on release, so each
        /// press is judged at most once.
        /// </summary>
        private Point _pressedPoint;

        /// <summary>
        /// Defaults to true from the constructor; subclasses may turn it off through the protected
        /// setter.
        /// </summary>
        public bool CanBeClosedOnUnfreezed { get; protected set; }

        /// <summary>
        /// 每个Window是否可以缓存（使用缓存可以提高效率）
        /// </summary>
        public bool IsCacheable { get; protected set; }

        public PanelViewModeEnum PanelMode { get; protected set; }

        public ModalUiViewModel ViewModel
        {
            get
            {
                // Null whenever the DataContext is not a ModalUiViewModel, so callers must check
                // before using Cancel.
                return DataContext as ModalUiViewModel;
            }
        }

        public AlsarenWindow()
        {
            Logger.WriteLineVerbose("AlsarenWindow: type:{0} created", GetType().Name);
            // With no slide panel set, every slide handler returns early until a subclass calls
            // SetSlidePanel.
            this.SetSlidePanel(null);
            this.RenderTransform = new TranslateTransform();
            this.CanBeClosedOnUnfreezed = true;
        }

        /// <summary>
        /// Only logs finalization alongside the creation log in the constructor; it releases
        /// nothing.
        /// </summary>
        ~AlsarenWindow()
        {
            Logger.WriteLineVerbose("AlsarenWindow: type:{0} destructor", GetType().Name);
        }

        #region methods

        protected void SetSlideRoot(UIElement root)
        {
            // A rightward swipe on the root cancels the window. A non-numeric sensitivity setting
            // makes int.Parse throw.
            _root = root;
            _root.PreviewMouseLeftButtonDown += OnRootOnPreviewMouseLeftButtonDown;
            _root.PreviewMouseLeftButtonUp += OnRootOnPreviewMouseLeftButtonUp;
            _sensitivity = int.Parse(ResourceManager.AppSettings("UIAnimation", "slideSensitivity", "50"));
        }

        #endregion

        #region IWindow

        /// <summary>
        /// Explicit implementation that forwards IWindow subscribers to the inherited
        /// FrameworkElement DataContextChanged event.
        /// </summary>
        event DependencyPropertyChangedEventHandler IWindow.DataContextChanged
        {
            add { DataContextChanged += value; }
            remove { DataContextChanged -= value; }
        }

        /// <summary>
        /// Empty in the base class; subclasses override it to build their own view model from the
        /// given data.
        /// </summary>
        public virtual void GenerateViewModel(object dataContext)
        {
        }

        private void OnRootOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release with no recorded press, for example when the press happened before
            // SetSlideRoot, is ignored.
            if (_pressedPoint == EmptyPoint)
            {
                return;
            }

            var point = e.GetPosition(_root);
            double offsetX = point.X - _pressedPoint.X;
            double offsetY = point.Y - _pressedPoint.Y;
            // Cleared before the threshold checks so that a rejected swipe does not carry its
            // start point into the next release.
            _pressedPoint = EmptyPoint;

            // With the default sensitivity of 50, a press at (10,100) and a release at (80,120)
            // give offsetX 70, which passes; leftward or short drags stop here.
            if (offsetX <= _sensitivity)
            {
                return;
            }

            // Rejects mostly vertical drags: the same press released at (80,200) gives offsetX 70
            // against offsetY 100 and is ignored.
            if (Math.Abs(offsetX) < Math.Abs(offsetY))
            {
                return;
            }

            if (ViewModel != null && ViewModel.Cancel != null)
            {
                ViewModel.Cancel.Execute(null);
            }
            // The release is marked handled once it qualifies as a swipe, even when there is no
            // view model or Cancel command to run.
            e.Handled = true;
        }

        private void OnRootOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPoint = e.GetPosition(_root);
        }

        /// <summary>
        /// Public entry point that IWindow callers invoke after showing the window; subclasses hook
        /// in through OnAfterWindowShow.
        /// </summary>
        public void AfterWindowShow()
        {
            OnAfterWindowShow();
        }

        protected virtual void OnAfterWindowShow()
        {
        }
        #endregion

        #region Slide In / Out
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);

            // A touch press only starts tracking; it is never marked handled, so child controls
            // still see the press.
            if (_slidePanel != null && !DebugUseMouse)
            { 
                OnStartSlideIn(e.GetTouchPoint(this).Position);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // Only the left button starts a slide in mouse mode, which matches the left-button
            // checks in the move and release handlers.
            if (_slidePanel != null && DebugUseMouse && e.ChangedButton == MouseButton.Left)
            {
                OnStartSlideIn(e.MouseDevice.GetPosition(this));
            }
        }

        protected override void OnPreviewTouchMove(TouchEventArgs e)
        {
            base.OnPreviewTouchMove(e);

            if (_slidePanel != null && !DebugUseMouse)
            {
                // Capture and Handled are applied only once the drag has passed the start
                // tolerance, so short taps still reach child controls.
                if (OnSlideMove(e.GetTouchPoint(this).Position))
                {
                    e.TouchDevice.Capture(this);
                    e.Handled = true;
                }
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (_slidePanel != null && DebugUseMouse && e.LeftButton == MouseButtonState.Pressed)
            {
                if (OnSlideMove(e.MouseDevice.GetPosition(this)))
                {
                    e.MouseDevice.Capture(this);
                    // For mouse events promoted from touch, the stylus device is captured as well
                    // so the rest of the gesture stays with this window.
                    if (TouchExtensions.IsTouchPromotedMouseEvent(e))
                    {
                        e.StylusDevice.Capture(this);
                    }
                    e.Handled = true;
                }
            }
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            base.OnPreviewTouchUp(e);

            if (_slidePanel != null && !DebugUseMouse)
            {
                // The release is handled only when a started slide sent its final event; touch
                // captures are released either way.
                if (OnSlideComplete())
                {
                    e.Handled = true;
                }
                this.ReleaseAllTouchCaptures();
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            if (_slidePanel != null && DebugUseMouse && e.ChangedButton == MouseButton.Left)
            {
                if (OnSlideComplete())
                {
                    e.Handled = true;
                }
                this.ReleaseMouseCapture();
                if (TouchExtensions.IsTouchPromotedMouseEvent(e))
                {
                    this.ReleaseAllTouchCaptures();
                }
            }
        }

        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);

            if (_slidePanel != null && !DebugUseMouse)
            {
                // Leaving the window drops any gesture without sending a final Completed or Cancel
                // event to the panel.
                OnSlideCancel();
                this.ReleaseAllTouchCaptures();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (_slidePanel != null && DebugUseMouse)
            {
                OnSlideCancel();
                this.ReleaseMouseCapture();
                if (TouchExtensions.IsTouchPromotedMouseEvent(e))
                {
                    this.ReleaseAllTouchCaptures();
                }
            }
        }

        /// <summary>
        /// Tracks one drag gesture against a fixed panel size. A slide-in operation uses the normal
        /// direction and a slide-out one is built with isInvert true, which reverses which movement
        /// counts as starting and as continuing the slide.
        /// </summary>
        private class SlideOperation
        {
            private readonly Size _panelSize;
            /// <summary>
            /// When true, the drag must move back toward the panel's edge instead of away from it.
            /// </summary>
            private readonly bool _isInvert;

            /// <summary>
            /// Becomes true once the drag passes SlideOffsetTolerance in the expected direction and
            /// never goes back to false.
            /// </summary>
            public bool IsSlideStart { get; private set; }

            public Point StartPoint { get; set; }
            public SlideInPosition SlideInPosition { get; set; }
            public double Offset { get; private set; }

            public SlideOrientation SlideOrientation { get; private set; }

            public SlideOperation(Size panelSize, bool isInvert = false)
            {
                _panelSize = panelSize;
                _isInvert = isInvert;
                IsSlideStart = false;
            }

            /// <summary>
            /// Width in pixels of the edge bands where a slide-in may begin; SlideOffsetTolerance
            /// is the travel needed before a slide counts as started.
            /// </summary>
            private static double SlideInROITolerance = 130;
            private static double SlideOffsetTolerance = 10;

            /// <summary>
            /// 根据点击的点确定接下的操作，是否是滑动
            /// </summary>
            /// <param name="point"></param>
            public void ParseSlideInPosition(Point point)
            {
                // Edges are tested in the order left, right, top, bottom, so a press at (50,50) in
                // a corner counts as Left. On a 1000-wide panel, a press at X 900 is at least 870
                // and counts as Right.
                if (point.X <= SlideInROITolerance)
                {
                    SlideInPosition = SlideInPosition.Left;
                    StartPoint = point;
                }
                else if (point.X >= _panelSize.Width - SlideInROITolerance)
                {
                    SlideInPosition = SlideInPosition.Right;
                    StartPoint = point;
                }
                else if (point.Y <= SlideInROITolerance)
                {
                    SlideInPosition = SlideInPosition.Top;
                    StartPoint = point;
                }
                else if (point.Y >= _panelSize.Height - SlideInROITolerance)
                {
                    SlideInPosition = SlideInPosition.Bottom;
                    StartPoint = point;
                }
                else
                {
                    // A press outside every edge band gets None. UpdateSlideOffset has no case for
                    // None, so such a gesture never starts.
                    SlideInPosition = SlideInPosition.None;
                    StartPoint = new Point();
                }
            }

            /// <summary>
            /// Offset is measured inward from the gesture's edge, so it is positive as the pointer
            /// moves away from that edge. From a Left start at X 20, a point at X 35 gives offset
            /// 15, which passes the tolerance of 10 and starts the slide.
            /// </summary>
            public void UpdateSlideOffset(Point point)
            {
                double offset = 0;
                switch (SlideInPosition)
                {
                    case SlideInPosition.Top:
                        offset = point.Y - StartPoint.Y;
                        if (_isInvert)
                        {
                            if (point.Y < StartPoint.Y - SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        else
                        {
                            if (point.Y > StartPoint.Y + SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        break;
                    case SlideInPosition.Left:
                        offset = point.X - StartPoint.X;
                        if (_isInvert)
                        {
                            if (point.X < StartPoint.X - SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        else
                        {
                            if (point.X > StartPoint.X + SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        break;
                    case SlideInPosition.Right:
                        offset = StartPoint.X - point.X;
                        if (_isInvert)
                        {
                            if (point.X > StartPoint.X + SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        else
                        {
                            if (point.X < StartPoint.X - SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        break;
                    case SlideInPosition.Bottom:
                        offset = StartPoint.Y - point.Y;
                        if (_isInvert)
                        {
                            if (point.Y > StartPoint.Y + SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        else
                        {
                            if (point.Y < StartPoint.Y - SlideOffsetTolerance)
                            {
                                IsSlideStart = true;
                            }
                        }
                        break;
                }

                if (IsSlideStart)
                {
                    // Orientation compares the new offset with the previous one. For slide-in a
                    // growing offset means In. For an inverted slide-out a shrinking one does:
                    // from X 500, a move to 480 gives -20 against the earlier 0, which is In.
                    if (NumericTools.AlmostNotLessThan(offset, Offset))
                    {
                        SlideOrientation = _isInvert ? SlideOrientation.Out : SlideOrientation.In;
                    }
                    else
                    {
                        SlideOrientation = _isInvert ? SlideOrientation.In : SlideOrientation.Out;
                    }
                    // Offset is stored only after the slide has started. Until then it stays 0,
                    // which is the value sent with the Starting event.
                    Offset = offset;
                }
            }

            /// <summary>
            /// 滑动完成
            /// </summary>
            /// <returns>
            /// SlideAction.Completed - SlideCompleted
            /// SlideAction.Cancel - SlideCanceled
            /// </returns>
            public SlideAction CompleteSlide()
            {
                // A gesture whose last move reversed direction, or that never passed the
                // tolerance, resets Offset to 0 and reports Cancel.
                if (SlideOrientation == SlideOrientation.Out || !IsSlideStart)
                {
                    Offset = 0;
                    return SlideAction.Cancel;
                }

                // On completion Offset jumps to the full panel size along the slide axis; a Left
                // slide on a 1920x1080 window reports 1920.
                switch (SlideInPosition)
                {
                    case SlideInPosition.Top:
                    case SlideInPosition.Bottom:
                        Offset = _panelSize.Height;
                        break;
                    case SlideInPosition.Left:
                    case SlideInPosition.Right:
                        Offset = _panelSize.Width;
                        break;
                }
                return SlideAction.Completed;
            }
        }

        /// <summary>
        /// At most one of each exists. OnStartSlideIn creates them, and OnSlideComplete and
        /// OnSlideCancel set both back to null.
        /// </summary>
        private SlideOperation _slideInOperation;
        private SlideOperation _slideOutOperation;

        /// <summary>
        /// Null turns off every slide handler; it is set only through SetSlidePanel.
        /// </summary>
        private ISlidePanel _slidePanel;

        protected void SetSlidePanel(ISlidePanel slidePanel)
        {
            _slidePanel = slidePanel;
        }
        
        private bool OnStartSlideIn(Point point)
        {
            // While the panel is not fully shown, a press may start a slide-in. Once it is shown,
            // a press may start a slide-out instead.
            if (!_slidePanel.IsShowCompleted && _slideInOperation == null)
            {
                // The window's current ActualWidth and ActualHeight fix the edge bands for this
                // whole gesture.
                _slideInOperation = new SlideOperation(new Size(ActualWidth, ActualHeight));
                _slideInOperation.ParseSlideInPosition(point);
                var eventArgs = new SlideEventArgs(_slideInOperation.SlideInPosition, _slideInOperation.Offset, SlideAction.Starting);
                OnSlideIn(eventArgs);
                if (eventArgs.Cancel)
                {
                    _slideInOperation = null;
                }
            }
            else if (_slideOutOperation == null && _slidePanel.IsShowCompleted)
            {
                // A slide-out may begin anywhere in the window: its start point is the raw press,
                // and its edge is taken from the panel's current Position instead of from
                // ParseSlideInPosition.
                _slideOutOperation = new SlideOperation(new Size(ActualWidth, ActualHeight), true);
                _slideOutOperation.StartPoint = point;
                _slideOutOperation.SlideInPosition = _slidePanel.Position;
                var eventArgs = new SlideEventArgs(_slideOutOperation.SlideInPosition, _slideOutOperation.Offset, SlideAction.Starting);
                OnSlideOut(eventArgs);
                // A panel handler that sets Cancel on the Starting event discards the operation,
                // so later moves for this press are ignored.
                if (eventArgs.Cancel)
                {
                    _slideOutOperation = null;
                }
            }
            // Always returns false; the press handlers ignore the result.
            return false;
        }

        private bool OnSlideMove(Point point)
        {
            // The slide-in operation takes priority; the slide-out one is checked only when there
            // is no slide-in.
            if (_slideInOperation != null)
            {
                var wasSlideStart = _slideInOperation.IsSlideStart;
                _slideInOperation.UpdateSlideOffset(point);
                if (_slideInOperation.IsSlideStart)
                {
                    // The first move past the tolerance sends Start, and after that Move.
                    OnSlideIn(new SlideEventArgs(_slideInOperation.SlideInPosition, _slideInOperation.Offset, wasSlideStart != _slideInOperation.IsSlideStart ? SlideAction.Start : SlideAction.Move));
                    return true;
                }
            }
            else if (_slideOutOperation != null)
            {
                var wasSlideStart = _slideOutOperation.IsSlideStart;
                _slideOutOperation.UpdateSlideOffset(point);
                if (_slideOutOperation.IsSlideStart)
                {
                    OnSlideOut(new SlideEventArgs(_slideOutOperation.SlideInPosition, _slideOutOperation.Offset, wasSlideStart != _slideOutOperation.IsSlideStart ? SlideAction.Start : SlideAction.Move));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the final Completed or Cancel event for whichever operation had started, then
        /// clears both operations in every case. It returns true only when an event was sent.
        /// </summary>
        private bool OnSlideComplete()
        {
            var completed = false;
            if (_slideInOperation != null && _slideInOperation.IsSlideStart)
            {
                var slideAction = _slideInOperation.CompleteSlide();
                OnSlideIn(new SlideEventArgs(_slideInOperation.SlideInPosition, _slideInOperation.Offset, slideAction));
                completed = true;
            }
            else if (_slideOutOperation != null && _slideOutOperation.IsSlideStart)
            {
                var slideAction = _slideOutOperation.CompleteSlide();
                OnSlideOut(new SlideEventArgs(_slideOutOperation.SlideInPosition, _slideOutOperation.Offset, slideAction));
                completed = true;
            }
            _slideInOperation = null;
            _slideOutOperation = null;

            return completed;
        }

        /// <summary>
        /// Unlike OnSlideComplete, this clears the operations without telling the panel.
        /// </summary>
        private void OnSlideCancel()
        {
            _slideInOperation = null;
            _slideOutOperation = null;
        }

        /// <summary>
        /// Virtual so subclasses can intercept slide events; the base version forwards them to the
        /// panel when one is set.
        /// </summary>
        protected virtual void OnSlideIn(SlideEventArgs e)
        {
            if (_slidePanel != null)
            {
                _slidePanel.OnSlideIn(e);
            }
        }

        protected virtual void OnSlideOut(SlideEventArgs e)
        {
            if (_slidePanel != null)
            {
                _slidePanel.OnSlideOut(e);
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries one step of a slide to the ISlidePanel: the edge, the current inward offset, and
    /// whether the step is Starting, Start, Move, Completed or Cancel.
    /// </summary>
    public class SlideEventArgs : EventArgs
    {
        public SlideInPosition SlideInPosition { get; private set; }
        public double Offset { get; private set; }
        public SlideAction SlideAction { get; private set; }
        /// <summary>
        /// Read back only after a Starting event, where setting it discards the new operation.
        /// </summary>
        public bool Cancel { get; set; }

        public SlideEventArgs(SlideInPosition slideInPosition, double offset, SlideAction slideAction)
        {
            SlideInPosition = slideInPosition;
            Offset = offset;
            this.SlideAction = slideAction;
        }
    }
}
