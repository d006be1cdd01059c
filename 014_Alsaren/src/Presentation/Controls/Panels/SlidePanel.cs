/*
 * Hosts a row of child elements where only one is on screen at a time, and a horizontal drag moves
 * to the previous or next child. Each child is arranged one panel width to the right, and its
 * TranslateTransform X of 0, minus the width, or minus twice the width places it off the right, in
 * view, or off the left. Mouse preview events go to the panning adapter, which turns drags into
 * SlideOffset calls and, on release, into OnPanningCompleted. That method decides whether the
 * neighbour takes over and hands the motion to the animation adapter. BringInToView and
 * ResetChildren drive the same animation adapter directly, and its completion handler parks the
 * outgoing element and clears NextRenderElement.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Controls.Panels
{
    /// <summary>
    ///     滑动面板
    ///     请先指定 <see langword="Panel.Children" />。
    ///     再通过 <see langword="SlidePanel.BringInToView" /> 指定 <see langword="SlidePanel.RenderedElement" />。
    ///     <see langword="SlidePanel.RenderedElement" /> 只能是子元素
    /// </summary>
    public class SlidePanel : Panel
    {
        /// <summary>
        /// Minimum horizontal travel, default 20, before a press turns into a pan; smaller moves
        /// leave the children untouched.
        /// </summary>
        public static readonly DependencyProperty PanningSensitivityProperty =
            DependencyProperty.Register("PanningSensitivity", typeof(int),
                                        typeof(SlidePanel),
                                        new FrameworkPropertyMetadata(GetPanningSensitivity()));

        /// <summary>
        /// Drag duration limit in milliseconds, default 200: a pan released sooner than this after
        /// it began switches to the neighbour even when the distance is short.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustIntervalProperty =
            DependencyProperty.Register("AutoAdjustInterval", typeof(int),
                                        typeof(SlidePanel),
                                        new FrameworkPropertyMetadata(GetAutoAdjustInterval()));

        /// <summary>
        /// Fraction of ActualWidth, default 0.3, that a pan must exceed to switch to the neighbour;
        /// with a panel 400 wide that means more than 120.
        /// </summary>
        public static readonly DependencyProperty AutoAdjustSensitivityProperty =
            DependencyProperty.Register("AutoAdjustSensitivity", typeof(double),
                                        typeof(SlidePanel), new FrameworkPropertyMetadata(
                                                                GetAutoAdjustSensitivity()));

        private readonly SlideAnimationAdapter _slideAnimationAdapter;
        private readonly SlidePanningAdapter _slidePanningAdapter;
        /// <summary>
        /// Neighbour currently being dragged or animated in; the animation adapter sets it back to
        /// null once a slide completes.
        /// </summary>
        private UIElement _nextRenderElement;
        private UIElement _renderedElement;

        public SlidePanel()
        {
            // Slides last 0.3 seconds, with 40 percent of that time accelerating and 40 percent
            // decelerating.
            _slideAnimationAdapter = new SlideAnimationAdapter(this, 0.3, 0.4, 0.4);
            // Completed drags are routed back to OnPanningCompleted.
            _slidePanningAdapter = new SlidePanningAdapter(this, OnPanningCompleted);
        }

        public UIElement RenderedElement
        {
            get { return _renderedElement; }
            // Raises RenderElementChanged only when the value actually changes, so assigning the
            // same element again is silent.
            private set
            {
                if (!Equals(_renderedElement, value))
                {
                    _renderedElement = value;
                    OnRenderElementChanged();
                }
            }
        }

        private UIElement NextRenderElement
        {
            get { return _nextRenderElement; }
            set
            {
                if (!Equals(_nextRenderElement, value))
                {
                    if (_nextRenderElement != null)
                    {
                        // Removing the animation on the neighbour being replaced and parking it off
                        // the right edge at 0, so an interrupted drag does not leave a stale
                        // neighbour stuck partly in view.
                        _nextRenderElement.RenderTransform.BeginAnimation(TranslateTransform.XProperty, null);
                        // After a completed switch the neighbour has already become
                        // RenderedElement, so clearing NextRenderElement must not move it; this
                        // check keeps it at its in-view position instead of parking it at 0.
                        if (!Equals(_nextRenderElement, _renderedElement))
                        {
                            _nextRenderElement.RenderTransform.SetValue(TranslateTransform.XProperty, 0.0);
                        }
                    }
                    _nextRenderElement = value;
                }
            }
        }

        public int PanningSensitivity
        {
            get { return (int)GetValue(PanningSensitivityProperty); }
            set { SetValue(PanningSensitivityProperty, value); }
        }

        public int AutoAdjustInterval
        {
            get { return (int)GetValue(AutoAdjustIntervalProperty); }
            set { SetValue(AutoAdjustIntervalProperty, value); }
        }

        public double AutoAdjustSensitivity
        {
            get { return (double)GetValue(AutoAdjustSensitivityProperty); }
            set { SetValue(AutoAdjustSensitivityProperty, value); }
        }

        /// <summary>
        /// Raised as soon as a switch is decided, before its animation finishes.
        /// </summary>
        public event EventHandler RenderElementChanged;

        /// <summary>
        /// Replaces all children: it stops running X animations on the old ones, clears the
        /// rendered and neighbour state, adds each non-null item once in enumeration order, and
        /// shows the first child; a null sequence throws.
        /// </summary>
        public void ResetChildren(IEnumerable<UIElement> childItems)
        {
            if (childItems == null)
                throw new ArgumentNullException("subPanelGroups");

            foreach (UIElement element in Children)
            {
                if (element != null && element.RenderTransform is TranslateTransform)
                {
                    element.RenderTransform.BeginAnimation(TranslateTransform.XProperty, null);
                }
            }
            Children.Clear();

            // RenderedElement is cleared before the children are added so that BringInToView below
            // takes its no-animation path; this raises RenderElementChanged if an element was
            // shown.
            RenderedElement = null;
            NextRenderElement = null;

            foreach (var item in childItems)
            {
                // Skips nulls and duplicates, because a visual can be a child of the panel only
                // once.
                if (item != null && !Children.Contains(item))
                {
                    Children.Add(item);
                }
            }
            if (Children.Count > 0)
            {
                BringInToView(Children[0]);
            }
        }

        /// <summary>
        /// Each child gets the full final size, shifted right by the width. Because that shift
        /// follows the current width, a parked child at X 0 stays off-screen after a resize without
        /// being touched.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var rect = new Rect(finalSize);
            rect.Offset(finalSize.Width, 0);

            foreach (UIElement item in Children)
            {
                if (item != null)
                {
                    item.Arrange(rect);
                }
            }
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Only the rendered element's X depends on the width, so only it is set to minus the new
        /// width. This also corrects the first element when BringInToView ran while ActualWidth was
        /// still 0.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (sizeInfo.WidthChanged && RenderedElement != null)
            {
                var transform = RenderedElement.RenderTransform as TranslateTransform;
                if (transform != null)
                {
                    transform.SetValue(TranslateTransform.XProperty, -sizeInfo.NewSize.Width);
                }
            }
        }

        /// <summary>
        /// Each child is measured with the full available size, and the panel asks for exactly that
        /// size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement item in Children)
            {
                if (item != null)
                {
                    item.Measure(availableSize);
                }
            }
            return availableSize;
        }

        /// <summary>
        /// Decides the outcome of a released drag. With ActualWidth 400 and the defaults, an offset
        /// of 150 after 500 ms exceeds 120, so the next child switches in with Forward. An offset
        /// of 80 after 500 ms does not, so the direction is Back: the next child returns right and
        /// the current one returns to view. The same 80 reached in 150 ms switches because it beat
        /// 200 ms.
        /// </summary>
        private void OnPanningCompleted(double offset, TimeSpan timeSpan)
        {
            NextRenderElement = GetNewElement(offset);

            // With no neighbour in the drag direction there is no switch, whatever the distance or
            // speed.
            var needAutoAdjust = NextRenderElement != null
                                 &&
                                 (Math.Abs(offset) > AutoAdjustSensitivity * ActualWidth
                                  || timeSpan.TotalMilliseconds < AutoAdjustInterval);

            // A negative offset drags the previous child in from the left, so a switch there moves
            // Back and a cancel sends that child Forward, off the left; positive offsets are the
            // mirror case.
            var dire = offset < 0
                           ? needAutoAdjust
                                 ? SlideDirection.Back
                                 : SlideDirection.Forward
                           : needAutoAdjust
                                 ? SlideDirection.Forward
                                 : SlideDirection.Back;

            _slideAnimationAdapter.Adjust(RenderedElement, NextRenderElement, dire, needAutoAdjust);
            // RenderedElement changes at once, so RenderElementChanged fires while the animation
            // is still running.
            if (needAutoAdjust)
            {
                RenderedElement = NextRenderElement;
            }
        }

        /// <summary>
        /// With no rendered element the index stays 0 and the first child is returned; when the
        /// first child is rendered, index -1 yields null.
        /// </summary>
        private UIElement GetPreElement()
        {
            var index = 0;
            if (_renderedElement != null)
            {
                index = Children.IndexOf(_renderedElement);
                index -= 1;
            }
            return (index >= 0 && index < Children.Count) ? Children[index] : null;
        }

        /// <summary>
        /// Same as GetPreElement but one step forward; when the last child is rendered the result
        /// is null.
        /// </summary>
        private UIElement GetNextElement()
        {
            var index = 0;
            if (_renderedElement != null)
            {
                index = Children.IndexOf(_renderedElement);
                index += 1;
            }

            return (index >= 0 && index < Children.Count) ? Children[index] : null;
        }

        /// <summary>
        /// Called on every drag move with the current offset: it picks the neighbour again for the
        /// offset's sign and sets both positions directly, without animation.
        /// </summary>
        internal void SlideOffset(double offset)
        {
            NextRenderElement = GetNewElement(offset);
            _slideAnimationAdapter.Slide(_renderedElement, NextRenderElement, offset);
        }

        /// <summary>
        /// A negative offset means the pointer moved right, so the previous child is exposed; an
        /// offset of zero counts as forward.
        /// </summary>
        private UIElement GetNewElement(double offset)
        {
            return offset < 0 ? GetPreElement() : GetNextElement();
        }

        private void OnRenderElementChanged()
        {
            // The delegate is copied before the null test so the handler list cannot change
            // between the check and the call.
            var handler = RenderElementChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #region Default Values

        /// <summary>
        /// Defaults read by the property metadata above.
        /// </summary>
        private static int GetPanningSensitivity()
        {
            return 20;
        }

        private static int GetAutoAdjustInterval()
        {
            return 200;
        }

        private static double GetAutoAdjustSensitivity()
        {
            return 0.3;
        }

        #endregion Default Values

        #region Mouse And Panning

        /// <summary>
        /// Preview overrides let the panel see presses, moves and releases before child elements
        /// handle them, so a drag that starts over a child still pans.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            _slidePanningAdapter.OnPreviewInputDown(e);
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            _slidePanningAdapter.OnPreviewMouseMove(e);
            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            _slidePanningAdapter.OnPreviewMouseUp(e);
            base.OnPreviewMouseUp(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            _slidePanningAdapter.OnMouseLeave(e);
            base.OnMouseLeave(e);
        }

        #endregion Mouse And Panning

        /// <summary>
        /// Shows targetElement, ignoring null, non-children and the element already shown. With
        /// nothing shown yet, the target is placed in view directly; otherwise the two elements
        /// animate toward the side given by their order in Children.
        /// </summary>
        public void BringInToView(UIElement targetElement)
        {
            if (targetElement == null || !Children.Contains(targetElement))
            {
                return;
            }
            if (Equals(targetElement, RenderedElement))
            {
                return;
            }
            if (RenderedElement == null)
            {
                // A TranslateTransform is required because every position is expressed as its X.
                if (targetElement.RenderTransform as TranslateTransform == null)
                {
                    var tempOffSetTransform = new TranslateTransform();
                    targetElement.RenderTransform = tempOffSetTransform;
                }
                (targetElement.RenderTransform as TranslateTransform).SetValue(TranslateTransform.XProperty,
                                                                               -ActualWidth);
            }
            else
            {
                // Going from index 2 to index 0 gives Back: the current child slides off the right
                // and the target enters from the left.
                var tempRenderedIndex = Children.IndexOf(RenderedElement);
                var tempTargetIndex = Children.IndexOf(targetElement);
                _slideAnimationAdapter.Slide(RenderedElement, targetElement,
                                             tempRenderedIndex > tempTargetIndex
                                                 ? SlideDirection.Back
                                                 : SlideDirection.Forward);
            }
            RenderedElement = targetElement;
        }

        /// <summary>
        /// Tracks one press at a time and turns pointer motion into live offsets and a single
        /// completion call.
        /// </summary>
        private class SlidePanningAdapter
        {
            private readonly Action<double, TimeSpan> _panningCompletedCallback;
            private readonly SlidePanel _slidePanel;
            private PanningInfo _panningInfo;

            public SlidePanningAdapter(SlidePanel thunk, Action<double, TimeSpan> completedCallback = null)
            {
                _slidePanel = thunk;
                _panningCompletedCallback = completedCallback;
            }

            public void OnPreviewInputDown(InputEventArgs e)
            {
                // A press outside the panel's bounds records nothing, so the moves that follow are
                // ignored.
                var position = VisualHelper.GetPosition(e.Device, _slidePanel);

                if (!IsWithinElementBounds(_slidePanel, position))
                {
                    return;
                }
                _panningInfo = new PanningInfo(position);
            }

            public void OnPreviewMouseMove(InputEventArgs e)
            {
                if (_panningInfo != null)
                {
                    var position = VisualHelper.GetPosition(e.Device, _slidePanel);
                    // Leaving the bounds ends the gesture: an active pan is finished at its last
                    // offset just as a release would finish it, and an unstarted press is dropped.
                    if (!IsWithinElementBounds(_slidePanel, position))
                    {
                        if (_panningInfo.IsPanning)
                        {
                            _slidePanel.SlideOffset(_panningInfo.Offset);
                            OnPanningCompleted(_panningInfo.Offset, DateTime.Now - _panningInfo.StartTime);
                        }
                        _panningInfo = null;
                        return;
                    }
                    // The offset is recomputed from the press point on each move, not accumulated.
                    _panningInfo.UpdatePosition(position);

                    if (_panningInfo.IsPanning)
                    {
                        _slidePanel.SlideOffset(_panningInfo.Offset);
                        return;
                    }
                    // The move that crosses the threshold only starts the pan; the children first
                    // follow the pointer on the next move.
                    _panningInfo.TryStartPanning(_slidePanel.PanningSensitivity);
                }
            }

            private void OnPanningCompleted(double offset, TimeSpan timeSpan)
            {
                if (_panningCompletedCallback != null)
                {
                    _panningCompletedCallback.Invoke(offset, timeSpan);
                }
            }

            public void OnPreviewMouseUp(InputEventArgs e)
            {
                if (_panningInfo != null)
                {
                    if (_panningInfo.IsPanning)
                    {
                        // Marking the preview handled also stops the matching bubbling mouse-up,
                        // so child elements do not treat the end of a drag as a normal release.
                        e.Handled = true;
                        OnPanningCompleted(_panningInfo.Offset, DateTime.Now - _panningInfo.StartTime);
                    }
                    _panningInfo = null;
                }
            }

            public void OnMouseLeave(InputEventArgs e)
            {
            }

            /// <summary>
            /// Uses strict comparisons, so a point exactly on any edge counts as outside.
            /// </summary>
            private static bool IsWithinElementBounds(FrameworkElement element, Point point)
            {
                if (element == null)
                {
                    throw new ArgumentNullException("element");
                }

                if (point.X > 0 && point.Y > 0 && point.X < element.ActualWidth && point.Y < element.ActualHeight)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Per-press state: the press point, the latest horizontal offset and the time panning
            /// began.
            /// </summary>
            private class PanningInfo
            {
                private readonly Point _panningStartPoint;
                private double _panningOffset;

                public PanningInfo(Point panningStartPoint)
                {
                    _panningStartPoint = panningStartPoint;
                }

                public bool IsPanning { get; private set; }

                public double Offset
                {
                    get { return _panningOffset; }
                }

                public DateTime StartTime { get; private set; }

                public void UpdatePosition(Point currentPosition)
                {
                    // Start minus current, so moving the pointer 50 left of the press gives +50
                    // and 50 right gives -50.
                    _panningOffset = (_panningStartPoint - currentPosition).X;
                }

                public void TryStartPanning(int sensitivity)
                {
                    if (IsPanning)
                    {
                        return;
                    }

                    // Once true it stays true for this press. StartTime is taken here, so the
                    // duration compared with AutoAdjustInterval runs from the threshold crossing,
                    // not from the press.
                    IsPanning = Math.Abs(_panningOffset) >= sensitivity;

                    if (IsPanning)
                    {
                        StartTime = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// One storyboard with two X animations is reused for every slide: the first animation
        /// moves the outgoing element, and the second brings an element to minus the width.
        /// </summary>
        private class SlideAnimationAdapter
        {
            private readonly double _animationDuration;
            private readonly DoubleAnimation _nextAnimation;
            private readonly DoubleAnimation _preAnimation;
            private readonly SlidePanel _slidePanel;
            private readonly Storyboard _storyboard;
            /// <summary>
            /// Records which element left and which arrived, for the completion handler; each new
            /// slide replaces it.
            /// </summary>
            private AnimationDoneToken _animationDoneToken;

            public SlideAnimationAdapter(SlidePanel panel, double animationDuration = 0.3,
                                         double accelerationRatio = 0.4, double decelerationRatio = 0.4)
            {
                _slidePanel = panel;
                _animationDuration = animationDuration;

                _storyboard = new Storyboard
                                  {
                                      AccelerationRatio = accelerationRatio,
                                      DecelerationRatio = decelerationRatio
                                  };
                // The property path is set on the storyboard, so both child animations drive the
                // TranslateTransform X of whatever element they target.
                Storyboard.SetTargetProperty(_storyboard,
                                             new PropertyPath("RenderTransform.(TranslateTransform.X)"));

                _preAnimation = new DoubleAnimation
                                    {
                                        Duration = new Duration(TimeSpan.FromSeconds(_animationDuration))
                                    };
                _nextAnimation = new DoubleAnimation
                                     {
                                         Duration = new Duration(TimeSpan.FromSeconds(_animationDuration))
                                     };
                _storyboard.Children.Add(_preAnimation);
                _storyboard.Children.Add(_nextAnimation);
                _storyboard.Completed += OnSlideCompleted;
            }

            /// <summary>
            /// Finished animations keep holding their end value, which would override the direct
            /// SetValue calls made during later drags. So the animations are removed and the same
            /// positions are written as base values, with the outgoing element parked at 0, off the
            /// right edge.
            /// </summary>
            private void OnSlideCompleted(object sender, EventArgs e)
            {
                if (_animationDoneToken != null)
                {
                    if (_animationDoneToken.OldUi != null)
                    {
                        _animationDoneToken.OldUi.RenderTransform.BeginAnimation(TranslateTransform.XProperty, null);
                        _animationDoneToken.OldUi.RenderTransform.SetValue(TranslateTransform.XProperty, 0.0);
                    }
                    if (_animationDoneToken.NewUi != null)
                    {
                        // The base value is written before the animation is removed, so the
                        // arriving element never falls back to an old position.
                        _animationDoneToken.NewUi.RenderTransform.SetValue(TranslateTransform.XProperty,
                                                                           -_slidePanel.ActualWidth);
                        _animationDoneToken.NewUi.RenderTransform.BeginAnimation(TranslateTransform.XProperty, null);
                    }
                    _animationDoneToken = null;
                    // Relies on the NextRenderElement setter, which leaves the neighbour in place
                    // when it has become RenderedElement.
                    _slidePanel.NextRenderElement = null;
                }
            }

            /// <summary>
            /// Positions during a drag: width 400 and offset 100 put the current child at X -500,
            /// its left edge at -100, and the next child at X -100, its left edge at 300. An offset
            /// of -100 puts the previous child at X -700, its left edge at -300.
            /// </summary>
            public void Slide(UIElement currentElement, UIElement nextElement, double offset)
            {
                Slide(currentElement, offset, true);
                Slide(nextElement, offset, false);
            }

            private void Slide(UIElement element, double offset, bool isCurrent = false)
            {
                if (element != null)
                {
                    var width = _slidePanel.ActualWidth;
                    var transform = element.RenderTransform as TranslateTransform;
                    if (transform == null)
                    {
                        transform = new TranslateTransform();
                        element.RenderTransform = transform;
                    }

                    double val;

                    if (isCurrent)
                    {
                        val = -width - offset;
                    }
                    else
                    {
                        if (offset > 0)
                        {
                            val = -offset;
                        }
                        else
                        {
                            val = -2.0 * width - offset;
                        }
                    }
                    transform.SetValue(TranslateTransform.XProperty, val);
                }
            }

            /// <summary>
            /// Animates between fixed positions: Forward sends the current child from minus the
            /// width to minus twice the width and brings the next one in from 0. Back sends the
            /// current child to 0 and brings the next one from minus twice the width.
            /// </summary>
            public void Slide(UIElement currentElement, UIElement nextElement, SlideDirection direction)
            {
                var width = _slidePanel.ActualWidth;

                SetAnimationTarget(_preAnimation, currentElement);
                SetAnimationTarget(_nextAnimation, nextElement);

                double preTo = 0;
                double nextFrom = 0;
                switch (direction)
                {
                    case SlideDirection.Forward:
                        preTo = -2 * width;
                        nextFrom = 0;
                        break;

                    case SlideDirection.Back:
                        preTo = 0;
                        nextFrom = -2 * width;
                        break;
                }

                _preAnimation.From = (-1) * width;
                _preAnimation.To = preTo;

                _nextAnimation.From = nextFrom;
                _nextAnimation.To = (-1) * width;

                _animationDoneToken = new AnimationDoneToken(currentElement, nextElement);
                _storyboard.Begin(_slidePanel);
            }

            /// <summary>
            /// Finishes a drag from wherever it stopped, since From is null. When isAdjust is true,
            /// the current element leaves toward preTo and the neighbour comes to minus the width.
            /// Otherwise the roles swap: the neighbour retreats to preTo, the current element
            /// returns to minus the width, and the token records the neighbour as the element to
            /// park.
            /// </summary>
            public void Adjust(UIElement preElement, UIElement nextElement, SlideDirection direction, bool isAdjust)
            {
                var width = _slidePanel.ActualWidth;
                double preTo = 0;
                switch (direction)
                {
                    case SlideDirection.Forward:
                        preTo = -2 * width;
                        break;

                    case SlideDirection.Back:
                        preTo = 0;
                        break;
                }

                _preAnimation.From = null;
                _preAnimation.To = preTo;

                _nextAnimation.From = null;
                _nextAnimation.To = (-1) * width;

                if (isAdjust)
                {
                    SetAnimationTarget(_preAnimation, preElement);
                    SetAnimationTarget(_nextAnimation, nextElement);
                    _animationDoneToken = new AnimationDoneToken(preElement, nextElement);
                }
                else
                {
                    SetAnimationTarget(_preAnimation, nextElement);
                    SetAnimationTarget(_nextAnimation, preElement);
                    _animationDoneToken = new AnimationDoneToken(nextElement, preElement);
                }
                _storyboard.Begin(_slidePanel);
            }

            /// <summary>
            /// Gives the element a TranslateTransform if it lacks one, because the storyboard's
            /// property path needs it; a null element clears the animation's target.
            /// </summary>
            private static void SetAnimationTarget(DoubleAnimation animation, UIElement element)
            {
                if (element != null && animation != null)
                {
                    var translateTransform = element.RenderTransform as TranslateTransform;
                    if (translateTransform == null)
                    {
                        element.RenderTransform = new TranslateTransform();
                    }
                    Storyboard.SetTarget(animation, element);
                }
                else if (animation != null)
                {
                    Storyboard.SetTarget(animation, null);
                }
            }

            private class AnimationDoneToken
            {
                public AnimationDoneToken(UIElement oldUi, UIElement newUi)
                {
                    OldUi = oldUi;
                    NewUi = newUi;
                }

                public UIElement OldUi { get; private set; }
                public UIElement NewUi { get; private set; }
            }
        }
    }
}
