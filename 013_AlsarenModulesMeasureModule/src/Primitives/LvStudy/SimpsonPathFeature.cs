/*
 * Builds a closed outline (a spline or a straight polyline) through a traced set of points, then
 * measures it with a center line and 20 cross-chords that run perpendicular to that line. The
 * center line runs from the midpoint of the first and last points to a movable point. Point edits
 * rebuild the outline through UpdateSpline. Setting the center line's movable point redraws the
 * outline, the chords and the center line into one shared PathGeometry, and stores each chord's
 * length. Drag edits go in two steps: ChooseControlPoint picks a point and the range of neighbours
 * it drags, then each UpdateControlPoints call moves that range by the pointer's change since the
 * last call. The center movable point is written to XML and read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Features;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;
using static Alsaren.Modules.MeasureModule.Primitives.Polyline;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    /// <summary>
    /// Outline, center line and chord geometry all go into PathGeometry. Left, right and apex
    /// points mirror the first, last and middle inner points after a drag.
    /// </summary>
    public class SimpsonPathFeature : TraceLineFeature
    {
        /// <summary>
        /// Name this type reports through TypeName to the persistence layer.
        /// </summary>
        private static readonly string _typeName = "Measure.SimpsonPathFeature";
        /// <summary>
        /// Midpoint of the first and last inner points; the chords are measured along the line from
        /// here to the movable point.
        /// </summary>
        private Point _centerLineFixedPoint;
        private Point _centerLineMovablePoint;
        /// <summary>
        /// Sampled points of the current outline, used for the area and for snapping in
        /// AdjustEndPoint.
        /// </summary>
        private PointCollection _splinePoints;
        /// <summary>
        /// Last outline geometry built by CreateSpline or CreateLine; null when there were no
        /// points to build from.
        /// </summary>
        private PathGeometry _spline;
        /// <summary>
        /// Guards UpdateSpline: while LockOnPointsChanged holds a pause, outline rebuilds are
        /// skipped.
        /// </summary>
        private readonly ProcessingBreaker _breaker;
        /// <summary>
        /// Raised when the center movable point or the left, right or apex point changes.
        /// </summary>
        public EventHandler CenterLineMovablePointChanged;
        public EventHandler SplineMovablePointsInfoChanged;
        protected override string TypeName
        {
            get { return _typeName; }
        }
        public Point CenterLineMovablePoint
        {
            get { return _centerLineMovablePoint; }
            set
            {
                // Only a real change redraws and notifies, so setting the same point twice does no
                // work.
                if (_centerLineMovablePoint != value)
                {
                    _centerLineMovablePoint = value;
                    // Manual placements are synced to the host area's main screen; auto-traced
                    // points are not.
                    if (!_centerLineMovablePoint.IsEmpty() && BaseType != MeasureTypes.SimpsonAutoTrace)
                    {
                        _centerLineMovablePoint.SynchToMainMonitorScreen(HostArea);
                    }
                    // Redraws the outline, the chords and the center line for the new end point.
                    UpdateSplitters();
                    OnVertexPointChanged();
                }
            }
        }

        /// <summary>
        /// Distance between the two center line ends; meaningless until both have been set.
        /// </summary>
        public double CenterLineLength
        {
            get { return (_centerLineFixedPoint - _centerLineMovablePoint).Length; }
        }

        public double Area
        {
            get
            {
                // Shoelace-style area over the sampled outline points, not over the raw inner
                // points.
                IReadableList<Point> nList = new NotificationList<Point>(_splinePoints);
                return AreaPerimeterCal.Area(nList);
            }
        }
        public PathGeometry PathGeometry { get; private set; }
        /// <summary>
        /// Chord lengths keyed 1 to 20; left empty when the chords could not be matched.
        /// </summary>
        public Dictionary<int, float> HorizontalSplitterLegths { get; private set; }
        
        private Point _leftPoint;
        public Point LeftPoint
        {
            get { return _leftPoint; }
            internal set
            {
                if (_leftPoint != value)
                {
                    _leftPoint = value;
                    OnVertexPointChanged();
                }
            }
        }

        private Point _rightPoint;
        public Point RightPoint
        {
            get { return _rightPoint; }
            internal set
            {
                if (_rightPoint != value)
                {
                    _rightPoint = value;
                    OnVertexPointChanged();
                }
            }
        }

        private Point _apexPoint;

        public Point ApexPoint
        {
            get { return _apexPoint; }
            internal set
            {
                if (_apexPoint != value)
                {
                    _apexPoint = value;
                    OnVertexPointChanged();
                }
            }
        }

        private MovablePointsInfo _movablePtsInfo;

        /// <summary>
        /// Pointer position at the previous drag step; UpdateControlPoints moves points by the
        /// change from it.
        /// </summary>
        public Point MoveBasedPoint { get; internal set; }

        public MovablePointsInfo MovablePointsInfo
        {
            get { return _movablePtsInfo; }
            set
            {
                // Compared by reference, so assigning a new MovablePointsInfo with equal values
                // still raises the change event.
                if (!ReferenceEquals(_movablePtsInfo, value))
                {
                    _movablePtsInfo = value;
                    OnSplineMovablePointsInfoChanged();
                }
            }
        }

        /// <summary>
        /// The outline is not built here; it appears once points are added or FixedSpline or
        /// Initailize runs.
        /// </summary>
        public SimpsonPathFeature(IEnumerable<Point> vertices, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(vertices, refItem, xUnit, yUnit)
        {
            PathGeometry = new PathGeometry();

            _centerLineFixedPoint = PointExtension.Empty;
            _centerLineMovablePoint = PointExtension.Empty;

            _leftPoint = PointExtension.Empty;
            _rightPoint = PointExtension.Empty;
            _apexPoint = PointExtension.Empty;

            _splinePoints = new PointCollection();
            _movablePtsInfo = new MovablePointsInfo();
            MoveBasedPoint = PointExtension.Empty;
            HorizontalSplitterLegths = new Dictionary<int, float>(20);
            _breaker = new ProcessingBreaker(UpdateSpline);
        }

        /// <summary>
        /// Used by ToObject before Initailize; unlike the public constructor, it leaves the left,
        /// right and apex points and MovablePointsInfo at their defaults.
        /// </summary>
        protected SimpsonPathFeature()
        {
            PathGeometry = new PathGeometry();

            _centerLineFixedPoint = PointExtension.Empty;
            _centerLineMovablePoint = PointExtension.Empty;

            _splinePoints = new PointCollection();
            HorizontalSplitterLegths = new Dictionary<int, float>(20);
            _breaker = new ProcessingBreaker(UpdateSpline);
        }

        private void OnVertexPointChanged()
        {
            EventHandler handler = CenterLineMovablePointChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnSplineMovablePointsInfoChanged()
        {
            EventHandler handler = SplineMovablePointsInfoChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement retElement = base.Serialize(xmlDoc);
            // The center movable point is written only once it has been set, so an outline still
            // being traced saves no center element.
            if (retElement != null && !CenterLineMovablePoint.IsEmpty())
            {
                var childElement = xmlDoc.CreateElement("CenterLineMovablePoint");
                childElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "x",
                                                                               CenterLineMovablePoint.X));
                childElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "y",
                                                                               CenterLineMovablePoint.Y));
                retElement.AppendChild(childElement);
            }
            return retElement;
        }

        /// <summary>
        /// Rebuilds the outline from the restored inner points. If a center point was saved, the
        /// fixed end is recomputed before the movable end is assigned, because that setter redraws
        /// the chords from the fixed end.
        /// </summary>
        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            var vertex = xmlElement.SelectSingleNode("CenterLineMovablePoint") as XmlElement;
            double totalLength = 0;
            if (BaseType == MeasureTypes.SimpsonPath || BaseType == MeasureTypes.SimpsonAutoTrace)
            {
                _spline = CreateSpline(InnerPoints, 0.5, null,
                                        true, false, 0.005, ref totalLength,
                                        ref _splinePoints);
            }
            else
            {
                _spline = CreateLine(new PointCollection(InnerPoints), true, ref totalLength,
                                        ref _splinePoints);
            }
            if (vertex != null)
            {
                // Example: first point (0,0) and last point (10,4) give a fixed end of (5,2).
                _centerLineFixedPoint = new Point();
                _centerLineFixedPoint.X = (InnerPoints.Last().X + InnerPoints.First().X) * 0.5;
                _centerLineFixedPoint.Y = (InnerPoints.Last().Y + InnerPoints.First().Y) * 0.5;

                CenterLineMovablePoint = new Point(
                    vertex.ParseAttributeValue("x", 0d),
                    vertex.ParseAttributeValue("y", 0d));
            }
            else
            {
                // With no saved center point, only the outline is shown.
                PathGeometry.Clear();
                PathGeometry.AddGeometry(_spline);
            }
        }

        public override void AddPoint(Point point)
        {
            base.AddPoint(point);

            UpdateSpline();
        }

        public override void RemovePoint(Point point)
        {
            base.RemovePoint(point);
            UpdateSpline();
        }

        /// <summary>
        /// Stores the live pointer position as the active point and rebuilds the outline.
        /// </summary>
        public override void UpdateActivePoint(Point point)
        {
            ActivePoint = point;
            UpdateSpline();
        }

        /// <summary>
        /// Completes tracing: shows the outline, sets the fixed end at the midpoint of the first
        /// and last points, and chooses a default movable end.
        /// </summary>
        public void FixedSpline()
        {
            if (InnerPoints.Count > 0)
            {
                PathGeometry.Clear();
                PathGeometry.AddGeometry(_spline);

                _centerLineFixedPoint = new Point
                {
                    X = (InnerPoints.Last().X + InnerPoints.First().X) * 0.5,
                    Y = (InnerPoints.Last().Y + InnerPoints.First().Y) * 0.5
                };

                // Starts with infinite Y so that the first finite point replaces it.
                var minValue = new Point(0, double.PositiveInfinity);
                if (BaseType == MeasureTypes.SimpsonAutoTrace)
                {
                    // Auto-traced outlines use the middle point; for example, 7 points give index
                    // 3.
                    minValue = InnerPoints[InnerPoints.Count >> 1];
                }
                else
                {
                    // Otherwise the movable end is the point with the smallest Y, which is the
                    // topmost point in screen coordinates.
                    foreach (Point point in InnerPoints)
                    {
                        if (point.Y < minValue.Y) minValue = point;
                    }
                }
                CenterLineMovablePoint = minValue;
                // Called again so the chords are redrawn even when the setter saw no change and
                // skipped it.
                UpdateSplitters();
            }
        }

        /// <summary>
        /// Snaps the center movable end to the sampled outline point nearest the given position. If
        /// there are no samples, the position itself is used.
        /// </summary>
        public void AdjustEndPoint(Point point)
        {
            if (InnerPoints.Count > 0)
            {
                Point minValue = point;

                var minLength = double.PositiveInfinity;
                foreach (var p in _splinePoints)
                {
                    double length = (point - p).Length;
                    if (length < minLength)
                    {
                        minLength = length;
                        minValue = p;
                    }
                }
                CenterLineMovablePoint = minValue;
            }
        }

        /// <summary>
        /// Rebuilds the outline from the inner points and replaces everything in PathGeometry with
        /// it, so the chords and center line vanish until UpdateSplitters runs again.
        /// </summary>
        private void UpdateSpline()
        {
            if (_breaker.Paused) return;
            double totalLength = 0.0;
            // Spline types use a closed spline with tension 0.5 and tolerance 0.005; other types
            // use a closed straight polyline.
            if (BaseType == MeasureTypes.SimpsonPath || BaseType == MeasureTypes.SimpsonAutoTrace)
            {
                _spline = CreateSpline(InnerPoints, 0.5, null,
                                        true, false, 0.005, ref totalLength,
                                        ref _splinePoints);
            }
            else
            {
                _spline = CreateLine(new PointCollection(InnerPoints), true, ref totalLength,
                                        ref _splinePoints);
            }
            // When there are no points, the previous drawing is left in place.
            if (_spline != null && _splinePoints != null)
            {
                PathGeometry.Clear();
                PathGeometry.AddGeometry(_spline);
            }
        }
        /// <summary>
        /// Returns the pause scope from the breaker; while it is held, point edits do not rebuild
        /// the outline.
        /// </summary>
        internal IDisposable LockOnPointsChanged()
        {
            return _breaker.PauseProcessing();
        }

        /// <summary>
        /// Needs an outline and a placed movable end. Draws the outline first, then the chords,
        /// then the center line.
        /// </summary>
        private void UpdateSplitters()
        {
            if (PathGeometry != null && _spline != null && !_centerLineMovablePoint.IsEmpty())
            {
                PathGeometry.Clear();
                if (InnerPoints.Count > 0)
                {
                    PathGeometry.AddGeometry(_spline);
                    CreateSplitters();

                    var lineGeo = new LineGeometry(_centerLineFixedPoint, _centerLineMovablePoint);
                    PathGeometry.AddGeometry(lineGeo);
                }
            }
        }

        /// <summary>
        /// Cuts the outline with 20 lines perpendicular to the center line, at the middle of each
        /// of 20 equal slices. It pairs the crossings on each side and records each chord's length.
        /// </summary>
        private void CreateSplitters()
        {
            if (_spline != null && !_centerLineFixedPoint.IsEmpty() && !_centerLineMovablePoint.IsEmpty())
            {
                // Vector from the fixed end to the movable end.
                var value = _centerLineMovablePoint - _centerLineFixedPoint;
                // Together with the next line, this gives a reference vector pointing left
                // (negative X) from the fixed end, as long as its X is above -50.
                var zero = new Point(-50, _centerLineFixedPoint.Y);
                var zeroCenterVector = zero - _centerLineFixedPoint;
                // Signed angle in degrees; a center line pointing straight up on screen, such as
                // (0,-1) against (-1,0), gives 90.
                double zeroVectorToValueAngle = Vector.AngleBetween(zeroCenterVector, value);
                // Tilt of the center line from vertical: 0 when it points straight up.
                double angleToVertical = 90 - zeroVectorToValueAngle;
                Logger.WriteLineInfo("angleToVertical is {0}", angleToVertical);
                double lineLen = value.Length / 20;
                // Reset before matching, so a failed match leaves no stale lengths.
                HorizontalSplitterLegths = new Dictionary<int, float>(20);
                var horizontalAxisGeo = new PathGeometry();//from left to right
                // Each line spans absolute X from -50 to 50 and is rotated about the fixed end, by
                // minus the tilt, so that it lies perpendicular to the center line.
                for (int i = 1; i <= 20; ++i)
                {
                    double num = _centerLineFixedPoint.Y - lineLen * (i - 1) - lineLen / 2.0;
                    var lineGeo = new LineGeometry(new Point(-50, num), new Point(50, num));
                    lineGeo.Transform = new RotateTransform(-angleToVertical, _centerLineFixedPoint.X, _centerLineFixedPoint.Y);
                    horizontalAxisGeo.AddGeometry(lineGeo);
                }
                // Every line that crosses the closed outline in two places adds two points.
                var intersectPoints = GetIntersectionPoints(horizontalAxisGeo, _spline);
                
                var leftPoints = new List<Point>();
                var rightPoints = new List<Point>();

                // A crossing goes to the left group when the center line vector is at zero or more
                // degrees, counterclockwise, from the vector between the center line's midpoint
                // and the crossing. Both are scaled by the same factor, so the direction is
                // unchanged.
                foreach (var point in intersectPoints)//split the points into 2 groups: left and right  
                {
                    Point actualCtrlPoint = point;
                    actualCtrlPoint.X *= 1000;
                    actualCtrlPoint.Y *= 1000;
                    var splitterVector = actualCtrlPoint - new Point((_centerLineFixedPoint.X + _centerLineMovablePoint.X) / 2 * 1000, (_centerLineFixedPoint.Y + _centerLineMovablePoint.Y) / 2 * 1000);
                    double valueAngle = Vector.AngleBetween(splitterVector, value);
                    // With the center line pointing up, a crossing to its left on screen gives a
                    // positive angle, and one to its right gives a negative angle.
                    if (valueAngle >= 0)
                        leftPoints.Add(point);
                    else
                        rightPoints.Add(point);
                }

                // RotaeY undoes the rotation and returns each crossing's position along the center
                // line. Sorting by it runs from the movable end toward the fixed end, so key 1 is
                // the chord nearest the movable end and key 20 the one nearest the fixed end.
                var finalLeftPoint = leftPoints.OrderBy(x => RotaeY(x, _centerLineFixedPoint, angleToVertical * Math.PI / 180)).ToList();//in the same order.
                var finalRightPoint = rightPoints.OrderBy(point => RotaeY(point, _centerLineFixedPoint, angleToVertical * Math.PI / 180)).ToList();
                // Pairs are trusted only when every line gave exactly one crossing on each side.
                // Tangent or extra crossings break the counts, and then no chords are drawn.
                if (finalLeftPoint.Count == finalRightPoint.Count && finalLeftPoint.Count == 20)
                {
                    for (int i = 0; i < 20; ++i)
                    {
                        HorizontalSplitterLegths[i + 1] = (float)(finalLeftPoint[i] - finalRightPoint[i]).Length;
                        PathGeometry.AddGeometry(new LineGeometry(finalLeftPoint[i],finalRightPoint[i]));
                    }
                    Logger.WriteLineInfo("Simpson path finalLeftPoint.Count={0}, finalRightPoint.Count = {1}", finalLeftPoint.Count, finalRightPoint.Count);
                }
                else
                {
                    Logger.WriteLineWarning("Invalid simpson spline. finalLeftPoint.Count={0}, finalRightPoint.Count = {1}", finalLeftPoint.Count, finalRightPoint.Count);
                }
            }
        }

        /// <summary>
        /// Returns the Y a point had before being rotated by theta, in radians, about cenPoint.
        /// This inverts the rotation used for the chord lines, so at theta 0 it returns point.Y
        /// unchanged.
        /// </summary>
        private static double RotaeY(Point point, Point cenPoint, double theta)
        {
            return Math.Sin(theta) * (point.X - cenPoint.X) + Math.Cos(theta) * (point.Y - cenPoint.Y) + cenPoint.Y;
        }


        /// <summary>
        /// Finds crossings by widening both geometries to thin strokes and intersecting their
        /// areas. Each small overlap piece gives one point at the center of its bounds.
        /// </summary>
        private static Point[] GetIntersectionPoints(Geometry g1, Geometry g2)
        {
            // A stroke width of 0.01 keeps each overlap small, so its center lies close to the
            // true crossing.
            Geometry bg1 = g1.GetWidenedPathGeometry(new Pen(Brushes.Black, 0.01));
            Geometry bg2 = g2.GetWidenedPathGeometry(new Pen(Brushes.Black, 0.01)); //0.01mm

            var cg = new CombinedGeometry(GeometryCombineMode.Intersect, bg1, bg2);

            // The returned path consists of sub-paths; one for each intersection.
            PathGeometry pg = cg.GetFlattenedPathGeometry();

            // Put the centers of each sub-path into an array.
            var points = new Point[pg.Figures.Count];
            for (int i = 0; i < pg.Figures.Count; i++)
            {
                System.Windows.Rect r = new PathGeometry(new[] { (pg.Figures[i]) }).Bounds;    //0.01mm
                points[i] = new Point(r.Left + (r.Width / 2), r.Top + (r.Height / 2));
            }

            return points;
        }

        /// <summary>
        /// Samples a spline through the source points, returns it as one closed, filled polyline
        /// figure starting at the first source point, and hands back the samples through
        /// splinePoints. Returns null, with length 0, when there are no source points.
        /// </summary>
        private PathGeometry CreateSpline(IReadableList<Point> sourcePoints,
                                    double tension,
                                    IReadableList<double> tensions,
                                    bool isClosed,
                                    bool isFilled,
                                    double tolerance,
                                    ref double length,
                                    ref PointCollection splinePoints)
        {
            length = 0;
            if (sourcePoints == null || sourcePoints.Count<1) return null;
            var pointsTemp = new Point[0];
            IReadableList<Point> pts = Spline.Create(sourcePoints, tension, tensions,
                                               isClosed, tolerance, true, out length, pointsTemp);

            var pls = new PolyLineSegment { Points = new PointCollection(pts) };
            var pf = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = sourcePoints[0]
            };
            pf.Segments.Add(pls);

            var geometry = new PathGeometry();
            geometry.Figures.Add(pf);
            splinePoints = new PointCollection(pts);
            return geometry;
        }

        /// <summary>
        /// Joins the points with straight lines into one figure. The length includes the closing
        /// edge only for closed shapes of three or more points; for example, the unit square
        /// (0,0),(1,0),(1,1),(0,1) gives 3 + 1 = 4.
        /// </summary>
        private PathGeometry CreateLine(PointCollection pts,
                                    bool isClosed,
                                    ref double length,
                                    ref PointCollection splinePoints)
        {
            length = 0;
            // An empty input leaves splinePoints untouched and returns null.
            if (pts == null || pts.Count < 1) return null;
            var pls = new PolyLineSegment();
            var pf = new PathFigure
            {
                IsClosed = isClosed,
                IsFilled = true,
                StartPoint = pts[0]
            };
            pls.Points = pts;
            pf.Segments.Add(pls);

            var geometry = new PathGeometry();
            geometry.Figures.Add(pf);
            for (int i = 1; i < pts.Count; i++)
            {
                length += (pts[i] - pts[i - 1]).Length;
            }
            if (isClosed && pts.Count > 2)
            {
                length += (pts[pts.Count-1] - pts[0]).Length;
            }
            splinePoints = new PointCollection(pls.Points);
            return geometry;
        }


        /// <summary>
        /// Samples one cubic piece of a cardinal spline from pt1 to pt2, adds the samples to points
        /// and returns the sampled length. The tangents at pt1 and pt2 are t1·(pt2−pt0) and
        /// t2·(pt3−pt1).
        /// </summary>
        protected static double Segment(IList<Point> points,
                                         Point pt0,
                                         Point pt1,
                                         Point pt2,
                                         Point pt3,
                                         double t1, // 将slope数组中pt1对应的值
                                         double t2, // 将slope数组中pt2对应的值
                                         double tolerance)
        {
            double length = 0;
            // Tangent at pt1 and, below, at pt2, both scaled by their tension.
            double cX1 = t1 * (pt2.X - pt0.X);
            double cY1 = t1 * (pt2.Y - pt0.Y);

            double cX2 = t2 * (pt3.X - pt1.X);
            double cY2 = t2 * (pt3.Y - pt1.Y);

            // Setup the coefficients.
            double a = cX1 + cX2 + 2 * pt1.X - 2 * pt2.X;
            // The coefficients make the cubic start at pt1 (t=0) and end at pt2 (t=1), with the
            // given tangents at each end.
            double b = cY1 + cY2 + 2 * pt1.Y - 2 * pt2.Y;
            double c = -2 * cX1 - cX2 - 3 * pt1.X + 3 * pt2.X;
            double d = -2 * cY1 - cY2 - 3 * pt1.Y + 3 * pt2.Y;
            // store the polynomial
            double e = cX1;
            double f = cY1;
            double g = pt1.X;
            double h = pt1.Y;

            // guestimate the number of divisions required.
            int parts = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);

            // The samples run over t = i/(parts−1), so the last one lands exactly on pt2. Example:
            // (0,0) to (1,0) at tolerance 0.25 gives 4 parts and samples at t = 1/3, 2/3, 1. Fewer
            // than 2 parts adds nothing and returns 0.
            for (int i = 1; i < parts; i++)
            {
                double t = (double)i / (double)(parts - 1);
                var p = new Point
                    (a * t * t * t + c * t * t + e * t + g,
                     b * t * t * t + d * t * t + f * t + h);
                if (i == 1)
                {
                    // The first sample is measured from pt1, and later ones from the previously
                    // added point.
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

        /// <summary>
        /// Selects the inner point nearest the given position and the index range a drag will move.
        /// This needs an odd point count, so that there is a single middle (apex) point.
        /// </summary>
        public bool ChooseControlPoint(Point point)
        {
            int count = InnerPoints.Count;
            if (count < 0 || count % 2 == 0)
            {
                return false;
            }
            // Average spacing between consecutive points, without the closing edge.
            double speAverageDis = 0;
            for (int i = 1; i < count; ++i)
            {
                speAverageDis += (InnerPoints[i] - InnerPoints[i - 1]).Length;
            }
            speAverageDis /= (count - 1);

            int controlIndex = 0;
            double minDis = (point - InnerPoints[0]).LengthSquared;
            for (int i = 1; i < count; ++i)
            {
                double dis = (point - InnerPoints[i]).LengthSquared;
                if (dis < minDis)
                {
                    minDis = dis;
                    controlIndex = i;
                }
            }
            minDis = Math.Sqrt(minDis);
            // The range grows with distance from the nearest point, relative to the spacing.
            // Example: 11 points, spacing 10 and distance 30 give atan(1)/π·11 = 2.75, so an
            // offset of 2.
            int offset = (int)(Math.Atan(minDis / speAverageDis / 3) / Math.PI * count);
            int halfCount = count >> 1;

            // The cap keeps the range inside half the outline; atan alone keeps it under count/2.
            offset = offset > (halfCount - 1) ? halfCount - 1 : offset;
            int start = controlIndex - offset;
            int end = controlIndex + offset;

            // End points keep their own end of the range.
            if (controlIndex == 0 || (count - 1) == controlIndex)
            {
                start = controlIndex == 0 ? controlIndex : start;
                end = (count - 1) == controlIndex ? controlIndex : end;
            }
            else if (controlIndex < halfCount)
            {
                start = start <= 0 ? 1 : start;
                end = end >= (halfCount - 1) ? (halfCount - 1) : end;
            }
            else if (controlIndex > halfCount)
            {
                start = start < (halfCount + 1) ? (halfCount + 1) : start;
                end = end > (count - 2) ? (count - 2) : end;
            }
            else
            {
                // The apex moves every interior point; with 11 points that is indices 1 to 9.
                start = 1;
                end = (count - 2);
            }
            MovablePointsInfo = new MovablePointsInfo { Index = controlIndex, Start = start, End = end };
            MoveBasedPoint = point;
            return true;
        }

        /// <summary>
        /// Moves the chosen range by the pointer's change since the last call, then refreshes the
        /// end and apex points and rebuilds the outline.
        /// </summary>
        public void UpdateControlPoints(Point point)
        {
            int count = InnerPoints.Count;
            if (count < 0 || count % 2 == 0) return;
            int halfCount = count >> 1;
            int index = MovablePointsInfo.Index;
            if (!(MovablePointsInfo != null && index >= 0 && index < count)) return;
            if (point.AlmostEquals(MoveBasedPoint)) return;
            var diff = point - MoveBasedPoint;
            double weightTemp;
            int start = MovablePointsInfo.Start;
            int end = MovablePointsInfo.End;

            // Apex drag: points are stretched away from the baseline through the first and last
            // points, along the drag direction. The scale is the apex's new distance over its old
            // one.
            if (index == halfCount)
            {
                #region Line Equation
                // Machine epsilon keeps the slope's denominator from being exactly zero when the
                // first and last points share an X.
                double x0 = 2.2204e-16;
                double Ak = (InnerPoints[0].Y - InnerPoints[count - 1].Y) / (InnerPoints[0].X - InnerPoints[count - 1].X + x0);
                double Bk = (InnerPoints[0].Y - Ak * InnerPoints[0].X);
                #endregion
                #region Line 1: crossPoint with the Line Equation
                double X0;
                double boldY0 = 0, boldY;
                // A vertical drag projects straight down to the baseline; otherwise the projection
                // runs along a line with the drag's slope.
                if (diff.X.AlmostEquals(0))
                {
                    X0 = InnerPoints[index].X;
                }
                else
                {
                    boldY0 = diff.Y / diff.X;
                    boldY = InnerPoints[index].Y - boldY0 * InnerPoints[index].X;
                    X0 = -(Bk - boldY) / (Ak - boldY0);
                }
                var Y0 = Ak * X0 + Bk;
                #endregion

                var x1 = InnerPoints[index].X + diff.X;
                var y1 = InnerPoints[index].Y + diff.Y;
                var point1 = new Point(x1, y1);
                // Example: baseline y=0, apex (0,−100) dragged by (0,−10) gives 110/100 = 1.1. A
                // point at (20,−50) then projects to (20,0) and moves to (20,−55).
                var weight = Math.Sqrt(Math.Pow(x1 - X0, 2) + Math.Pow(y1 - Y0, 2)) / Math.Sqrt(Math.Pow(InnerPoints[index].X - X0, 2) + Math.Pow(InnerPoints[index].Y - Y0, 2));

                InnerPoints[index] = point1;

                for (int i = start; i <= end; i++)
                {
                    if (i == index)
                        continue;
                    if (diff.X.AlmostEquals(0))
                    {
                        X0 = InnerPoints[i].X;
                        Y0 = Ak * X0 + Bk;
                    }
                    else
                    {
                        boldY = InnerPoints[i].Y - boldY0 * InnerPoints[i].X;
                        X0 = -(Bk - boldY) / (Ak - boldY0);
                        Y0 = Ak * X0 + Bk;
                    }
                    x1 = X0 - weight * (X0 - InnerPoints[i].X);
                    y1 = Y0 - weight * (Y0 - InnerPoints[i].Y);
                    InnerPoints[i] = new Point(x1, y1);
                }
            }
            else
            {
                // Other drags move each point by 1/(distance in index + 0.2) of the drag, capped
                // at 1. So the chosen point moves fully, its neighbour by about 0.83 and the next
                // by about 0.45.
                double offsetXY = 0.2;
                for (int i = start; i <= end; i++)
                {
                    weightTemp = 1 / (Math.Abs(i - index) + offsetXY);
                    weightTemp = weightTemp > 1 ? 1 : weightTemp;
                    Point newPoint = InnerPoints[i] + weightTemp * diff;
                    InnerPoints[i] = newPoint;
                }
            }

            // Storing the pointer here makes the next call apply only the new movement.
            MoveBasedPoint = point;
            LeftPoint = InnerPoints[0];
            RightPoint = InnerPoints[count - 1];
            ApexPoint = InnerPoints[count>>1];
            UpdateSpline();
        }

        #region static function
        /// <summary>
        /// Persistence hook that serializes only instances of this type; anything else gives null.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var foo = obj as SimpsonPathFeature;
            if (foo != null)
            {
                return foo.Serialize(xmlDocument);
            }
            return null;
        }

        /// <summary>
        /// Persistence hook that builds an instance through the protected constructor and restores
        /// it from the element, with no context.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var foo = new SimpsonPathFeature();
                foo.Initailize(xmlElement, null);
                return foo;
            }
            return null;
        }
        #endregion
    }
}
