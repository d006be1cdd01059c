/*
 * Builds the outline of a linear TV image in logical coordinates and draws it as a closed WPF
 * geometry. The constructor puts the four corners at ±half the width angle, with radii extended by
 * zeroRadius / cos(half width). It samples the bottom edge ray by ray at distance depthEnd +
 * |zeroRadius / cos(angle)| around a vertex at (0, -zeroRadius). ToGeometry joins corners and
 * samples, and equality and hashing use only the four constructor inputs.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.TView
{
    public class LinearTVBoundary : ConvexBoundary
    {
        private readonly double _widthAngle;
        private readonly double _depthStart;
        private readonly double _depthEnd;
        private readonly double _zeroRadius;
        private const int SampleCount = 100;

        public LinearTVBoundary(double widthAngle, double depthStart, double depthEnd, double zeroRadius)
        {
            // other param
            _widthAngle = widthAngle;
            _depthStart = depthStart;
            _depthEnd = depthEnd;
            _zeroRadius = zeroRadius;

            // width in radius
            double widthRadius = widthAngle * Math.PI / 180;
            // depth
            double depthStartInRadius = depthStart + zeroRadius / Math.Cos(widthRadius / 2);
            double depthEndInRadius = depthEnd + zeroRadius / Math.Cos(widthRadius / 2);
            // angle
            double startAngle = - widthRadius / 2;
            double endAngle = widthRadius / 2;
            // angle unit
            double angleUnit = widthRadius / SampleCount;
            // SampleCount points cover angles from the left edge up to one step short of the right
            // edge (29.4° for width 60), moving left to right; ToGeometry adds BottomRight to
            // close the gap.
            Point[] bottomBoundaries = new Point[SampleCount];
            for (int i = 0; i < SampleCount; i++)
            {
                double angle = startAngle + angleUnit * i;

                // For zeroRadius ≥ 0 the y value works out to depthEnd·cos(angle), so the first
                // sample coincides with BottomLeft and angle 0 gives (0, depthEnd).
                double d = depthEnd + Math.Abs(zeroRadius / Math.Cos(angle));
                // (r*sin(angl), r*cos(angl)-zeroRadius)
                double left = d * Math.Sin(angle);
                double top = d * Math.Cos(angle) - zeroRadius;
                bottomBoundaries[i] = new Point(left, top);
            }

            Vertex = new Point(0, -zeroRadius);
            TopLeft = new Point(depthStartInRadius * Math.Sin(startAngle), depthStartInRadius * Math.Cos(startAngle) - zeroRadius);
            TopRight = new Point(depthStartInRadius * Math.Sin(endAngle), depthStartInRadius * Math.Cos(endAngle) - zeroRadius);
            BottomLeft = new Point(depthEndInRadius * Math.Sin(startAngle), depthEndInRadius * Math.Cos(startAngle) - zeroRadius);
            BottomRight = new Point(depthEndInRadius * Math.Sin(endAngle), depthEndInRadius * Math.Cos(endAngle) - zeroRadius);

            BottmRightToBottomLeft = bottomBoundaries;
        }

        /// <summary>
        /// Compares only the four constructor inputs, exactly and without tolerance.
        /// </summary>
        protected override bool EqualTo(BoundaryBase other)
        {
            if (other is LinearTVBoundary tvBoundary)
            {
                return _widthAngle == tvBoundary._widthAngle &&
                       _depthStart == tvBoundary._depthStart &&
                       _depthEnd == tvBoundary._depthEnd &&
                       _zeroRadius == tvBoundary._zeroRadius;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return _widthAngle.GetHashCode()  ^
                   _depthStart.GetHashCode() ^
                   _depthEnd.GetHashCode() ^
                   _zeroRadius.GetHashCode();
        }

        public Point[] BottmRightToBottomLeft { get; set; }

        /// <summary>
        /// The figure goes from TopLeft to BottomLeft, along the bottom samples to BottomRight, up
        /// to TopRight and straight back to TopLeft. Both top corners sit at height
        /// depthStart·cos(half width), so the top edge is a horizontal segment.
        /// </summary>
        public override Geometry ToGeometry()
        {
            StreamGeometry sg = new StreamGeometry();

            using (StreamGeometryContext sgc = sg.Open())
            {
                sgc.BeginFigure(TopLeft, true, true);
                sgc.LineTo(BottomLeft, true, true);
                sgc.PolyLineTo(BottmRightToBottomLeft, true, false);
                sgc.LineTo(BottomRight, true, true);
                sgc.LineTo(TopRight, true, true);
                sgc.LineTo(TopLeft, true, true);
            }
            return sg;
        }
    }
}
