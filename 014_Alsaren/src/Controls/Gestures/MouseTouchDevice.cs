// Written for the build: the touch screen's mouse support (the views name Alsaren.Controls.Gestures and nothing
// declared it). A registered element takes the left mouse button as a touch: press, drag and release raise the
// touch events the touch-panel views handle, so they can be worked with a mouse.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Alsaren.Controls.Gestures
{
    public class MouseTouchDevice : TouchDevice
    {
        private static MouseTouchDevice _device;
        private Point _position;
        private TouchAction _action;

        private MouseTouchDevice(int deviceId)
            : base(deviceId)
        {
        }

        public static void RegisterEvents(UIElement element)
        {
            UnRegisterEvents(element);
            element.PreviewMouseLeftButtonDown += OnMouseDown;
            element.PreviewMouseMove += OnMouseMove;
            element.PreviewMouseLeftButtonUp += OnMouseUp;
        }

        public static void UnRegisterEvents(UIElement element)
        {
            element.PreviewMouseLeftButtonDown -= OnMouseDown;
            element.PreviewMouseMove -= OnMouseMove;
            element.PreviewMouseLeftButtonUp -= OnMouseUp;
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from a real touch come with a stylus device: the touch is already reported.
            if (e.StylusDevice != null || e.MouseDevice.ActiveSource == null)
                return;
            if (_device != null)
                _device.End();
            _device = new MouseTouchDevice(e.MouseDevice.GetHashCode());
            _device.SetActiveSource(e.MouseDevice.ActiveSource);
            _device.Update(e, TouchAction.Down);
            _device.Activate();
            _device.ReportDown();
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_device == null || e.StylusDevice != null)
                return;
            _device.Update(e, TouchAction.Move);
            _device.ReportMove();
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_device == null || e.StylusDevice != null)
                return;
            _device.Update(e, TouchAction.Up);
            _device.End();
            _device = null;
        }

        private void Update(MouseEventArgs e, TouchAction action)
        {
            _position = e.GetPosition(ActiveSource.RootVisual as IInputElement);
            _action = action;
        }

        private void End()
        {
            ReportUp();
            Deactivate();
        }

        public override TouchPoint GetTouchPoint(IInputElement relativeTo)
        {
            var point = _position;
            var visual = relativeTo as Visual;
            if (visual != null && ActiveSource != null && ActiveSource.RootVisual.IsAncestorOf(visual))
                point = ActiveSource.RootVisual.TransformToDescendant(visual).Transform(point);
            return new TouchPoint(this, point, new Rect(point, new Size(1, 1)), _action);
        }

        public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
        {
            return new TouchPointCollection();
        }
    }
}
