/*
 * Builds the outline of a convex TV image in logical coordinates from five scan values and draws
 * it as a closed WPF geometry. The constructor samples 101 evenly spaced ray angles across the
 * width. For each ray it takes the top distance from
 * ConvexTVTissuePhysicalCoordinate.DistanceToPribe and adds depthEnd for the bottom distance. Both
 * are converted to points around a vertex at (0, -zeroRadius). ToGeometry later joins the corner
 * points and the two sampled curves, and equality and hashing use only the five inputs.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class ConvexTVBoundary : ConvexBoundary
    {
        private readonly double _widthAngle;
        private readonly double _depthEnd;
        private readonly double _zeroRadius;
        private readonly double _originalRocx;
        private readonly double _originalZeroRadius;
        private const int SampleCount = 100;

        public ConvexTVBoundary(double widthAngle, double depthEnd, double zeroRadius, double originalRocx, double originalZeroRadius)
        {
            // other param
            _widthAngle = widthAngle;
            _depthEnd = depthEnd;
            _zeroRadius = zeroRadius;
            _originalRocx = originalRocx;
            _originalZeroRadius = originalZeroRadius;

            // width in radius
            double widthRadius = widthAngle.ToRadians();

            // angle            
            double startAngle = -widthRadius / 2;

            // angle unit
            double angleUnit = widthRadius / SampleCount;

            // The arrays hold SampleCount + 1 points so both edge rays are included; with
            // widthAngle 60 the angles run from -30° to +30° in steps of 0.6°, and index 100 lands
            // exactly on +30°.
            Point[] topBoundaries = new Point[101];
            Point[] bottomBoundaries = new Point[101];

            for (int i = 0; i < 101; i++)
            {
                double angle = startAngle + angleUnit * i;

                double distanceTop = ConvexTVTissuePhysicalCoordinate.DistanceToPribe(
                    angle, originalRocx, originalZeroRadius);
                double distanceBottom = depthEnd + distanceTop;

                // Polar to logical: x = r·sin(angle), y = r·cos(angle) - zeroRadius, so angle 0
                // points along +y from the vertex and positive angles go toward +x.
                topBoundaries[i] = new Point(distanceTop * Math.Sin(angle), distanceTop * Math.Cos(angle) - zeroRadius);
                bottomBoundaries[i] = new Point(distanceBottom * Math.Sin(angle), distanceBottom * Math.Cos(angle) - zeroRadius);
            }

            Vertex = new Point(0, -zeroRadius);
            TopLeft = topBoundaries[0];
            TopRight = topBoundaries[SampleCount];
            BottomLeft = bottomBoundaries[0];
            BottomRight = bottomBoundaries[SampleCount];

            TopLetfToTopRight = topBoundaries;
            BottmLeftToBottomRight = bottomBoundaries;
        }
        
        protected override bool EqualTo(BoundaryBase other)
        {
            // Compares only the five constructor inputs, exactly and without tolerance; the
            // sampled point arrays take no part in equality.
            if (other is ConvexTVBoundary tvBoundary)
            {
                return _widthAngle == tvBoundary._widthAngle &&
                       _depthEnd == tvBoundary._depthEnd &&
                       _zeroRadius == tvBoundary._zeroRadius &&
                       _originalRocx == tvBoundary._originalRocx &&
                       _originalZeroRadius == tvBoundary._originalZeroRadius;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return _widthAngle.GetHashCode() ^
                   _depthEnd.GetHashCode() ^
                   _zeroRadius.GetHashCode() ^
                   _originalRocx.GetHashCode() ^
                   _originalZeroRadius.GetHashCode();
        }

        public Point[] TopLetfToTopRight { get; set; }

        public Point[] BottmLeftToBottomRight { get; set; }

        /// <summary>
        /// Figure order is TopLeft down to BottomLeft, along the bottom samples from left to right,
        /// up to TopRight, then back along the reversed top samples; the closed flag joins the last
        /// point to TopLeft.
        /// </summary>
        public override Geometry ToGeometry()
        {
            StreamGeometry sg = new StreamGeometry();
            using (StreamGeometryContext sgc = sg.Open())
            {
                sgc.BeginFigure(TopLeft, true, true);
                sgc.LineTo(BottomLeft, true, true);
                sgc.PolyLineTo(BottmLeftToBottomRight, true, false);
                sgc.LineTo(TopRight, true, true);
                sgc.PolyLineTo(TopLetfToTopRight.Reverse().ToArray(), true, false);
            }
            return sg;
        }
    }
}
