/*
 * Builds the path drawn by a polyline measurement from Points. It uses straight segments by
 * default, or a sampled cubic curve when SplineTension is nonzero. OnUpdateGeometry picks the
 * builder and stores the result in PathGeometry, which DefiningGeometry returns. Both builders
 * also add up the drawn length in an out value. Segment appends every curve piece to one shared
 * PolyLineSegment.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Collections;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using PointCollection = System.Windows.Media.PointCollection;
using System.Collections.Generic;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class PolylineView : MeasureAdornerViewBase
    {
        public bool IsClosed
        {
            get { return (bool)GetValue(IsClosedProperty); }
            set { SetValue(IsClosedProperty, value); }
        }

        public double SplineTension
        {
            get { return (double)GetValue(SplineTensionProperty); }
            set { SetValue(SplineTensionProperty, value); }
        }

        #region DefiningGeometry重载
        /// <summary>
        /// Hides the inherited member of the same name. Each update assigns a new object here
        /// rather than editing the old one.
        /// </summary>
        public new PathGeometry PathGeometry { get; protected set; }          //图形几何形状集合
        protected override Geometry DefiningGeometry
        {
            get
            {
                return PathGeometry;
            }
        }
        #endregion

        #region 依赖属性 -- 是否闭合
        public static readonly DependencyProperty IsClosedProperty =
        DependencyProperty.Register("IsClosed", typeof(bool), typeof(PolylineView),
        new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsClosedChanged)));
        #endregion
        #region 依赖属性 -- Spline Bézier 切线
        public static readonly DependencyProperty SplineTensionProperty =
        DependencyProperty.Register("SplineTension", typeof(double), typeof(PolylineView),
        new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnSplineTensionChanged)));
        #endregion

        public PolylineView()
        {
            PathGeometry = new PathGeometry();
        }

        protected override void OnUpdateGeometry()
        {
            base.OnUpdateGeometry();
            double length = 0;
            // Any nonzero tension, positive or negative, selects the spline. The default 0.0 gives
            // straight segments.
            if (Math.Abs(SplineTension - 0.0) > 0.0)
            {
                // The fallback covers a null or empty point list, so DefiningGeometry does not
                // return null after an update. The length result is not kept.
                PathGeometry = CreateSpline(Points, SplineTension, null, IsClosed, false, 0.25, out length) ?? new PathGeometry();
            }
            else
            {
                PathGeometry = CreateLine(Points, IsClosed, out length) ?? new PathGeometry();
            }
        }

        protected override List<Geometry> OnUpdateCalliper()
        {
            List<Geometry> _geometry = base.OnUpdateCalliper();  
            return _geometry;
        }

        static void OnIsClosedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        static void OnSplineTensionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        #region 创建Lines
        private static PathGeometry CreateLine(PointCollection pts, bool isClosed, out double length)
        {
            length = 0;
            if (pts == null || pts.Count < 1) return null;

            var polyLineSegment = new PolyLineSegment();
            var pathFigure = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = pts[0]
            };

            // pts[0] is both the StartPoint and the first segment point, so the first drawn leg
            // has zero length.
            polyLineSegment.Points = pts;
            pathFigure.Segments.Add(polyLineSegment);
            var pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);

            // Length sums the distances between consecutive points: (0,0),(3,0),(3,4) gives 3 + 4
            // = 7. With isClosed and more than two points, the closing edge adds 5, for 12.
            for (int i = 1; i < pts.Count; i++)
            {
                length += (pts[i] - pts[i - 1]).Length;
            }
            if (isClosed && pts.Count > 2)
            {
                length += (pts[pts.Count - 1] - pts[0]).Length;
            }

            return pathGeometry;
        }
        #endregion

        #region 创建spline
        private static PathGeometry CreateSpline(PointCollection sourcePoints, double tension, DoubleCollection tensions, bool isClosed, bool isFilled, double tolerance, out double length)
        {
            length = 0;
            if (sourcePoints == null || sourcePoints.Count < 1) return null;

            var polyLineSegment = new PolyLineSegment();
            var pathFigure = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = sourcePoints[0]
            };

            pathFigure.Segments.Add(polyLineSegment);
            var pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            if (sourcePoints.Count < 2) return pathGeometry;

            // The removals below act on this copy, so the caller's Points stay as they were.
            PointCollection renderPoints = new PointCollection(sourcePoints);

            //避免鼠标双击时出现分叉线段
            if ((renderPoints[renderPoints.Count - 1] - renderPoints[renderPoints.Count - 2]).Length < 0.005)
            {
                renderPoints.RemoveAt(renderPoints.Count - 1);
            }
            // With more than three points, a last point within 5 units of the first is dropped.
            // Closing is then decided by isClosed alone.
            if (IsCurveClosed(renderPoints))
            {
                renderPoints.RemoveAt(renderPoints.Count - 1);
            }

            if (renderPoints.Count < 2) return pathGeometry;
            if (renderPoints.Count == 2)
            {
                // For an open two-point curve, each end is repeated as its own neighbour, so both
                // tangents are tension times (p1 - p0).
                if (!isClosed)
                    length += Segment(polyLineSegment.Points, renderPoints[0], renderPoints[0],
                                    renderPoints[1], renderPoints[1], tension, tension, tolerance);
                else
                {
                    // For a closed two-point curve, both tangents are zero, and the two pieces run
                    // from p0 to p1 and back.
                    length += Segment(polyLineSegment.Points, renderPoints[1], renderPoints[0], renderPoints[1], renderPoints[0],
                                    tension, tension, tolerance);
                    length += Segment(polyLineSegment.Points, renderPoints[0], renderPoints[1], renderPoints[0], renderPoints[1],
                                    tension, tension, tolerance);
                }
                return pathGeometry;
            }

            // OnUpdateGeometry passes null, so one tension serves every piece. With a collection,
            // the index wraps: with four values, i = 5 takes tensions[1].
            bool useTensionsCollection = tensions != null && tensions.Count > 0;

            //线段数大于2时使用Kochandek样条算法
            for (int i = 0; i < renderPoints.Count; i++)
            {
                double tension1 = useTensionsCollection ? tensions[i % tensions.Count] : tension;
                double tension2 = useTensionsCollection ? tensions[(i + 1) % tensions.Count] : tension;

                // Piece i runs from point i to point i + 1. For the first piece, the previous
                // neighbour is the last point when closed, otherwise point 0 itself.
                if (i == 0)
                    length += Segment(polyLineSegment.Points,
                            isClosed ? renderPoints[renderPoints.Count - 1] : renderPoints[0],
                            renderPoints[0], renderPoints[1],
                            renderPoints[2], tension1, tension2, tolerance);

                else if (i == renderPoints.Count - 2)
                {
                    // This piece reaches the last point. Its next neighbour wraps to point 0 when
                    // closed, or repeats the last point when open.
                    length += Segment(polyLineSegment.Points, renderPoints[i - 1], renderPoints[i], renderPoints[i + 1],
                            isClosed ? renderPoints[0] : renderPoints[i + 1], tension1, tension2, tolerance);
                }
                else if (i == renderPoints.Count - 1)
                {
                    // Only closed curves get this piece back to point 0. An open curve of n points
                    // yields n - 1 pieces.
                    if (isClosed)
                        length += Segment(polyLineSegment.Points, renderPoints[i - 1], renderPoints[i], renderPoints[0],
                                renderPoints[1], tension1, tension2, tolerance);
                }
                else
                    length += Segment(polyLineSegment.Points, renderPoints[i - 1], renderPoints[i], renderPoints[i + 1],
                             renderPoints[i + 2], tension1, tension2, tolerance);
            }
            return pathGeometry;
        }

        internal static bool IsCurveClosed(PointCollection points)
        {
            return points.Count > 3 && (points[points.Count - 1] - points[0]).Length < 5;
        }

        /// <summary>
        /// Appends samples of one cubic piece from pt1 to pt2 and returns the summed chord length.
        /// pt0 and pt3 only set the tangents.
        /// </summary>
        private static double Segment(IList<Point> points, Point pt0, Point pt1, Point pt2, Point pt3
            , double t1, double t2, double tolerance)
        {
            double length = 0;

            double dx1 = t1 * (pt2.X - pt0.X);
            double dy1 = t1 * (pt2.Y - pt0.Y);
            double dx2 = t2 * (pt3.X - pt1.X);
            double dy2 = t2 * (pt3.Y - pt1.Y);

            // The cubic equals pt1 at t = 0 and pt2 at t = 1, with tangent (dx1, dy1) at the start
            // and (dx2, dy2) at the end. a + b + c + d reduces to pt2.
            double ax = dx1 + dx2 + 2 * pt1.X - 2 * pt2.X;
            double ay = dy1 + dy2 + 2 * pt1.Y - 2 * pt2.Y;
            double bx = -2 * dx1 - dx2 - 3 * pt1.X + 3 * pt2.X;
            double by = -2 * dy1 - dy2 - 3 * pt1.Y + 3 * pt2.Y;
            double cx = dx1;
            double cy = dy1;
            double dx = pt1.X;
            double dy = pt1.Y;

            // The sample count comes from the Manhattan distance between the ends. With pt1 (0,0),
            // pt2 (3,1) and tolerance 0.25, s = 16, so t = i/15 for i = 1..15 and the last sample
            // is pt2. When s is below 2, the piece adds no points and no length.
            int s = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);
            for (int i = 1; i < s; i++)
            {
                double t = i / ((double)(s - 1));
                Point p = new Point(ax * t * t * t + bx * t * t + cx * t + dx,
                                    ay * t * t * t + by * t * t + cy * t + dy);
                // The first sample is measured from pt1, because pt1 may be the figure's
                // StartPoint and so not be in points.
                if (i == 1)
                {
                    length += (p - pt1).Length;
                }
                else
                {
                    length += (p - points[points.Count - 1]).Length;
                }
                points.Add(p);
            }
            return length;
        }
        #endregion
    }
}
