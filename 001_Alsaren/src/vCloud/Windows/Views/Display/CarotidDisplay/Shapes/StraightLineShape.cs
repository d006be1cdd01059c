/*
 * Draws a straight-line measurement from its point list in stages. One point shows only the start
 * marker and the annotation. Two points show a dashed line to the second point, ending in a marker
 * drawn with the moving pen. Three or more points show the line from the first point to the third,
 * with the end marker in the guider pen. Points past the third are not used.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    public class StraightLineShape : MeasureShapeBase
    {
        /// <summary>
        /// The moving pen defaults to lawn green, which sets the in-progress end marker apart from
        /// the yellow guider markers; the default instance is shared across shapes.
        /// </summary>
        public static readonly DependencyProperty MovingPenProperty =
            DependencyProperty.Register("MovingPen", typeof(Pen), typeof(StraightLineShape),
                new FrameworkPropertyMetadata(new Pen(Brushes.LawnGreen, 1)));

        public Pen MovingPen
        {
            get => (Pen) GetValue(MovingPenProperty);
            set => SetValue(MovingPenProperty, value);
        }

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
            if (pointList.Count < 2) // 用户仅点击了一次。
            {
                return;
            }
            // With exactly two points, the second point is drawn as the in-progress end.
            if (pointList.Count < 3)
            {
                var nextPoint = pointList[1];
                drawingContext.DrawLine(ContentPen, startPoint, nextPoint);
                drawingContext.DrawLine(MovingPen, new Point(nextPoint.X - GuiderOffSet, nextPoint.Y + GuiderOffSet),
                    new Point(nextPoint.X + GuiderOffSet, nextPoint.Y - GuiderOffSet));
                drawingContext.DrawLine(MovingPen, new Point(nextPoint.X + GuiderOffSet, nextPoint.Y + GuiderOffSet),
                    new Point(nextPoint.X - GuiderOffSet, nextPoint.Y - GuiderOffSet));
            }
            else
            {
                // With three or more points, the line runs to the third point and skips the
                // second, and the end marker changes to the guider pen.
                var endPoint = pointList[2];
                drawingContext.DrawLine(ContentPen, startPoint, endPoint);
                drawingContext.DrawLine(GuiderPen, new Point(endPoint.X - GuiderOffSet, endPoint.Y + GuiderOffSet),
                    new Point(endPoint.X + GuiderOffSet, endPoint.Y - GuiderOffSet));
                drawingContext.DrawLine(GuiderPen, new Point(endPoint.X + GuiderOffSet, endPoint.Y + GuiderOffSet),
                    new Point(endPoint.X - GuiderOffSet, endPoint.Y - GuiderOffSet));
            }
        }
    }
}
