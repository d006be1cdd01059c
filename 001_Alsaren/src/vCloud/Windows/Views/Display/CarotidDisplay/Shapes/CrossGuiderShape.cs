/*
 * Draws a 20×20 cross centred on MovePoint in the guider pen, and nothing while MovePoint is
 * empty.
 */
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.MeasureModule;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    public class CrossGuiderShape : MeasureShapeBase
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            // MovePoint defaults to PointExtension.Empty, so nothing is drawn until a point is
            // set.
            if (!MovePoint.IsEmpty())
            {
                drawingContext.DrawLine(GuiderPen, new Point(MovePoint.X - 10, MovePoint.Y), new Point(MovePoint.X + 10, MovePoint.Y));
                drawingContext.DrawLine(GuiderPen, new Point(MovePoint.X, MovePoint.Y - 10), new Point(MovePoint.X, MovePoint.Y + 10));
            }
        }
    }
}
