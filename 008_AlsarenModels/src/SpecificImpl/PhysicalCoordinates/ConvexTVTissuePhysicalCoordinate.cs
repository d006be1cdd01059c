/*
 * Extends the convex tissue coordinate with two extra scan values, OriginalRocx and
 * OriginalZeroRadius, that shape the curved top edge of a TV image. Download copies them from the
 * scan coordinate and then lets the base class set the shared depth, width and radius values. The
 * base class's final GenerateImageBoundary call reaches this class's override, so it builds a
 * ConvexTVBoundary from all of them. DistanceToPribe supplies the per-angle top distance that
 * ConvexTVBoundary samples, and Serialize and Deserialize store the two extra values beside the
 * base ones.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Infrastructure;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class ConvexTVTissuePhysicalCoordinate : ConvexTissuePhysicalCoordinate
    {
        private double _originalzeroRadius;
        private  double _originalRocx;
        
        public ConvexTVTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory) : base(factory)
        {

        }

        /// <summary>
        /// Like the base properties, the setter calls TryUpdate only when the new value differs
        /// from the current one beyond AlmostEquals.
        /// </summary>
        public double OriginalZeroRadius
        {
            get
            {
                return _originalzeroRadius;
            }
            protected set
            {
                if (!_originalzeroRadius.AlmostEquals(value))
                {
                    _originalzeroRadius = value;
                    TryUpdate();
                }
            }
        }

        public double OriginalRocx
        {
            get
            {
                return _originalRocx;
            }
            protected set
            {
                if (!_originalRocx.AlmostEquals(value))
                {
                    _originalRocx = value;
                    TryUpdate();
                }
            }
        }

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            // Store pyhsical parameters of coordinate.
            using (this.LockOnUpdating())
            {
                if (Factory == null)
                {
                    throw new InvalidOperationException("Factory not exists");
                }

                var convexCoordinateContext = GetContext(Factory, area);
                var visual = convexCoordinateContext.Visual;
                var mode = convexCoordinateContext.Mode;

                //因为TV在Pre3d为false的时候，渲染归零，但是后面的参数还是会保存，所以下载归零会再次下载出一个图像，
                //为了避免这种情况，如果是3d模式而且InPre3d为false，那么直接返回，不加载图像到物理坐标。
                if (mode is IThreeD threeDMode && !threeDMode.InPre3D)
                {
                    return false;
                }

                var render = convexCoordinateContext.Rendering;
                if (render != null)
                {
                    var convexScanCorrdinate = (IConvexScanCoordinate)convexCoordinateContext.Coordinate;

                    // These two are set before base.Download so that the boundary it generates
                    // already sees them; unlike ZeroRadius in the base class they are copied as
                    // they come, without Abs or the ×100 factor.
                    OriginalRocx = convexScanCorrdinate.OrignalRocx;
                    OriginalZeroRadius = convexScanCorrdinate.OrignalZeroRadius;
                }
                else
                {
                    Logger.WriteLineErrorIf(DebugCoordinate, 
                        "ConvexTVTissuePhysicalCoordinate Get RenderCache from mode:{0} failed ", 
                        mode.Name);
                }
                // base.Download fetches the context again, repeats the Factory and 3D checks, and
                // returns false when no Rendering is present, so the result reflects the base
                // path.
                return base.Download(area, logicalCoordinate);
            }
        }

        //这里求的是pribe的距离  需要通过 pribe 到 visual的差值运算获取
        static public double DistanceToPribe(
        double angle, double orginalRocx, double zeroRadius)
        {
            // Solves a quadratic built from k = tan(angle): a = 1 + k², b = |orginalRocx| -
            // zeroRadius·k², c = zeroRadius²·k², root = (√(b² - a·c) - b) / a, then returns (root
            // - zeroRadius) / cos(angle) scaled by 100. Example: angle 45°, orginalRocx 0.01,
            // zeroRadius -0.01 give a = 2, b = 0.02, c = 0.0001, root ≈ -0.002929, (0.01 -
            // 0.002929) / 0.7071 = 0.01, result 1.
            double distance = 0;
            // When |orginalRocx| is at most 0.00001 the quadratic is skipped and the distance is
            // -zeroRadius / cos(angle); at angle 0 both branches give -zeroRadius before the ×100.
            if (Math.Abs(orginalRocx) > 0.00001)
            {
                double k = Math.Tan(angle);
                double a = 1 + k * k; //k*k求平方
                double c = -zeroRadius * k;
                double b = Math.Abs(orginalRocx) + k * c;

                c *= c;
                // If b² - a·c is negative, Math.Sqrt returns NaN and the whole result becomes NaN.
                double rootAngle = Math.Sqrt(b * b - a * c) - b;
                if (Math.Abs(a) > 0.000000001)
                {
                    rootAngle /= a;
                }
                else
                {
                    rootAngle = 0;
                }

                distance = (-zeroRadius + rootAngle) / Math.Cos(angle);
            }
            else
            {
                distance = -zeroRadius / Math.Cos(angle);
            }

            return distance * 100;//搜索坐标系距离为米   这里转化为厘米
        }


        protected override IImageBoundary GenerateImageBoundary()
        {
            // Passes Width in degrees, DepthEnd, ZeroRadius and the two original values;
            // DepthStart and BeamPosition are not passed, so this boundary is always centred on
            // angle 0 and its top edge comes only from DistanceToPribe.
            return new ConvexTVBoundary(Width, DepthEnd, ZeroRadius,OriginalRocx, OriginalZeroRadius);
        }

        /// <summary>
        /// Exact type match, so a plain ConvexBoundary is rejected here even though
        /// ConvexTVBoundary derives from it.
        /// </summary>
        public override bool CheckBoundary(IImageBoundary boundary)
        {
            // Only ConvexTVBoundary is supported.
            return boundary.GetType() == typeof(ConvexTVBoundary);
        }

        //求的是visual到pribe的距离
        static public double DistanceToProbe(
            double angle, double orginalRocx, double zeroRadius)
        {
            // Uses the same steps and constants as DistanceToPribe, so both return the same value
            // for the same arguments; ConvexTVBoundary calls DistanceToPribe.
            double distance = 0;
            if (Math.Abs(orginalRocx) > 0.00001)
            {
                double k = Math.Tan(angle);
                double a = 1 + k * k; //k*k求平方
                double c = -zeroRadius * k;
                double b = Math.Abs(orginalRocx) + k * c;

                c *= c;
                double rootAngle = Math.Sqrt(b * b - a * c) - b;
                if (Math.Abs(a) > 0.000000001)
                {
                    rootAngle /= a;
                }
                else
                {
                    rootAngle = 0;
                }

                distance = (-zeroRadius + rootAngle) / Math.Cos(angle);
            }
            else
            {
                distance = -zeroRadius / Math.Cos(angle);
            }

            return distance * 100;//搜索坐标系距离为米   这里转化为厘米
        }

        public override void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            var version = default(Version);
            var result = Version.TryParse(reader.GetAttribute("Version"), out version);

            // A missing or unparsable Version fails TryParse and ends in NotSupportedException, as
            // does any version other than 1.0; a missing numeric attribute makes double.Parse
            // throw ArgumentNullException.
            if (result && version == CurrentVersion)
            {
                using (this.LockOnUpdating())
                {
                    DepthStart = double.Parse(reader.GetAttribute("DepthStart"), CultureInfo.InvariantCulture);
                    DepthEnd = double.Parse(reader.GetAttribute("DepthEnd"), CultureInfo.InvariantCulture);
                    Width = double.Parse(reader.GetAttribute("Width"), CultureInfo.InvariantCulture);
                    BeamPosition = double.Parse(reader.GetAttribute("BeamPosition"), CultureInfo.InvariantCulture);
                    ZeroRadius = double.Parse(reader.GetAttribute("ZeroRadius"), CultureInfo.InvariantCulture);
                    OriginalRocx = double.Parse(reader.GetAttribute("OriginalRocx"), CultureInfo.InvariantCulture);
                    OriginalZeroRadius = double.Parse(reader.GetAttribute("OriginalZeroRadius"), CultureInfo.InvariantCulture);

                    // Built after all seven values are set, so the boundary uses the restored
                    // OriginalRocx and OriginalZeroRadius.
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }
            }
            else
            {
                throw new NotSupportedException("Unknow version of ConvexTVTissuePhysicalCoordinate.");
            }
        }

        /// <summary>
        /// Writes the same attribute names that Deserialize reads, in invariant culture, onto the
        /// element the writer currently has open.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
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
