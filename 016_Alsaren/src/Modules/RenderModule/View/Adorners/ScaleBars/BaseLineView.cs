/*
 * Draws the base line adorner as one straight segment from its geometry's start point to its end
 * point, using the inherited Pen.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    using System.Windows.Media;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

    public class BaseLineView : SychroAdornerViewBase<Line>
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawLine(Pen, Geometry.StartPoint, Geometry.EndPoint);
        }
    }
}
