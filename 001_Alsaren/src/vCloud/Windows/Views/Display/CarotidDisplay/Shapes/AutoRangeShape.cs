/*
 * Draws an automatically detected range as a dashed rectangle spanning the first two points, with
 * X markers at both corners and an optional annotation near the first point. Points beyond the
 * second are not used.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    public class AutoRangeShape : MeasureShapeBase
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Points == null || !Points.Any())
            {
                return;
            }
            var pointList = Points.ToList();
            var startPoint = pointList[0];
            if (!string.IsNullOrWhiteSpace(Annotation))
            {
                drawingContext.DrawText(AnnotationText, GetValidTextPoint(startPoint));
            }
            drawingContext.DrawLine(GuiderPen, new Point(startPoint.X - GuiderOffSet, startPoint.Y + GuiderOffSet),
                new Point(startPoint.X + GuiderOffSet, startPoint.Y - GuiderOffSet));
            drawingContext.DrawLine(GuiderPen, new Point(startPoint.X + GuiderOffSet, startPoint.Y + GuiderOffSet),
                new Point(startPoint.X - GuiderOffSet, startPoint.Y - GuiderOffSet));
            // With one point, only the start marker and the annotation appear; the rectangle shows
            // once a second point exists.
            if (pointList.Count < 2)
            {
                return;
            }
            var endPoint = pointList[1];
            // Rect(Point, Point) normalises the corners, so the points may come in any order. For
            // example, (50,80) and (10,20) give a 40×60 rectangle at (10,20).
            drawingContext.DrawRectangle(null, ContentPen, new Rect(startPoint, endPoint));
            drawingContext.DrawLine(GuiderPen, new Point(endPoint.X - GuiderOffSet, endPoint.Y + GuiderOffSet),
                new Point(endPoint.X + GuiderOffSet, endPoint.Y - GuiderOffSet));
            drawingContext.DrawLine(GuiderPen, new Point(endPoint.X + GuiderOffSet, endPoint.Y + GuiderOffSet),
                new Point(endPoint.X - GuiderOffSet, endPoint.Y - GuiderOffSet));
        }
    }
}
