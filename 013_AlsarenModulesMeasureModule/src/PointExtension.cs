// Written for the build: declared nowhere in the sources. The measure items mark a point not placed yet
// with Empty, and after moving a point move the system cursor onto it (the render service gives the
// point's place on the screen).
using System;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule
{
    public static class PointExtension
    {
        public static readonly Point Empty = new Point(double.NaN, double.NaN);

        public static bool IsEmpty(this Point point)
        {
            return double.IsNaN(point.X) || double.IsNaN(point.Y);
        }

        internal static void SynchToMainMonitorScreen(this Point point, IVisualArea visualArea)
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService == null || visualArea == null || point.IsEmpty())
            {
                return;
            }
            Point screenPoint = renderService.ConvertToScreenPosition(visualArea, point);
            if (!screenPoint.IsEmpty())
            {
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)Math.Round(screenPoint.X), (int)Math.Round(screenPoint.Y));
            }
        }
    }
}
