/*
 * Draws an ellipse measurement from four points: Points[0] and Points[1] are the ends of one axis,
 * and the distance from their midpoint to Points[2] gives the other radius. RenderAxis draws both
 * axes as dashed lines and can be replaced by subclasses.
 */
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class EllipseView : MeasureAdornerViewBase
    {
        public EllipseGeometry EllipseGeometry 
        {
            get;
            private set;
        }
        protected override Geometry DefiningGeometry
        {
            get
            {
                return EllipseGeometry;
            }
        }
        public EllipseView() { }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            RenderAxis(drawingContext);
        }

        protected virtual void RenderAxis(DrawingContext drawingContext)
        {
            if (Points != null && Points.Count == 4)
            {
                Pen linePen = new Pen(Stroke, StrokeThickness) { DashStyle = new DashStyle(StrokeDashArray, 0) };
                drawingContext.DrawLine(linePen, Points[0], Points[1]);
                drawingContext.DrawLine(linePen, Points[2], Points[3]);
            }
        }

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            // Falls back to an empty ellipse when there are fewer than four points, so
            // DefiningGeometry is not null after an update.
            EllipseGeometry = CreatEllipseGeometry() ?? new EllipseGeometry();
        }

        private EllipseGeometry CreatEllipseGeometry()
        {
            if (Points != null && Points.Count == 4)
            {
                EllipseGeometry ellipse = new EllipseGeometry();

                ellipse.Center = new Point((Points[0].X + Points[1].X) / 2, (Points[0].Y + Points[1].Y) / 2);
                var v = Points[1] - Points[0];
                ellipse.RadiusX = v.Length / 2;
                // Example: Points[0] (0,0), Points[1] (20,0) and Points[2] (10,5) give centre
                // (10,0), RadiusX 10 and RadiusY 5.
                ellipse.RadiusY = Points.Count == 2 ? v.Length / 2 : (Points[2] - ellipse.Center).Length;

                // Angle from the first axis to the downward Y vector; rotating by 90 minus this
                // angle turns the X radius onto the first axis, so a horizontal axis gives 90 and
                // no rotation, and a vertical one gives 0 and a 90-degree turn.
                var angle = Vector.AngleBetween(v, new Vector(0, 1));

                ellipse.Transform = new RotateTransform(90 - angle, ellipse.Center.X, ellipse.Center.Y);

                return ellipse;
            }
            else
            {
                return null;
            }
        }
    }
}
