/*
 * Pairs a visual with an optional control that shows its body pattern, and finds that control's
 * center in screen coordinates. IsValid requires the control to be set, loaded and attached to a
 * presentation source, and the visual to have a body pattern. GetControlCenterOnScreen checks this
 * first because PointToScreen needs a presentation source.
 */
namespace Alsaren.Modules.BodyPatternModule
{
    using System;
    using System.Windows;
    using Alsaren.Models.Base.Visuals;

    public class ScreenBodyPattern
    {
        public FrameworkElement MainMonitorBodyPatternControl { get; set; }

        public BodyPattern BodyPattern
        {
            get { return Visual.BodyPattern; }
        }

        public IVisual Visual { get; private set; }

        public ScreenBodyPattern(IVisual visual, FrameworkElement mainMonitorBodyPatternControl = null)
        {
            if (visual == null) throw new ArgumentNullException("visual");
            Visual = visual;
            MainMonitorBodyPatternControl = mainMonitorBodyPatternControl;
        }

        public bool IsValid()
        {
            bool value = MainMonitorBodyPatternControl != null
                && MainMonitorBodyPatternControl.IsLoaded
                && BodyPattern != null &&
                PresentationSource.FromVisual(MainMonitorBodyPatternControl) != null;

            return value;
        }

        public Point GetControlCenterOnScreen()
        {
            if (IsValid())
            {
                Point target = new Point(MainMonitorBodyPatternControl.ActualWidth / 2, MainMonitorBodyPatternControl.ActualHeight / 2);
                return MainMonitorBodyPatternControl.PointToScreen(target);
            }
            else
            {
                // (0,0) is also a real screen point, so callers that must tell failure apart
                // should call IsValid first.
                return new Point(0, 0);
            }
        }
    }
}
