/*
 * Extends the convex tissue coordinate with two extra scan values, OriginalRocx and
 * OriginalZeroRadius, which bend the near edge of the image boundary. Download reads these two
 * values from the scan coordinate and then delegates to the base Download. The base Download's
 * call to the virtual GenerateImageBoundary lands on the override here, which builds a
 * ConvexTVBoundary from all seven values. The static DistanceToPribe supplies the per-angle offset
 * that ConvexTVBoundary adds to each ray's start depth. Serialize and Deserialize add the two
 * extra values to the base XML attributes.
 */
using System;
using System.Globalization;
using System.Xml;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Render;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Parameters;
using Alsaren.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class ConvexTVTissuePhysicalCoordinate : ConvexTissuePhysicalCoordinate
    {
        public ConvexTVTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory)
            : base(factory)
        {
        }

        #region ITissuePhysicalCoordinate

        private double _originalzeroRadius;
        private double _originalRocx;

        /// <summary>
        /// Stored as read from the scan coordinate, without the Math.Abs and ×100 that the base
        /// Download applies to ZeroRadius. Like the base setters, this setter drops changes up to
        /// 0.000001 and otherwise calls TryUpdate.
        /// </summary>
        public double OriginalZeroRadius
        {
            get { return _originalzeroRadius; }
            protected set
            {
                if (NumericTools.AlmostEquals(_originalzeroRadius, value, 0.000001) == false)
                {
                    _originalzeroRadius = value;
                    TryUpdate();
                }
            }
        }

        public double OriginalRocx
        {
            get { return _originalRocx; }
            protected set
            {
                if (NumericTools.AlmostEquals(_originalRocx, value, 0.000001) == false)
                {
                    _originalRocx = value;
                    TryUpdate();
                }
            }
        }

        #endregion

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {

            // The extra values are set inside LockOnUpdating, and the base Download is called from
            // within the same block.
            using (LockOnUpdating())
            {
                if (Factory == null)
                {
                    throw new InvalidOperationException("Factory not exists");
                }

                IDownloadContext context = GetContext(Factory, area);

                IVisual visual = context.Visual;
                IMode mode = context.Mode;
                IThreeD threeD = mode as IThreeD;

                // A 3D mode that is not in its pre-3D state returns false before any value
                // changes; the base Download repeats the same check.
                if (threeD != null)
                {
                    if (threeD.InPre3D == false)
                    {
                        return false;
                    }
                }

                IRenderCache render = context.Rendering;
                if (render != null)
                {
                    var coordinate = (IConvexScanCoordinate)context.Coordinate;
                    // These must be set before base.Download, because base.Download ends by
                    // calling GenerateImageBoundary, which reads them.
                    OriginalRocx = coordinate.OrignalRocx;
                    OriginalZeroRadius = coordinate.OrignalZeroRadius;
                }
                else
                {
                    // Without a render cache, the two values keep their previous contents and
                    // base.Download still runs; there the same missing cache logs again and makes
                    // it return false.
                    Logger.WriteLineErrorIf(DebugCoordinate, "ConvexTVTissuePhysicalCoordinate Get RenderCache from mode:{0} failed ", mode.Name);
                }

                return base.Download(area, logicalCoordinate);
            }
        }

        /// <summary>
        /// Returns, scaled by 100, r = (x - zeroRadius) / cos(angle). Here x is the larger root of
        /// a·x² + 2c·x + zeroRadius²·tan²(angle) = 0, with a = 1 + tan²(angle) and c =
        /// |orginalRocx| - zeroRadius·tan²(angle). Only the magnitude of orginalRocx is used.
        /// </summary>
        public static double DistanceToPribe(double angle, double orginalRocx, double zeroRadius)
        {
            double r = 0;
            // When orginalRocx is within 0.00001 of zero, x is taken as 0 and r reduces to
            // -zeroRadius / cos(angle). For zeroRadius 2 and angle π/3 that is -4, returned as
            // -400.
            if (Math.Abs(orginalRocx) <= Math.Abs(0.00001))
            {
                 r = -zeroRadius / Math.Cos(angle);
            }
            else
            {
                double tan_angle = Math.Tan(angle);
                double a = 1 + tan_angle * tan_angle;
                double b = -zeroRadius * tan_angle;
                double c = (Math.Abs(orginalRocx) + (tan_angle * b));
                // b is reused: first as -zeroRadius·tan(angle) to form c, then squared to become
                // the constant term of the quadratic.
                b = b * b;
                double x = Math.Sqrt(c * c - a * b) - c;
                if (Math.Abs(a) > 0.000000001)
                {
                    x = x / a;
                }
                else
                {
                    x = 0;
                }
                r = (-zeroRadius + x) / Math.Cos(angle);
            }
            // The ×100 matches the scale the base Download applies to depths, so ConvexTVBoundary
            // can add the result directly to DepthStart.
            return r * 100;

        }

        protected override IImageBoundary GenerateImageBoundary()
        {
            // OriginalRocx and OriginalZeroRadius are the values last set by Download or
            // Deserialize.
            var imageBoundary = new ConvexTVBoundary(Width, BeamPosition, DepthStart, DepthEnd, ZeroRadius,OriginalRocx,OriginalZeroRadius);

            return imageBoundary;
        }



        /// <summary>
        /// Exact type match, so the plain ConvexBoundary produced by the base class is rejected
        /// here.
        /// </summary>
        public override bool CheckBoundary(IImageBoundary boundary)
        {
            return boundary.GetType() == typeof(ConvexTVBoundary);
        }

        /// <summary>
        /// Same arithmetic and same result as DistanceToPribe; ConvexTVBoundary calls
        /// DistanceToPribe.
        /// </summary>
        public static double DistanceToProbe(double angle, double orginalRocx, double zeroRadius)
        {
            double r = 0;
            if (Math.Abs(orginalRocx) <= Math.Abs(0.00001))
            {
                r = -zeroRadius / Math.Cos(angle);
            }
            else
            {
                double tan_angle = Math.Tan(angle);
                double a = 1 + tan_angle * tan_angle;
                double b = -zeroRadius * tan_angle;
                double c = (Math.Abs(orginalRocx) + (tan_angle * b));
                b = b * b;
                double x = Math.Sqrt(c * c - a * b) - c;
                if (Math.Abs(a) > 0.000000001)
                {
                    x = x / a;
                }
                else
                {
                    x = 0;
                }
                r = (-zeroRadius + x) / Math.Cos(angle);

            }

            return r * 100;
        }

        public override void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            // Only version 1.0, the shared CurrentVersion, is accepted; a missing or different
            // Version attribute throws NotSupportedException. A missing value attribute makes
            // Double.Parse throw on null.
            Version version;

            // ReSharper disable once PossibleNullReferenceException
            if (Version.TryParse(reader.GetAttribute("Version"), out version)
                && version == CurrentVersion)
            {
                using (LockOnUpdating())
                {
                    DepthStart =
                        Double.Parse(reader.GetAttribute("DepthStart"),
                            CultureInfo.InvariantCulture);
                    DepthEnd =
                        Double.Parse(reader.GetAttribute("DepthEnd"), CultureInfo.InvariantCulture);
                    Width =
                        Double.Parse(reader.GetAttribute("Width"), CultureInfo.InvariantCulture);
                    BeamPosition =
                        Double.Parse(reader.GetAttribute("BeamPosition"), CultureInfo.InvariantCulture);
                    ZeroRadius =
                        Double.Parse(reader.GetAttribute("ZeroRadius"), CultureInfo.InvariantCulture);
                    // The two extra values are read after the five base ones, all inside the lock.
                    // The boundary is regenerated only once the full set is in place.
                    OriginalRocx =
                        Double.Parse(reader.GetAttribute("OriginalRocx"), CultureInfo.InvariantCulture);
                    OriginalZeroRadius =
                        Double.Parse(reader.GetAttribute("OriginalZeroRadius"), CultureInfo.InvariantCulture);

                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }

                return;
            }

            throw new NotSupportedException("Unknow version of ConvexTVTissuePhysicalCoordinate.");
        }

        public override void Serialize(XmlWriter writer)
        {
            // Writes the base attributes plus the two extra ones in invariant culture, matching
            // Deserialize's invariant parsing.
            writer.WriteAttributeString("Version", CurrentVersion.ToString());
            writer.WriteAttributeString("DepthStart", DepthStart.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("DepthEnd", DepthEnd.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Width", Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("BeamPosition", BeamPosition.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ZeroRadius", ZeroRadius.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("OriginalRocx", OriginalRocx.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("OriginalZeroRadius", OriginalZeroRadius.ToString(CultureInfo.InvariantCulture));
        }
    }
}
