/*
 * Maps between logical image points and (beam angle in degrees, depth) for a linear trapezoid
 * view. It uses the same vertex and radius rule as LinearTVBoundary, so the outline and the
 * coordinates agree.
 */
using System;
using Alsaren.DataTypes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;

namespace Alsaren.Models.TView
{
	public class LinearTVTissuePhysicalCoordinate : ConvexTissuePhysicalCoordinate
	{
		private static readonly DPoint InvalidPoint = new DPoint(double.NaN, double.NaN);

		public LinearTVTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory)
			: base(factory)
		{
		}

		public override DPoint Convert(DPoint pointInLogical)
		{
			// The angle is measured from the vertex at (0, -ZeroRadius) against the y axis. The
			// depth is the distance from the vertex minus ZeroRadius / cos(angle). Example:
			// ZeroRadius 10 and point (0, 5) give angle 0 and depth 15 - 10 = 5.
			double ang = Math.Atan2(pointInLogical.X, pointInLogical.Y + ZeroRadius);
			double dep = Math.Sqrt(Math.Pow(pointInLogical.X, 2) + Math.Pow(pointInLogical.Y + ZeroRadius, 2)) - ZeroRadius / Math.Cos(ang);
			double beam = ToDegrees(ang);
			return new DPoint(beam, dep);
		}

		public override DPoint ConvertBack(DPoint pointInPhysical)
		{
			// Inverse of Convert: rebuilds the radius from depth and angle, then projects it back
			// from the vertex.
			double ang = pointInPhysical.X * Math.PI / 180.0;
			double r = pointInPhysical.Y + ZeroRadius / Math.Cos(ang);
			double x = r * Math.Sin(ang);
			double y = r * Math.Cos(ang) - ZeroRadius;
			return new DPoint(x, y);
		}

		protected override IDownloadContext GetContext(IPhysicalCoordinateFactory factory, IVisualArea area)
		{
			return factory.GetContext(CoordinateContextType.LinearTvTissue, area);
		}

		public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
		{
			// The whole download runs under the update lock, and a missing factory fails before
			// any base work is done.
			using (LockOnUpdating())
			{
				if (Factory == null)
				{
					throw new InvalidOperationException("Factory not exists");
				}

				var c = this.GetContext(Factory, area);
				return base.Download(area, logicalCoordinate);
			}
		}

		protected override IImageBoundary GenerateImageBoundary()
		{
			LinearTVBoundary boundary = new LinearTVBoundary(this.Width, this.BeamPosition, this.DepthStart, this.DepthEnd, this.ZeroRadius);
			return boundary;
		}

		public override bool CheckBoundary(IImageBoundary boundary)
		{
			// Requires the exact type, so subclasses of LinearTVBoundary are rejected.
			return boundary.GetType() == typeof(LinearTVBoundary);
		}
	}
}
