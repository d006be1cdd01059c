/*
 * Builds the outline of a linear trapezoid-view image as a fan whose lines meet at a virtual
 * vertex zeroRadius above the origin. Each edge point lies at radius depth + zeroRadius /
 * cos(angle) from that vertex, which places it at y = depth * cos(angle). Depth 0 therefore maps
 * to a straight top edge on y = 0. The constructor fixes the four corners and a sampled curved
 * bottom edge, and ToGeometry joins them into one closed, filled figure.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.DataTypes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Utilities;

namespace Alsaren.Models.TView
{
	public class LinearTVBoundary : ConvexBoundary
	{
		private readonly double _depthStart;
		private readonly double _depthEnd;
		private readonly double _zeroRadius;
		private readonly double _beamPosition;
		private const int SampleCount = 100;
		public LinearTVBoundary(double widthAngle, double beamPosition, double depthStart, double depthEnd, double zeroRadius)
			: base(widthAngle)
		{
			this._beamPosition = beamPosition;
			this._depthStart = depthStart;
			this._depthEnd = depthEnd;
			this._zeroRadius = zeroRadius;
			// Width and beam position arrive in degrees; the covered angles run from posRad -
			// wRad/2 to posRad + wRad/2.
			double wRad = widthAngle*Math.PI/180.0;
			double posRad = beamPosition*Math.PI/180.0;
			double r1 = depthStart + zeroRadius/Math.Cos(-wRad/2.0 + posRad);
			double r2 = depthEnd + zeroRadius/Math.Cos(-wRad/2.0 + posRad);
			double startAngle = -wRad/2.0 + posRad;
			double endAngle = wRad/2.0 + posRad;
			// Example: a 60 degree width at position 0 starts at -30 degrees and steps 0.6
			// degrees, so the 100 samples end at 29.4 degrees; the exact right end is supplied by
			// BottomRight.
			double deltaAngle = wRad/SampleCount;//sampling
			DPoint[] bottomline = new DPoint[SampleCount];
			for (int i = 0; i < SampleCount; i++)
			{
				double ang = startAngle + deltaAngle*i;
				// Same radius rule as the corners, evaluated at the end depth.
				double rad = depthEnd + Math.Abs(zeroRadius/Math.Cos(ang));
				double x = rad*Math.Sin(ang);
				double y = rad*Math.Cos(ang) - zeroRadius;
				bottomline[i] = new DPoint(x, y);
			}

			// The shared apex of the fan, zeroRadius above the logical origin.
			Vertex = new DPoint(0, -zeroRadius);
			TopLeft = new DPoint(r1*Math.Sin(startAngle), r1*Math.Cos(startAngle) - zeroRadius);
			BottomLeft = new DPoint(r2*Math.Sin(startAngle), r2*Math.Cos(startAngle) - zeroRadius);

			r1 = depthStart + zeroRadius/Math.Cos(wRad/2.0 + posRad);
			r2 = depthEnd + zeroRadius/Math.Cos(wRad/2.0 + posRad);

			TopRight = new DPoint(r1*Math.Sin(endAngle), r1*Math.Cos(endAngle) - zeroRadius);
			BottomRight = new DPoint(r2*Math.Sin(endAngle), r2*Math.Cos(endAngle) - zeroRadius);
			BottmRightToBottomLeft = bottomline;
		}

		public override bool AlmostEqualTo(BoundaryBase other, double precision)
		{
			var o = other as LinearTVBoundary;
			if (o != null)
			{
				// Uses the caller's precision for the angle and depths, but a fixed 1e-6 for the
				// zero radius.
				return NumericTools.AlmostEquals(Angle, o.Angle, precision)
					   && NumericTools.AlmostEquals(_depthStart, o._depthStart, precision)
					   && NumericTools.AlmostEquals(_depthEnd, o._depthEnd, precision)
					   && NumericTools.AlmostEquals(_zeroRadius, o._zeroRadius, 1e-6);
			}
			return false;
		}

		protected override bool EqualTo(BoundaryBase other)
		{
			var o = other as LinearTVBoundary;
			if (o != null)
			{
				// Exact comparison of all five constructor values. GetHashCode mixes four of them,
				// which still gives equal objects equal hashes.
				return Angle == o.Angle
					   && _depthStart == o._depthStart
					   && _depthEnd == o._depthEnd
					   && _zeroRadius == o._zeroRadius
					   && _beamPosition == o._beamPosition;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return Angle.GetHashCode() ^ (_depthStart.GetHashCode()) ^ _depthEnd.GetHashCode() ^
				   _zeroRadius.GetHashCode();
		}

		public override Geometry ToGeometry()
		{
			StreamGeometry sg = new StreamGeometry();

			using (StreamGeometryContext sgc = sg.Open())
			{
				sgc.BeginFigure(TopLeft, true, true);
				sgc.LineTo(BottomLeft, true, true);
				// The bottom samples run from the left (start angle) toward the right, continuing
				// the path from BottomLeft before it closes through BottomRight, TopRight and
				// TopLeft.
				sgc.PolyLineTo(BottmRightToBottomLeft.Select(p => (Point)p).ToArray(), true, false);
				sgc.LineTo(BottomRight, true, true);
				sgc.LineTo(TopRight, true, true);
				sgc.LineTo(TopLeft, true, true);
			}
			return sg;
		}

		public DPoint[] BottmRightToBottomLeft { get; set; }
	}
}
