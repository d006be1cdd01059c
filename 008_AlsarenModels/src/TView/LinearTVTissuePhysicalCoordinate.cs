/*
 * Linear TV variant of the convex tissue coordinate. It measures physical distance along each ray
 * starting at radius ZeroRadius / cos(angle) from the vertex, asks the factory for the
 * LinearTvTissue context and builds a LinearTVBoundary. Download's parameter handling comes
 * unchanged from the base class.
 */
using System;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;

namespace Alsaren.Models.TView
{
    public class LinearTVTissuePhysicalCoordinate : ConvexTissuePhysicalCoordinate
    {
        private static readonly Point InvalidPoint = new Point(double.NaN, double.NaN);

        public LinearTVTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory) : base(factory)
        {

        }

        /// <summary>
        /// Distance is the vertex radius minus ZeroRadius / cos(angle). Example with ZeroRadius 4:
        /// (3, 0) has angle ≈ 36.87°, radius 5 and ZeroRadius / cos = 5, so the result is (36.87,
        /// 0).
        /// </summary>
        public override Point Convert(Point pointInLogical)
        {
            double angle = Math.Atan2(pointInLogical.X, pointInLogical.Y + ZeroRadius);
            double distance = Math.Sqrt(Math.Pow(pointInLogical.X, 2) + Math.Pow(pointInLogical.Y + ZeroRadius, 2)) - ZeroRadius / Math.Cos(angle);

            double angleInDegrees = ToDegrees(angle);

            return new Point(angleInDegrees, distance);
        }

        /// <summary>
        /// Inverse of Convert; angleInDegrees holds radians. Example with ZeroRadius 4: (36.87, 0)
        /// gives radius 0 + 4 / 0.8 = 5, so the point is (3, 0).
        /// </summary>
        public override Point ConvertBack(Point pointInPhysical)
        {
            double angle = pointInPhysical.X;
            double distance = pointInPhysical.Y;

            //将physical坐标转为实际的坐标系(ZeroRadius为0时)
            double angleInDegrees = angle * Math.PI / 180;
            double distanceInCentimeter = distance + ZeroRadius / Math.Cos(angleInDegrees);

            double left = distanceInCentimeter * Math.Sin(angleInDegrees);
            double top = distanceInCentimeter * Math.Cos(angleInDegrees) - ZeroRadius;

            return new Point(left, top);
        }

        protected override IDownloadContext GetContext(IPhysicalCoordinateFactory factory, IVisualArea area)
        {
            return factory.GetContext(CoordinateContextType.LinearTvTissue, area);
        }

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            using (this.LockOnUpdating())
            {
                if (Factory == null)
                {
                    throw new InvalidOperationException("Factory not exists");
                }

                var linearTvCoordinateContext = GetContext(Factory, area);
                // base.Download does the work; it calls GetContext and GenerateImageBoundary
                // virtually, so it reads the LinearTvTissue context and produces a
                // LinearTVBoundary.
                return base.Download(area, logicalCoordinate);
            }
        }


        protected override IImageBoundary GenerateImageBoundary()
        {
            return new LinearTVBoundary(Width, DepthStart, DepthEnd, ZeroRadius);
        }

        /// <summary>
        /// Accepts only an exact LinearTVBoundary, not other ConvexBoundary types.
        /// </summary>
        public override bool CheckBoundary(IImageBoundary boundary)
        {
            return boundary.GetType() == typeof(LinearTVBoundary);
        }
    }
}
