/*
 * Draws an area measurement as a dashed outline through the shape's points, closed back to the
 * first point. X-shaped markers are drawn at the first and last points, and an optional annotation
 * appears near the start.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    public class AreaShape : MeasureShapeBase
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Points == null || !Points.Any())
            {
                return;
            }
            var pointList = Points.ToList();
            var startPoint = pointList[0];
            // AnnotationText is built by the base class when Annotation changes; GetValidTextPoint
            // shifts it up and left of the start point.
            if (!string.IsNullOrWhiteSpace(Annotation))
            {
                drawingContext.DrawText(AnnotationText, GetValidTextPoint(startPoint));
            }
            // The two diagonals, each spanning GuiderOffSet (4) on either side, form an 8×8 X
            // centred on the start point.
            drawingContext.DrawLine(GuiderPen, new Point(startPoint.X - GuiderOffSet, startPoint.Y + GuiderOffSet),
                new Point(startPoint.X + GuiderOffSet, startPoint.Y - GuiderOffSet));
            drawingContext.DrawLine(GuiderPen, new Point(startPoint.X + GuiderOffSet, startPoint.Y + GuiderOffSet),
                new Point(startPoint.X - GuiderOffSet, startPoint.Y - GuiderOffSet));
            var streamGeometry = new StreamGeometry();
            using (var streamGeometryContext = streamGeometry.Open())
            {
                // The figure is neither filled nor closed, so the explicit LineTo back to
                // startPoint closes it. The loop also visits the first point, which adds a
                // zero-length segment.
                streamGeometryContext.BeginFigure(startPoint, false, false);
                foreach (var point in Points)
                {
                    streamGeometryContext.LineTo(point, true, false);
                }
                streamGeometryContext.LineTo(startPoint, true, false);
            }
            // The null brush leaves the interior unfilled, so only the dashed content pen outline
            // is drawn.
            drawingContext.DrawGeometry(null, ContentPen, streamGeometry);
            // With a single point, the end marker is drawn exactly over the start marker.
            var end = Points.Last();
            drawingContext.DrawLine(GuiderPen, new Point(end.X - GuiderOffSet, end.Y + GuiderOffSet),
                new Point(end.X + GuiderOffSet, end.Y - GuiderOffSet));
            drawingContext.DrawLine(GuiderPen, new Point(end.X + GuiderOffSet, end.Y + GuiderOffSet),
                new Point(end.X - GuiderOffSet, end.Y - GuiderOffSet));
        }
    }
}
