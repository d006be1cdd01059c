/*
 * Renders a circle measurement with the ellipse drawing inherited from EllipseView, leaving out
 * the axis lines, and offers callipers only for the first two points.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class CircleView : EllipseView
    {
        public CircleView() : base() { }

        protected override void RenderAxis(DrawingContext drawingContext)
        {
            //no need to draw axis
        }
        /// <summary>
        /// Index 0 yields one calliper; index 1 yields a null placeholder and then a calliper, so
        /// list position matches point index. Any other index gives an empty list.
        /// </summary>
        protected override List<Geometry> OnUpdateCalliper()
        {
            List<Geometry> geos = new List<Geometry>();
            if (Points != null && Points.Count > 0)
            {
                if (ActiveCalliperIndex == 0)
                {
                    geos.Add( Calliper.CreateCalliperView(Points[0], CalliperSize) );
                }
                else if (ActiveCalliperIndex == 1)
                {
                    geos.Add( null );
                    geos.Add( Calliper.CreateCalliperView(Points[1], CalliperSize) );
                }
            }

            return geos;
        }
    }
}
