/*
 * Draws two measured lines, each given by a pair of points, and an arc marking the angle where
 * their extended lines cross. OnUpdateGeometry finds where the two unbounded lines meet and stores
 * an arc of radius ArcRadius around that point in PathGeometry, which DefiningGeometry exposes.
 * OnRender then draws the lines themselves, lengthening them past the crossing where needed so the
 * arc ends lie on drawn lines. Both passes compute the same intersection from the current Points
 * through GetIntersectionPoint and OnSegment. With two points only the first line is drawn, and
 * parallel lines are drawn as plain segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class CardiacAxisView : MeasureAdornerViewBase {
        /// <summary>
        /// Coefficients of the unbounded line A·x + B·y = C through two points, with A the Y
        /// difference and B the negated X difference; for (0,0) and (10,0) this gives A = 0, B =
        /// -10, C = 0, that is y = 0.
        /// </summary>
        struct LineParam
        {
            public double A { get; private set; }
            public double B { get; private set; }
            public double C { get; private set; }

            public LineParam(System.Windows.Point p1, System.Windows.Point p2)
                : this()
            {
                A = p2.Y - p1.Y;
                B = p1.X - p2.X;
                C = A * p1.X + B * p1.Y;
            }
            /// <summary>
            /// Uses only the geometry's start and end points, so the result describes the whole
            /// line, not the segment.
            /// </summary>
            public LineParam(LineGeometry line)
                : this(line.StartPoint, line.EndPoint)
            {
            }
        }

        /// <summary>
        /// Distance from the crossing to both ends of the angle arc; also how far the first line is
        /// drawn past the crossing when the crossing lies beyond its Points[1] end.
        /// </summary>
        private static double ArcRadius = 40;
        /// <summary>
        /// Distance the drawn lines reach past the crossing in the other lengthening cases, so they
        /// run beyond the arc.
        /// </summary>
        private static double ExtendDistance = 60;

        /// <summary>
        /// Holds the angle arc built in OnUpdateGeometry and is what DefiningGeometry returns.
        /// </summary>
        protected PathGeometry PathGeometry { get; private set; }

        protected override Geometry DefiningGeometry
        {
            get { return PathGeometry; }
        }

        public CardiacAxisView()
        {
            PathGeometry = new PathGeometry();
        }

        #region override

        /// <summary>
        /// Returns one entry per point up to the active calliper: null for each earlier point and a
        /// calliper at the active point last, so list position matches point index; index 2 gives
        /// [null, null, calliper at Points[2]]. The list stays empty when no calliper is active
        /// (-1) or the index is past the point list.
        /// </summary>
        protected override List<Geometry> OnUpdateCalliper()
        {
            List<Geometry> geos = new List<Geometry>();
            if (ActiveCalliperIndex != -1)
            {
                if (Points != null && Points.Count > ActiveCalliperIndex)
                {
                    for (int i = 0; i <= ActiveCalliperIndex; i++)
                    {
                        if (i != ActiveCalliperIndex)
                        {
                            geos.Add( null );
                        }
                        else
                        {
                            geos.Add( Calliper.CreateCalliperView(Points[i], CalliperSize) );
                        }
                        
                    }
                }
            }

            return geos;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            RenderLines(drawingContext);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Draws the measured lines with the dashed pen; each line that has a crossing is either
        /// kept as its segment or lengthened to reach past the crossing, keeping the arc from
        /// OnUpdateGeometry on a drawn line.
        /// </summary>
        protected virtual void RenderLines(DrawingContext drawingContext)
        {
            Pen linePen = new Pen(Stroke, StrokeThickness) { DashStyle = new DashStyle(StrokeDashArray, 0) };
            if (Points != null && Points.Count == 2)
            {
                drawingContext.DrawLine(linePen, Points[0], Points[1]);
            }

            if (Points != null && Points.Count == 4)
            {
                Point intersectionPoint;
                // Parallel or coincident lines have no single crossing, so both segments are drawn
                // unchanged.
                if (!GetIntersectionPoint(new LineGeometry(Points[0], Points[1]), new LineGeometry(Points[2], Points[3]), out intersectionPoint))
                {
                    drawingContext.DrawLine(linePen, Points[0], Points[1]);
                    drawingContext.DrawLine(linePen, Points[2], Points[3]);
                }
                else
                {
                    // Crossing lies between Points[0] and Points[1]; only a crossing closer than
                    // ArcRadius to Points[1] needs the line drawn past Points[1].
                    if (OnSegment(new LineGeometry(Points[0], Points[1]), intersectionPoint))
                    {
                        if ((intersectionPoint - Points[1]).Length < ArcRadius)
                        {
                            // newPt = P1 + ratio·(P1 − I), which places it ExtendDistance from the
                            // crossing: at a distance of 20, ratio = (60 − 20) / 20 = 2, so newPt
                            // lies 40 beyond P1 and 60 from the crossing.
                            double ratio = (ExtendDistance - (intersectionPoint - Points[1]).Length) / (intersectionPoint - Points[1]).Length;
                            Point newPt = new Point((1 + ratio) * Points[1].X - ratio * intersectionPoint.X, 
                                                    (1 + ratio) * Points[1].Y - ratio * intersectionPoint.Y);
                            drawingContext.DrawLine(linePen, Points[0], newPt);
                        }
                        else
                        {
                            drawingContext.DrawLine(linePen, Points[0], Points[1]);
                        }
                    }
                    else
                    {
                        // Crossing lies outside the segment; comparing the two distances tells
                        // which end it lies beyond.
                        var v0 = intersectionPoint - Points[0];
                        var v1 = intersectionPoint - Points[1];
                        if (v0.Length >= v1.Length)
                        {
                            // Crossing beyond Points[1]: newPt = I + ratio·(I − P1) continues the
                            // line ArcRadius past the crossing; |v1| = 20 gives ratio 2 and newPt
                            // 40 beyond I.
                            var ratio = ArcRadius / v1.Length;
                            Point newPt = new Point((1 + ratio) * intersectionPoint.X - ratio * Points[1].X,
                                                    (1 + ratio) * intersectionPoint.Y - ratio * Points[1].Y);
                            drawingContext.DrawLine(linePen, Points[0], newPt);
                        }
                        else
                        {
                            // Crossing beyond Points[0]: the line is continued ExtendDistance past
                            // the crossing on the Points[0] side and drawn from there to
                            // Points[1].
                            var ratio = ExtendDistance / v0.Length;
                            Point newPt = new Point((1 + ratio) * intersectionPoint.X - ratio * Points[0].X,
                                                    (1 + ratio) * intersectionPoint.Y - ratio * Points[0].Y);
                            drawingContext.DrawLine(linePen, newPt, Points[1]);
                        }
                    }

                    // Same handling for the second line, Points[2] to Points[3], but both
                    // outside-segment cases use ExtendDistance.
                    if (OnSegment(new LineGeometry(Points[2], Points[3]), intersectionPoint))
                    {
                        if ((intersectionPoint - Points[3]).Length < ArcRadius)
                        {
                            double ratio = (ExtendDistance - (intersectionPoint - Points[3]).Length) / (intersectionPoint - Points[3]).Length;
                            Point newPt = new Point((1 + ratio) * Points[3].X - ratio * intersectionPoint.X,
                                                    (1 + ratio) * Points[3].Y - ratio * intersectionPoint.Y);
                            drawingContext.DrawLine(linePen, Points[2], newPt);
                        }
                        else
                        {
                            drawingContext.DrawLine(linePen, Points[2], Points[3]);
                        }
                    }
                    else
                    {
                        var v0 = intersectionPoint - Points[2];
                        var v1 = intersectionPoint - Points[3];
                        if (v0.Length >= v1.Length)
                        {
                            var ratio = ExtendDistance / v1.Length;
                            Point newPt = new Point((1 + ratio) * intersectionPoint.X - ratio * Points[3].X,
                                                    (1 + ratio) * intersectionPoint.Y - ratio * Points[3].Y);
                            drawingContext.DrawLine(linePen, Points[2], newPt);
                        }
                        else
                        {
                            var ratio = ExtendDistance / v0.Length;
                            Point newPt = new Point((1 + ratio) * intersectionPoint.X - ratio * Points[2].X,
                                                    (1 + ratio) * intersectionPoint.Y - ratio * Points[2].Y);
                            drawingContext.DrawLine(linePen, newPt, Points[3]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the angle arc: the start point goes on the first line at ArcRadius from the
        /// crossing, on the side where that line is drawn, and is rotated about the crossing by the
        /// signed angle between the two line directions, which lands the end point on the second
        /// line.
        /// </summary>
        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            
            if (Points != null && Points.Count == 4)
            {
                Point intersectionPoint;
                if (GetIntersectionPoint(new LineGeometry(Points[0], Points[1]), new LineGeometry(Points[2], Points[3]), out intersectionPoint))
                {
                    var v1 = Points[0] - Points[1];
                    var v2 = Points[2] - Points[3];

                    Point startPt;

                    if (OnSegment(new LineGeometry(Points[0], Points[1]), intersectionPoint))
                    {
                        var ratio = ArcRadius / ((intersectionPoint - Points[1]).Length - ArcRadius);
                        startPt= new Point((intersectionPoint.X + ratio * Points[1].X) / (1 + ratio), 
                                           (intersectionPoint.Y + ratio * Points[1].Y) / (1 + ratio)); 
                    }
                    else
                    {
                        // Crossing beyond Points[0] or equally far from both ends: Points[1] lies
                        // on the far side, so the same ArcRadius step toward Points[1] is used.
                        if ((intersectionPoint - Points[0]).Length <= (intersectionPoint - Points[1]).Length)
                        {
                            var ratio = ArcRadius / ((intersectionPoint - Points[1]).Length - ArcRadius);
                            startPt = new Point((intersectionPoint.X + ratio * Points[1].X) / (1 + ratio),
                                               (intersectionPoint.Y + ratio * Points[1].Y) / (1 + ratio));
                        }
                        else
                        {
                            // Crossing beyond Points[1]: the start point steps ArcRadius past the
                            // crossing, away from Points[1], onto the part RenderLines draws past
                            // the crossing.
                            var ratio = ArcRadius / (intersectionPoint - Points[1]).Length;
                            startPt = new Point((1 + ratio) * intersectionPoint.X - ratio * Points[1].X,
                                               (1 + ratio) * intersectionPoint.Y - ratio * Points[1].Y);
                        }
                    }

                    // Vector.AngleBetween returns degrees between −180 and 180, signed by turning
                    // direction, so a small arc (isLargeArc false) covers it.
                    double angle = Vector.AngleBetween(v1, v2);
                    Matrix transform = new Matrix();
                    transform.RotateAt(angle, intersectionPoint.X, intersectionPoint.Y);
                    Point endPt = transform.Transform(startPt);

                    Size size = new Size(ArcRadius, ArcRadius);
                    // Of the two circles of radius ArcRadius through startPt and endPt, the sweep
                    // direction taken from the angle's sign picks the one centred on the crossing.
                    SweepDirection direction = angle > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                    var arcSegment = new ArcSegment(endPt, size, 0, false, direction, true);

                    PathSegmentCollection pathSegments = new PathSegmentCollection();
                    pathSegments.Add(arcSegment);

                    PathFigure pathFigure = new PathFigure()
                    {
                        StartPoint = startPt,
                        Segments = pathSegments
                    };

                    PathFigureCollection pathFigures = new PathFigureCollection();
                    pathFigures.Add(pathFigure);

                    PathGeometry.Figures = pathFigures;
                }
            }
        }

        /// <summary>
        /// Solves the two line equations by Cramer's rule. The determinant d is near zero for
        /// parallel lines, which returns false and leaves the point at (0,0). Example: (0,0)-(10,0)
        /// and (5,-5)-(5,5) give d = 100 and the point (5,0). The lines are unbounded, so the point
        /// may lie outside both segments.
        /// </summary>
        private bool GetIntersectionPoint(LineGeometry ray, LineGeometry edge, out Point interSectionPoint)
        {
            interSectionPoint = new Point();
            LineParam par1 = new LineParam(ray);
            LineParam par2 = new LineParam(edge);

            double d = par1.A * par2.B - par2.A * par1.B;
            if (!NumericTools.AlmostEquals(d, 0))
            {
                interSectionPoint = new Point((par2.B * par1.C - par1.B * par2.C) / d, (par1.A * par2.C - par2.A * par1.C) / d);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bounding-box test with NumericTools tolerance; it works as an on-segment test because
        /// callers pass only the crossing, which already lies on the line.
        /// </summary>
        private static bool OnSegment(LineGeometry line, Point pt)
        {
            return NumericTools.AlmostNotLessThan(pt.X, Math.Min(line.StartPoint.X, line.EndPoint.X))
                && NumericTools.AlmostNotGreaterThan(pt.X, Math.Max(line.StartPoint.X, line.EndPoint.X))
                && NumericTools.AlmostNotLessThan(pt.Y, Math.Min(line.StartPoint.Y, line.EndPoint.Y))
                && NumericTools.AlmostNotGreaterThan(pt.Y, Math.Max(line.StartPoint.Y, line.EndPoint.Y));
        }

        #endregion
    }
}
