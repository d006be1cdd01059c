/*
 * Builds the outline of a convex scan sector whose near edge is shifted per ray by
 * ConvexTVTissuePhysicalCoordinate.DistanceToPribe. The constructor samples 101 points along each
 * of the near and far arcs and derives the corners from them, all in one pass. ToGeometry then
 * joins these points into a closed WPF StreamGeometry. EqualTo, AlmostEqualTo and GetHashCode
 * compare the stored constructor arguments rather than the computed points.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.DataTypes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class ConvexTVBoundary : ConvexBoundary
    {
        private readonly double _depthStart;
        private readonly double _depthEnd;
        /// <summary>
        /// Every computed point has this subtracted from its Y, so all rays fan out from the Vertex
        /// at (0, -zeroRadius).
        /// </summary>
        private readonly double _zeroRadius;
        private readonly double _originalRocx;
        private readonly double _originalZeroRadius;
        public DPoint[] TopLetfToTopRight{ get; set; }
        public DPoint[] BottmLeftToBottomRight { get; set; }
        /// <summary>
        /// Read only by the equality members; the constructor takes its angles from the
        /// beamPosition argument instead.
        /// </summary>
        public double _beamPosition;

        /// <summary>
        /// Number of angular steps. Each arc gets SampleCount + 1 points, so both sector edges are
        /// included.
        /// </summary>
        private const int SampleCount = 100;

        public ConvexTVBoundary(double widthAngle, double beamPosition, double depthStart, double depthEnd,
            double zeroRadius, double originalRocx, double originalZeroRadius):base(widthAngle)
        {
            _depthStart = depthStart;
            _beamPosition = beamPosition;
            _depthEnd = depthEnd;
            _zeroRadius = zeroRadius;
            _originalRocx = originalRocx;
            _originalZeroRadius = originalZeroRadius;

            // Width and beam position arrive in degrees and are converted to radians for Math.Sin
            // and Math.Cos.
            double widthBoundary = NumericTools.ToRadians(widthAngle);
            double beamPositionBoundary = NumericTools.ToRadians(beamPosition);

            // The sector is centred on the beam position. For a width of 60 and a beam position of
            // 0, left is -30 degrees and each slice is 0.6 degrees, so i = 50 is the centre ray
            // and i = 100 is +30.
            double left = -widthBoundary / 2 + beamPositionBoundary;
            double angleSlice = widthBoundary / SampleCount;

            var xArray = new DPoint[SampleCount + 1];
            var yArray = new DPoint[SampleCount + 1];

            for (int i = 0; i <= SampleCount; ++i)
            {
                double angle = left + angleSlice * i;

                // The per-ray offset is added to the start depth, and the end depth receives the
                // same offset. Along every ray the band between the near and far arcs therefore
                // keeps the thickness depthEnd - depthStart.
                double temp_depthStart = depthStart + ConvexTVTissuePhysicalCoordinate.DistanceToPribe(angle, originalRocx,
                                              originalZeroRadius);
                double temp_depthEnd = depthEnd + temp_depthStart - depthStart;
                // The angle is measured from the +Y axis, so a positive angle gives positive X.
                // xArray holds the near-arc points and yArray the far-arc points, each as full X,Y
                // pairs.
                xArray[i] = new DPoint((temp_depthStart) * Math.Sin(angle), (temp_depthStart) * Math.Cos(angle) - zeroRadius);
                yArray[i] = new DPoint((temp_depthEnd) * Math.Sin(angle), (temp_depthEnd) * Math.Cos(angle) - zeroRadius);

            }


            Vertex = new DPoint(0, -zeroRadius);
            // The corners are the first and last samples, so they lie exactly on the sector edges
            // at left and left + width.
            TopLeft = xArray[0];
            TopRight = xArray[SampleCount];
            BottomLeft = yArray[0];
            BottomRight = yArray[SampleCount];

            TopLetfToTopRight = xArray;
            BottmLeftToBottomRight = yArray;
        }

        /// <summary>
        /// The approximate comparison also checks the beam position, unlike GetHashCode.
        /// </summary>
        public override bool AlmostEqualTo(BoundaryBase other, double precision)
        {
            // Any other type, a plain ConvexBoundary included, gives false, as does null, because
            // the as-cast yields null.
            var convexBoundary = other as ConvexTVBoundary;
            if (convexBoundary != null)
            {
                return NumericTools.AlmostEquals(Angle, convexBoundary.Angle, precision)
                    && NumericTools.AlmostEquals(_depthEnd, convexBoundary._depthEnd, precision)
                    && NumericTools.AlmostEquals(_zeroRadius, convexBoundary._zeroRadius, precision)
                    && NumericTools.AlmostEquals(_originalRocx, convexBoundary._originalRocx, precision)
                    && NumericTools.AlmostEquals(_originalZeroRadius, convexBoundary._originalZeroRadius, precision)
                    && NumericTools.AlmostEquals(_beamPosition, convexBoundary._beamPosition, precision)
                    ;
            }

            return false;
        }

        protected override bool EqualTo(BoundaryBase other)
        {
            var convexBoundary = other as ConvexTVBoundary;
            if (convexBoundary != null)
            {
                // Exact floating-point comparison of the constructor arguments. The computed
                // points are not compared because they follow from these values.
                return Angle == convexBoundary.Angle
                       && _depthStart == convexBoundary._depthStart
                       && _depthEnd == convexBoundary._depthEnd
                       && _zeroRadius == convexBoundary._zeroRadius
                       && _originalRocx == convexBoundary._originalRocx
                       && _originalZeroRadius == convexBoundary._originalZeroRadius
                       && _beamPosition == convexBoundary._beamPosition;
            }

            return false;
        }

        public override Geometry ToGeometry()
        {
            StreamGeometry sg = new StreamGeometry();
            using (StreamGeometryContext sgc = sg.Open())
            {
                // The path runs from top-left down to bottom-left, along the far arc left to
                // right, up to top-right, and back along the near arc right to left. The figure is
                // filled and closed, which joins the last point back to TopLeft.
                sgc.BeginFigure(TopLeft, true, true);
                sgc.LineTo(BottomLeft, true, true);
                sgc.PolyLineTo(BottmLeftToBottomRight.Select(p => (Point)p).ToArray(), true, false);
                sgc.LineTo(TopRight, true, true);
                // Enumerable.Reverse yields a reversed sequence and leaves the stored array in its
                // left-to-right order.
                sgc.PolyLineTo(TopLetfToTopRight.Reverse().Select(p => (Point)p).ToArray(), true, false);
            }
            return sg;
        }

        // ReSharper disable once NonReadonlyFieldInGetHashCode
        public override int GetHashCode()
        {
            // XOR of the hashes of the values EqualTo compares, excluding _beamPosition.
            // Boundaries that differ only in beam position therefore get the same hash.
            return Angle.GetHashCode()
                   ^ _depthStart.GetHashCode()
                   ^ _depthEnd.GetHashCode()
                   ^ _zeroRadius.GetHashCode()
                   ^ _originalRocx.GetHashCode()
                   ^ _originalZeroRadius.GetHashCode();
        }

    }
}
