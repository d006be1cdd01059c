/*
 * Maps a convex tissue scan between logical cartesian points and physical (angle in degrees,
 * distance) pairs measured from a vertex at (0, -ZeroRadius). Download pulls depth, width, beam
 * position and radius from a factory-supplied scan coordinate and scales lengths by 100. It then
 * writes draw depths and flip flags back into the mode and fills the logical coordinate's region,
 * flips and image boundary. Every parameter setter calls TryUpdate on a real change, and Download
 * and Deserialize make their batch of changes inside LockOnUpdating. Subclasses change the context
 * type, the point conversion and the boundary shape through the virtual members.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Globalization;
using Alsaren.Infrastructure;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Render;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.DataManager.CoordinatesTransformation;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class ConvexTissuePhysicalCoordinate : UpdateObjectBase, ITissuePhysicalCoordinate
    {
        /// <summary>
        /// Deserialize accepts only this exact version and Serialize always writes it; the ConvexTV
        /// subclass reuses it for its own format.
        /// </summary>
        protected static readonly Version CurrentVersion = new Version(1, 0);

        private static readonly Point InvalidPoint = new Point(double.NaN, double.NaN);

        private double _depthEnd;
        private double _depthStart;
        private double _beamPosition;
        private double _width;
        private double _zeroRadius;

        public IPhysicalCoordinateFactory Factory { get; private set; }

        /// <summary>
        /// Like the other four parameters, the setter stores the value and calls TryUpdate only
        /// when it differs from the current one beyond AlmostEquals, so reassigning an equal value
        /// does nothing.
        /// </summary>
        public double DepthEnd
        {
            get
            {
                return _depthEnd;
            }
            protected set
            {
                if (!_depthEnd.AlmostEquals(value))
                {
                    _depthEnd = value;
                    TryUpdate();
                }
            }
        }

        public double DepthStart
        {
            get
            {
                return _depthStart;
            }
            protected set
            {
                if (!_depthStart.AlmostEquals(value))
                {
                    _depthStart = value;
                    TryUpdate();
                }
            }
        }

        public double BeamPosition
        {
            get
            {
                return _beamPosition;
            }
            protected set
            {
                if (!_beamPosition.AlmostEquals(value))
                {
                     _beamPosition = value;
                    TryUpdate();
                }
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }

            protected set
            {
                if (!_width.AlmostEquals(value))
                {
                    _width = value;
                    TryUpdate();
                }
            }
        }

        public double ZeroRadius
        {
            get
            {
                return _zeroRadius;
            }
            protected set
            {
                if (!_zeroRadius.AlmostEquals(value))
                {
                    _zeroRadius = value;
                    TryUpdate();
                }
            }
        }

        public ConvexTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory)
        {
            Factory = factory;
        }

        public void Reset()
        {
            // The chained assignment sets ZeroRadius, BeamPosition, Width, DepthEnd, then
            // DepthStart to 0, outside any LockOnUpdating, so each nonzero value calls TryUpdate
            // on its own.
            DepthStart = DepthEnd = Width = BeamPosition = ZeroRadius = 0;
        }

        /// <summary>
        /// Distance is the radius from the vertex minus ZeroRadius, and the angle is Atan2(x, y +
        /// ZeroRadius) in degrees, measured from +y toward +x. Example with ZeroRadius 4: (3, 0)
        /// gives radius 5, distance 1, angle ≈ 36.87°.
        /// </summary>
        public virtual Point Convert(Point pointInLogical)
        {
            double distance = Math.Sqrt(
                                    Math.Pow(pointInLogical.X, 2) +
                                    Math.Pow(pointInLogical.Y + ZeroRadius, 2)) -
                                ZeroRadius;

            double angle = ToDegrees(Math.Atan2(pointInLogical.X, pointInLogical.Y + ZeroRadius));

            return new Point(angle, distance);
        }

        /// <summary>
        /// Inverse of Convert: radius = Y + ZeroRadius, left = sin(|angle|)·radius carrying the
        /// sign of X, top = cos(angle)·radius - ZeroRadius. Example with ZeroRadius 4: (36.87°, 1)
        /// gives radius 5, left 3, top 0, which is the point Convert started from.
        /// </summary>
        public virtual Point ConvertBack(Point pointInPhysical)
        {
            int flag = pointInPhysical.X >= 0 ? 1 : -1;
            double angle = Math.Abs(pointInPhysical.X);
            //将physical坐标转为实际的坐标系(ZeroRadius为0时)
            double angleInRadians = Math.PI / 180 * Math.Abs(angle);

            double left = flag * Math.Sin(angleInRadians) * (pointInPhysical.Y + ZeroRadius);

            double top = Math.Cos(angleInRadians) * (pointInPhysical.Y + ZeroRadius) - ZeroRadius;
            return new Point(left, top);
        }

        /// <summary>
        /// Exact type match, so subclasses of ConvexBoundary are rejected.
        /// </summary>
        public virtual bool CheckBoundary(IImageBoundary boundary)
        {
            // Only ConvexBoundary is supported.
            return boundary.GetType() == typeof(ConvexBoundary);
        }

        /// <summary>
        /// Subclasses override this to ask the factory for another context type; Download reaches
        /// it through the virtual call.
        /// </summary>
        protected virtual IDownloadContext GetContext(IPhysicalCoordinateFactory factory, IVisualArea area)
        {
            return factory.GetContext(CoordinateContextType.ConvexTissue, area);
        }

        private double ToRadians(double angle)
        {
            return angle * Math.PI / 180;
        }

        /// <summary>
        /// Corners lie on arcs of radius DepthStart + ZeroRadius and DepthEnd + ZeroRadius around
        /// the vertex, at BeamPosition ± Width / 2 degrees. Example: ZeroRadius 4, DepthStart 0,
        /// DepthEnd 6, BeamPosition 0 and Width 60 give TopLeft ≈ (-2, -0.536) and BottomLeft ≈
        /// (-5, 4.660).
        /// </summary>
        protected virtual IImageBoundary GenerateImageBoundary()
        {
            // Calcuate in logical.
            var d0 = DepthStart + ZeroRadius;
            var d1 = DepthEnd + ZeroRadius;
            var startAngle = ToRadians(BeamPosition - Width / 2);
            var endAngle = ToRadians(BeamPosition + Width / 2);
            var boundary = new ConvexBoundary
            {
                Vertex = new Point(0, -ZeroRadius),
                TopLeft = new Point(d0 * Math.Sin(startAngle), d0 * Math.Cos(startAngle) - ZeroRadius), // x = rsint y = rcost - Zero
                TopRight = new Point(d0 * Math.Sin(endAngle), d0 * Math.Cos(endAngle) - ZeroRadius),
                BottomLeft = new Point(d1 * Math.Sin(startAngle), d1 * Math.Cos(startAngle) - ZeroRadius),
                BottomRight = new Point(d1 * Math.Sin(endAngle), d1 * Math.Cos(endAngle) - ZeroRadius)
            };
            return boundary;
        }

        protected virtual void UpdateModeParameters(IMode mode, float depthStart, float depthEnd, float leftRight, float upDown)
        {
            // Depths arrive unscaled and flips arrive as 1 or 0; all four writes happen inside the
            // CreateSyncBreaker scope.
            using (mode.CreateSyncBreaker())
            {
                var leftRightParam = mode.Parameters.GetItem<FloatParameter>(RecordParams.LeftRight);
                var upDownParam = mode.Parameters.GetItem<FloatParameter>(RecordParams.UpDown);
                var drawDepthStart = mode.Parameters.GetItem<FloatParameter>(RecordParams.DrawDepthStart);
                var drawDepthEnd = mode.Parameters.GetItem<FloatParameter>(RecordParams.DrawDepthEnd);
                leftRightParam.Value = leftRight;
                upDownParam.Value = upDown;
                drawDepthStart.Value = depthStart;
                drawDepthEnd.Value = depthEnd;
            }
        }

        /// <summary>
        /// Returns true only when the context has a Rendering. It returns false without changing
        /// logicalCoordinate for a 3D mode outside Pre3D, and also when Rendering is null, after
        /// logging.
        /// </summary>
        public virtual bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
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
                    // Direct cast, so a Coordinate that does not implement IConvexScanCoordinate
                    // throws InvalidCastException.
                    var convexScanCorrdinate = (IConvexScanCoordinate)convexCoordinateContext.Coordinate;
                    double widthScreen = convexScanCorrdinate.MaxValues.X;
                    double heightScreen = convexScanCorrdinate.MaxValues.Y;

                    double positionLeftScreen = convexScanCorrdinate.TrueOrigo.X;
                    double positionTopScreen = convexScanCorrdinate.TrueOrigo.Y;

                    bool isFlipHorizontal = convexScanCorrdinate.LeftRight;
                    bool isFlipVertical = convexScanCorrdinate.UpDown;
                    // Example: TrueOrigo.X 0.05 and MaxValues.X 0.04 with LeftRight set give a
                    // left edge of 0.01, which becomes 1 after the ×100 for the region.
                    if (isFlipHorizontal)
                    {
                        //这个作用是将右向左变为左向右，因为右向左的物理坐标小于0
                        positionLeftScreen -= widthScreen;
                    }
                    if (isFlipVertical)
                    {
                        //同上理
                        positionTopScreen -= heightScreen;
                    }
                    // Lengths are scaled by 100 and angles are converted from radians to degrees;
                    // Abs keeps ZeroRadius non-negative whatever sign the scan value has.
                    ZeroRadius = Math.Abs(convexScanCorrdinate.OrignalZeroRadius) * 100;
                    DepthStart = convexScanCorrdinate.DepthStart * 100;
                    DepthEnd = convexScanCorrdinate.DepthEnd * 100;
                    BeamPosition = convexScanCorrdinate.BeamPosition.ToDegrees();
                    Width = convexScanCorrdinate.Width.ToDegrees(); //ConvexTV可能是负数

                    // The mode receives the unscaled depths, while the properties above hold the
                    // ×100 values.
                    UpdateModeParameters(mode,
                        (float)convexScanCorrdinate.DepthStart,
                        (float)convexScanCorrdinate.DepthEnd,
                        isFlipHorizontal ? 1 : 0,
                        isFlipVertical ? 1 : 0);

                    // Region, flips and boundary are written last, after every property is set, so
                    // GenerateImageBoundary (possibly a subclass override) reads the new values.
                    logicalCoordinate.Region = new RectRegion(positionLeftScreen * 100, positionTopScreen * 100, widthScreen * 100, heightScreen * 100);
                    logicalCoordinate.IsFlipHorizontal = isFlipHorizontal;
                    logicalCoordinate.IsFlipVertical = isFlipVertical;
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }
                else
                {
                    Logger.WriteLineErrorIf(DebugCoordinate,
                        "Get RenderCache from mode:{0} failed ",
                        mode.Name);
                }
                return null != render;
            }
        }

        /// <summary>
        /// Radians to degrees; used by Convert and by subclasses.
        /// </summary>
        protected double ToDegrees(double angle)
        {
            return angle / Math.PI * 180;
        }

        public virtual void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            var version = default(Version);
            var result = Version.TryParse(reader.GetAttribute("Version"), out version);

            // A missing or unparsable Version fails TryParse, and any version other than 1.0 is
            // rejected with NotSupportedException; a missing numeric attribute makes double.Parse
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

                    // The boundary is rebuilt only after all five values are restored.
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }
            }
            else
            {
                throw new NotSupportedException("Unknow version of ConvexTissuePhysicalCoordinate.");
            }
        }

        /// <summary>
        /// Writes attributes with the names Deserialize reads, in invariant culture so decimal
        /// separators survive a round trip across locales.
        /// </summary>
        public virtual void Serialize(XmlWriter writer)
        {
            writer.WriteAttributeString("Version", CurrentVersion.ToString());
            writer.WriteAttributeString("DepthStart", DepthStart.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("DepthEnd", DepthEnd.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Width", Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("BeamPosition", BeamPosition.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ZeroRadius", ZeroRadius.ToString(CultureInfo.InvariantCulture));
        }
    }
}
