/*
 * Draws a half-circle measurement adorner from two points: Points[0] is the centre and the
 * distance to Points[1] is the radius. OnUpdateGeometry rebuilds the figures of the PathGeometry
 * that DefiningGeometry returns. OnUpdateCalliper picks the caliper shapes according to
 * ActiveCalliperIndex.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.MeasureModule.View.Adorners;

namespace Alsaren.Presentation.Shell.MeasureModule.Adorners
{
    public class HalfCircleView : MeasureAdornerViewBase
    {
        protected PathGeometry PathGeometry { get; private set; }

        protected override Geometry DefiningGeometry
        {
            get { return PathGeometry; }
        }

        public HalfCircleView()
        {
            PathGeometry = new PathGeometry();
        }

        protected override List<Geometry> OnUpdateCalliper()
        {
            var list = new List<Geometry>();
            // With fewer than two points the list stays empty. For index 1 the list has a centre
            // caliper plus a null second entry.
            if (Points != null && Points.Count > 1)
            {
                if (ActiveCalliperIndex == 0)
                {
                    list.Add(Calliper.CreateCalliperView(Points[0], CalliperSize));
                }
                else if (ActiveCalliperIndex == 1)
                {
                    list.Add(Calliper.CreateCalliperView(Points[0], CalliperSize));
                    list.Add(null);
                }
            }
            return list;
        }
        

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            if (Points != null && Points.Count == 2)
            {
                // Example: centre (0,0) and Points[1] (10,0) give radius 10. A 90° rotation about
                // the centre maps (10,0) to endPoint (0,10). The inverse rotation maps it to
                // startPoint (0,-10).
                var direction = Points[1] - Points[0];
                var radio = direction.Length;

                var matrix = new Matrix();
                matrix.RotateAt(90, Points[0].X, Points[0].Y);

                var endPoint = matrix.Transform(Points[1]);

                matrix.Invert();
                var startPoint = matrix.Transform(Points[1]);

                // Start and end are opposite ends of a diameter, so both candidate arcs are 180°.
                // Clockwise sweep in y-down coordinates picks the arc through Points[1], e.g. via
                // (10,0) in the example above.
                var arcSegment = new ArcSegment(endPoint, new Size(radio, radio), 0, false, SweepDirection.Clockwise, true);
                var pathSegments = new PathSegmentCollection {arcSegment};
                var pathFigure = new PathFigure {StartPoint = startPoint, Segments = pathSegments};
                var pathFigures = new PathFigureCollection {pathFigure};

                // Only the figures are swapped, so DefiningGeometry keeps returning the same
                // PathGeometry instance.
                PathGeometry.Figures = pathFigures;
            }
        }
    }
}
