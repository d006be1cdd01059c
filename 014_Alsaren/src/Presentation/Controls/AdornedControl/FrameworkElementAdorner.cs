/*
 * Hosts one FrameworkElement as the only visual and logical child of an adorner on an
 * AdornedControl. The child is measured to its desired size, placed by its own alignments relative
 * to the adorned element, and pushed back inside the window. Unless StaysOpen is set, the child
 * takes subtree mouse capture when it appears. When that capture is lost to something outside the
 * child, the adorner sets IsAdornerVisible false on the adorned control. DisconnectChild undoes
 * every subscription and child link.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Controls.AdornedControl
{
    /// <summary>
    /// Inside keeps the child within the adorned element at the edge its alignment selects; Outside
    /// places it just past that edge.
    /// </summary>
    public enum AdornerPlacement
    {
        Inside,
        Outside
    }

    public class FrameworkElementAdorner : Adorner
    {
        private readonly FrameworkElement _child;
        private readonly AdornerPlacement _horizontalAdornerPlacement;
        private readonly double _offsetX;
        private readonly double _offsetY;
        private readonly AdornerPlacement _verticalAdornerPlacement;
        /// <summary>
        /// The top window's view model, kept only when the subscription below is made, so
        /// DisconnectChild can unsubscribe from it.
        /// </summary>
        private readonly ModalUiViewModel _topUiViewModel;
        /// <summary>
        /// False until OnStaysOpenPropertyChanged sets it; while false, losing capture closes the
        /// adorner.
        /// </summary>
        private bool _staysOpen;

        /// <summary>
        /// Exactly one child is reported, matching GetVisualChild, which ignores its index.
        /// </summary>
        protected override IEnumerator LogicalChildren { get { return new[] { _child }.GetEnumerator(); } }
        /// <summary>
        /// NaN means the position comes from alignment. A number fixes that coordinate in the
        /// adorned element's space and also stops Stretch from sizing the child to the adorned
        /// element.
        /// </summary>
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        protected override int VisualChildrenCount { get { return 1; } }

        public FrameworkElementAdorner(FrameworkElement adornerChildElement, AdornedControl adornedElement, AdornerPlacement horizontalAdornerPlacement, AdornerPlacement verticalAdornerPlacement, double offsetX, double offsetY)
            : base(adornedElement)
        {
            Validator.CheckArgumentNotNull(adornerChildElement, "adornerChildElement");

            _child = adornerChildElement;
            _child.IsVisibleChanged += OnAdornerElementVisibleChanged;
            _child.LostMouseCapture += OnAdornerElementLostMouseCapture;
            // Registered through Mouse as a preview handler, so it sees each press before the
            // child's own elements do.
            Mouse.AddPreviewMouseDownHandler(_child, OnAdornerElementPreviewMouseDown);
            PositionX = double.NaN;
            PositionY = double.NaN;
            _horizontalAdornerPlacement = horizontalAdornerPlacement;
            _verticalAdornerPlacement = verticalAdornerPlacement;
            _offsetX = offsetX;
            _offsetY = offsetY;
            // A resize of the adorned element triggers a new measure and arrange, so the placement
            // follows it.
            adornedElement.SizeChanged += OnAdornedElementSizeChanged;
            // Both links are needed for the child to render, receive input and take inherited
            // values from this adorner.
            AddLogicalChild(adornerChildElement);
            AddVisualChild(adornerChildElement);
            IWindow topUi = ServiceManager.Instance.GetService<IUiService>().Top;
            var topUiElement = topUi as UIElement;
            // The close-request subscription is made only when the top window is a UIElement
            // running on this adorner's dispatcher.
            if (topUi!=null && topUiElement!=null && Dispatcher==topUiElement.Dispatcher)
            {
                _topUiViewModel = topUi.ViewModel;
                if (_topUiViewModel!=null)
                {
                    _topUiViewModel.CloseViewRequested += OnViewCloseViewRequested;                    
                }
            }
            // Display mode makes the child's text use pixel-aligned layout metrics.
            TextOptions.SetTextFormattingMode(adornerChildElement,TextFormattingMode.Display);
        }
        internal void OnStaysOpenPropertyChanged(bool staysOpen)
        {
            // An unchanged value returns at once, so the initial call with false does nothing.
            if (_staysOpen == staysOpen) return;
            _staysOpen = staysOpen;
            // Capture is changed only while the child is visible; otherwise
            // OnAdornerElementVisibleChanged takes capture when the child appears.
            if (_child.IsVisible)
            {
                if (staysOpen)
                {
                    // Capture is released only if the child itself holds it, so another element's
                    // capture is left alone.
                    if (Mouse.Captured == _child)
                    {
                        Mouse.Capture(null);
                    }
                }
                else
                {
                    Mouse.Capture(_child,CaptureMode.SubTree);
                }
            }
        }

        private void OnViewCloseViewRequested(object sender, EventArgs e)
        {
            // Closes only adorners that stay open, and only when the adorned control allows
            // closing.
            if (_staysOpen && ((AdornedControl)AdornedElement).CanClose)
            {
                ((AdornedControl)AdornedElement).IsAdornerVisible = false;
            }
        }

        private void OnAdornerElementVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible takes capture; becoming hidden leaves capture as it is.
            if ((bool)e.NewValue && !_staysOpen)
            {
                Mouse.Capture(_child, CaptureMode.SubTree);

            }
        }

        private void OnAdornerElementPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Under subtree capture, presses anywhere still reach the child. InputHitTest returns
            // null when the point is outside every part of the child, so an outside press releases
            // capture. That raises LostMouseCapture, which closes an adorner that does not stay
            // open.
            IInputElement hitTestResult = _child.InputHitTest(e.GetPosition(_child));
            if (hitTestResult == null && Mouse.Captured == _child)
            {
                Mouse.Capture(null);
            }
        }

        private void OnAdornerElementLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (_staysOpen)
            {
                return;
            }
            bool shouldClose = false;
            var uiElement = (UIElement)e.Source;
            // Nothing happens when capture ended up on the child itself. Otherwise there are three
            // cases. If the child lost capture to null or to an element outside it, the adorner
            // closes. If a descendant lost its own capture and nothing else holds the mouse, the
            // child takes subtree capture back. If the source is anything else, the adorner
            // closes.
            if (Mouse.Captured != uiElement)
            {
                if (e.OriginalSource == uiElement)
                {
                    if (Mouse.Captured == null || !uiElement.IsAncestorOf((DependencyObject)Mouse.Captured))
                    {
                        shouldClose = true;
                    }
                }
                else if (uiElement.IsAncestorOf((DependencyObject)e.OriginalSource))
                {
                    if (Mouse.Captured == null)
                    {
                        Mouse.Capture(uiElement, CaptureMode.SubTree);
                        e.Handled = true;
                    }
                }
                else
                {
                    shouldClose = true;
                }
            }
            if (shouldClose)
            {
                ServiceManager.MainDispatcher.BeginInvoke(new Action(() => ((AdornedControl)AdornedElement).IsAdornerVisible = false)); //avoid inside click event handler crashing.
            }
        }


        private void OnAdornedElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateMeasure();
        }
        /// <summary>
        /// The child is measured against the full constraint and its desired size is reported
        /// unchanged.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }
        /// <summary>
        /// Example with the adorned element 200 wide, the child 50 wide and offset 10: Left Inside
        /// gives 10, Left Outside -40, Right Inside 160, Right Outside 210 and Center 85. Stretch
        /// leaves 0 and ignores the offset.
        /// </summary>
        private double DetermineX()
        {
            double newX = 0;
            var frameworkElement = (FrameworkElement)AdornedElement;
            switch (_child.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    if (_horizontalAdornerPlacement == AdornerPlacement.Outside)
                    {
                        newX = -_child.DesiredSize.Width + _offsetX;
                    }
                    else
                    {
                        newX = 0 + _offsetX;
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (_horizontalAdornerPlacement == AdornerPlacement.Outside)
                    {
                        newX = frameworkElement.ActualWidth + _offsetX;
                    }
                    else
                    {
                        newX = frameworkElement.ActualWidth - _child.DesiredSize.Width + _offsetX;
                    }
                    break;
                case HorizontalAlignment.Center:
                    newX = (frameworkElement.ActualWidth / 2) - (_child.DesiredSize.Width / 2) + _offsetX;
                    break;
                case HorizontalAlignment.Stretch:
                    break;
                default:
                    throw new InvalidOperationException("Unkonw HorizontalAlignment value.");
            }
            return newX;
        }
        /// <summary>
        /// Mirrors DetermineX with heights; Stretch likewise leaves 0 without the offset.
        /// </summary>
        private double DetermineY()
        {
            double newY = 0;
            var frameworkElement = (FrameworkElement)AdornedElement;
            switch (_child.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    if (_verticalAdornerPlacement == AdornerPlacement.Outside)
                    {
                        newY = -_child.DesiredSize.Height + _offsetY;
                    }
                    else
                    {
                        newY = 0 + _offsetY;
                    }
                    break;
                case VerticalAlignment.Bottom:
                    if (_verticalAdornerPlacement == AdornerPlacement.Outside)
                    {
                        newY = frameworkElement.ActualHeight + _offsetY;
                    }
                    else
                    {
                        newY = frameworkElement.ActualHeight - _child.DesiredSize.Height + _offsetY;
                    }
                    break;
                case VerticalAlignment.Center:
                    newY = (frameworkElement.ActualHeight / 2) - (_child.DesiredSize.Height / 2) + _offsetY;
                    break;
                case VerticalAlignment.Stretch:
                    break;
                default:
                    throw new InvalidOperationException("Unkonw VerticalAlignment value.");
            }
            return newY;
        }
        /// <summary>
        /// The child is stretched to the adorned element's width only when no fixed PositionX is
        /// set; otherwise it keeps its desired width.
        /// </summary>
        private double DetermineWidth()
        {
            if (Double.IsNaN(PositionX) && _child.HorizontalAlignment == HorizontalAlignment.Stretch)
                return ((FrameworkElement)AdornedElement).ActualWidth;
            return _child.DesiredSize.Width;
        }
        private double DetermineHeight()
        {
            if (Double.IsNaN(PositionY) && _child.VerticalAlignment == VerticalAlignment.Stretch)
                return ((FrameworkElement)AdornedElement).ActualHeight;
            return _child.DesiredSize.Height;
        }
        /// <summary>
        /// Works out the position in adorned-element coordinates and translates that point into the
        /// window. It then moves the child up by any overflow past the window's bottom, left by any
        /// overflow past its right, and right by any negative X. All three checks use the point
        /// translated before these shifts. Example: window 800 wide, point X 780, width 50 gives an
        /// overflow of 30, so newX moves 30 left.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double newX = PositionX;
            if (Double.IsNaN(newX))
                newX = DetermineX();
            double newY = PositionY;
            if (Double.IsNaN(newY))
                newY = DetermineY();

            double width = DetermineWidth();
            double height = DetermineHeight();

            Window window = Window.GetWindow(this);
            Point point = AdornedElement.TranslatePoint(new Point(newX, newY), window);
            double overflowHeight = point.Y + height - window.ActualHeight;
            if (overflowHeight > 0)
                newY -= overflowHeight;
            var overflowWidth = point.X + width - window.ActualWidth;
            if (overflowWidth > 0)
                newX -=overflowWidth;
            if (point.X < 0)
                newX -= point.X;
            _child.Arrange(new Rect(newX, newY, width, height));
            // The adorner itself keeps the size it was given; only the child is placed within it.
            return finalSize;
        }
        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        /// <summary>
        /// Must run when the adorner is removed. It drops the handlers, the close-request
        /// subscription and both child links, so the child can be hosted again.
        /// </summary>
        public void DisconnectChild()
        {
            _child.IsVisibleChanged -= OnAdornerElementVisibleChanged;
            _child.LostMouseCapture -= OnAdornerElementLostMouseCapture;
            Mouse.RemovePreviewMouseDownHandler(_child, OnAdornerElementPreviewMouseDown);
            if (_topUiViewModel!=null)
            {
                _topUiViewModel.CloseViewRequested -= OnViewCloseViewRequested;
            }
            RemoveLogicalChild(_child);
            RemoveVisualChild(_child);
        }
    }
}
