/*
 * Draws an automatically measured trace as an open polyline through all points in the guider pen,
 * with the annotation placed near the first point.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    public class AutoMeasureShape : MeasureShapeBase
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            var pathGeometry = new StreamGeometry();
            using (var context = pathGeometry.Open())
            {
                var pointList = Points.ToList();
                // The annotation is drawn only when a first point exists to anchor it.
                if (pointList.Count > 0 && !string.IsNullOrWhiteSpace(Annotation))
                {
                    drawingContext.DrawText(AnnotationText, GetValidTextPoint(pointList[0]));
                }

                // The first point starts the figure and each later point adds a stroked,
                // unsmoothed segment, so fewer than two points give no visible line.
                for (var i = 0; i < pointList.Count; i++)
                {
                    if (i == 0)
                    {
                        context.BeginFigure(pointList[i], false, false);
                        continue;
                    }
                    context.LineTo(pointList[i], true, false);
                }
            }
            drawingContext.DrawGeometry(null, GuiderPen, pathGeometry);
            base.OnRender(drawingContext);
        }
    }
}
