/*
 * Finds where a needle line crosses the visible image area and publishes the two crossing points
 * as a PointCollection for NeedleEnhanceView. The visible area is the bounding rectangle of the
 * image boundary intersected with the viewport region. OnUpdate first clips the needle at the
 * bottom edge when it starts below that edge. It then looks for one crossing on the side chosen by
 * BorderSide or on the top edge, and another on the bottom edge or the opposite side. The
 * collection stays null unless both crossings are found.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.AdditionalFeatures.NeedleEnhance;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;

namespace Alsaren.Modules.RenderModule.View.Adorners.NeedleEnhance
{
    public class NeedleEnhanceViewModel:SychroAdornerViewModel<Alsaren.Models.AdditionalFeatures.NeedleEnhance.NeedleEnhance>
    {
        public PointCollection PointCollection
        {
            get { return _pointCollection; }
            private set
            {
                _pointCollection = value;
                // Raised on every assignment, including null, so the view is told to redraw or
                // clear its line.
                RaisePropertyChanged(()=>PointCollection);
            }
        }


        public NeedleEnhanceViewModel(Alsaren.Models.AdditionalFeatures.NeedleEnhance.NeedleEnhance adorner, IViewPort viewPort)
            : base(adorner, viewPort)
        {

        }

        #region Overrides of AdornerViewModelBase

        protected override void OnUpdate(bool viewPortChanged)
        {
            // Without an image boundary nothing is recomputed and the last collection stays.
            if (ViewPort.ImageBoundary == null)
                return;


            var imageBoundary = new CombinedGeometry()
                {
                    GeometryCombineMode = GeometryCombineMode.Intersect,
                    Geometry1 = ViewPort.ImageBoundary.ToGeometry(),
                    Geometry2 = new RectangleGeometry(new Rect(ViewPort.Region.TopLeft,ViewPort.Region.BottomRight))
                };

            // Only Bounds of this combined shape is used below, the axis-aligned rectangle that
            // encloses it.
            var geometryBound = imageBoundary;
            var needlineLine = new Line(Adorner.StartPoint, Adorner.EndPoint);

            var interSectionPoint = default(Point?);

            // A start below the bottom edge (larger Y) replaces the end with the point where the
            // infinite needle line meets the bottom edge, keeping the original start.
            if (needlineLine.StartPoint.Y > geometryBound.Bounds.BottomLeft.Y)
            {
                interSectionPoint = GetLineInterSectionPoint(needlineLine,
                    new Line(geometryBound.Bounds.BottomLeft, geometryBound.Bounds.BottomRight)) ?? default(Point);
                needlineLine = new Line(Adorner.StartPoint, interSectionPoint.Value);
            }


            // Cleared first so it stays null when either crossing is missing.
            PointCollection =null;

            // BorderSide true makes temp1 the left edge and temp2 the right edge, and false swaps
            // them; temp3 is the top edge and temp4 the bottom edge.
            var temp1 = Adorner.BorderSide ? new Line(geometryBound.Bounds.TopLeft, geometryBound.Bounds.BottomLeft) : new Line(geometryBound.Bounds.TopRight, geometryBound.Bounds.BottomRight);
            var temp2 = Adorner.BorderSide ? new Line(geometryBound.Bounds.TopRight, geometryBound.Bounds.BottomRight) : new Line(geometryBound.Bounds.TopLeft, geometryBound.Bounds.BottomLeft);
            var temp3 = new Line(geometryBound.Bounds.TopLeft, geometryBound.Bounds.TopRight);
            var temp4 = new Line(geometryBound.Bounds.BottomLeft, geometryBound.Bounds.BottomRight);
            // The first point is the crossing with temp1, or with the top edge when temp1 is
            // missed.
            interSectionPoint = GetLineSegmentInterSectionPoint(needlineLine, temp1) ??
                                GetLineSegmentInterSectionPoint(needlineLine, temp3);
            if (interSectionPoint != null)
            {
                // The second point is the crossing with the bottom edge, or with temp2 when the
                // bottom edge is missed.
                var secondIntersectionPoint = GetLineSegmentInterSectionPoint(needlineLine, temp4) ??
                                              GetLineSegmentInterSectionPoint(needlineLine, temp2);
                if (secondIntersectionPoint != null)
                    PointCollection = new PointCollection(new[] { interSectionPoint.Value, secondIntersectionPoint.Value });
            }


        }



        /// <summary>
        /// Returns the crossing of the two infinite lines only when it lies on both segments, else
        /// null.
        /// </summary>
        private Point? GetLineSegmentInterSectionPoint(Line line1, Line line2)
        {
            Point? interSectionPoint = null;
            var interSectionPoint1 = GetLineInterSectionPoint(line1, line2);
            if (interSectionPoint1 != null)
            {
                // A point lies on a segment when its distances to the two ends add up to the
                // segment length: on (0,0)-(10,0), (4,0) gives 4+6=10 and passes, while (12,0)
                // gives 12+2=14 and fails.
                var isInline1 = NumericTools.AlmostEquals(((line1.StartPoint - interSectionPoint1.Value).Length) + ((line1.EndPoint - interSectionPoint1.Value).Length), SpatialRelations.Length(line1));
                var isInline2 = NumericTools.AlmostEquals(((line2.StartPoint - interSectionPoint1.Value).Length) + ((line2.EndPoint - interSectionPoint1.Value).Length), SpatialRelations.Length(line2));
                if (isInline1 && isInline2)
                    interSectionPoint = interSectionPoint1;
            }
            return interSectionPoint;

        }

        /// <summary>
        /// Writes each line as a·x + b·y = c and solves the pair by Cramer's rule; a determinant
        /// near zero means the lines are parallel or coincident, and null is returned.
        /// </summary>
        private Point? GetLineInterSectionPoint(Line line1, Line line2)
        {
            Point? interSectionPoint = null;
            double a1 = line1.EndPoint.Y - line1.StartPoint.Y;
            double b1 = line1.StartPoint.X - line1.EndPoint.X;
            double c1 = a1 * line1.StartPoint.X + b1 * line1.StartPoint.Y;
            double a2 = line2.EndPoint.Y - line2.StartPoint.Y;
            double b2 = line2.StartPoint.X - line2.EndPoint.X;
            double c2 = a2 * line2.StartPoint.X + b2 * line2.StartPoint.Y;
            var d = (a1 * b2 - a2 * b1);
            if (!NumericTools.AlmostEquals(d, 0))
            {
                // For (0,0)-(2,2) and (0,2)-(2,0): a1=2, b1=-2, c1=0, a2=-2, b2=-2, c2=-4 and
                // d=-8, giving x=(0-8)/-8=1 and y=(-8-0)/-8=1.
                var x = (b2 * c1 - b1 * c2) / d;
                var y = (a1 * c2 - a2 * c1) / d;
                interSectionPoint = new Point(x, y);
            }
            return interSectionPoint;
        }
        #endregion


        /// <summary>
        /// Backing field for PointCollection; it is written only through the property, so every
        /// change raises PropertyChanged.
        /// </summary>
        private PointCollection _pointCollection;
    }
}
