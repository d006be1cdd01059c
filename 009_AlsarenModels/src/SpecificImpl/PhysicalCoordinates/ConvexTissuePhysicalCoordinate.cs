/*
 * Maps between Cartesian logical points and polar physical points (angle in degrees, depth) of a
 * convex sector centred at (0, -ZeroRadius). Download reads the sector values, origin, size and
 * flip flags from the factory's scan coordinate. It scales lengths by 100, converts angles to
 * degrees, pushes the flip flags and raw depths into mode parameters, and fills the logical
 * coordinate's region, flips and image boundary. Deserialize restores the same five values from
 * XML and rebuilds the boundary.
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
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Parameters;
using Alsaren.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class ConvexTissuePhysicalCoordinate : UpdateObjectBase, ITissuePhysicalCoordinate
    {
        /// <summary>
        /// The version Serialize writes and the only one Deserialize accepts, here and in
        /// ConvexTVTissuePhysicalCoordinate.
        /// </summary>
        protected static readonly Version CurrentVersion = new Version(1, 0);
        private static readonly DPoint InvalidPoint = new DPoint(Double.NaN, Double.NaN);

        #region ITissuePhysicalCoordinate

        public IPhysicalCoordinateFactory Factory { get; private set; }

        double _depthEnd;

        /// <summary>
        /// Like the other setters below, a new value within 0.000001 of the current one is dropped
        /// without calling TryUpdate.
        /// </summary>
        public double DepthEnd
        {
            get { return _depthEnd; }
            protected set
            {
                if (NumericTools.AlmostEquals(_depthEnd, value, 0.000001) == false)
                {
                    _depthEnd = value;
                    TryUpdate();
                }
            }
        }

        double _depthStart;

        public double DepthStart
        {
            get { return _depthStart; }
            protected set
            {
                if (NumericTools.AlmostEquals(_depthStart, value, 0.000001) == false)
                {
                    _depthStart = value;
                    TryUpdate();
                }
            }
        }

        double _beamPosition;

        public double BeamPosition
        {
            get { return _beamPosition; }
            protected set
            {
                if (NumericTools.AlmostEquals(_beamPosition, value, 0.000001) == false)
                {
                    _beamPosition = value;
                    TryUpdate();
                }
            }
        }

        double _width;

        public double Width
        {
            get { return _width; }
            protected set
            {
                if (NumericTools.AlmostEquals(_width, value, 0.000001) == false)
                {
                    _width = value;
                    TryUpdate();
                }
            }
        }

        double _zeroRadius;

        public double ZeroRadius
        {
            get { return _zeroRadius; }
            protected set
            {
                if (NumericTools.AlmostEquals(_zeroRadius, value, 0.000001) == false)
                {
                    _zeroRadius = value;
                    TryUpdate();
                }
            }
        }

        #endregion

        #region constructor

        public ConvexTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory)
        {
            Factory = factory;
        }

        #endregion

        /// <summary>
        /// Writes the backing fields directly, so unlike assignment through the setters it does not
        /// call TryUpdate. Factory is left unchanged.
        /// </summary>
        public void Reset()
        {
            _depthStart = _depthEnd = _width = _beamPosition = _zeroRadius = 0d;
        }

        /// <summary>
        /// The polar centre is taken at (0, -ZeroRadius), and ZeroRadius is subtracted so that
        /// depth 0 lies on the arc through the logical origin. The angle is Atan2(x, y +
        /// ZeroRadius), measured from +Y and positive towards +X. With ZeroRadius 4, the point (3,
        /// 0) is 5 from the centre, giving (36.87, 1).
        /// </summary>
        public virtual DPoint Convert(DPoint pointInLogical)
        {
            double r = Math.Sqrt(Math.Pow(pointInLogical.X, 2) + Math.Pow(pointInLogical.Y + ZeroRadius, 2))
                       - ZeroRadius;

            double angle =
                ToDegrees(Math.Atan2(pointInLogical.X, pointInLogical.Y + ZeroRadius));

            var inPhysical = new DPoint(angle, r);

            return inPhysical;
        }

        /// <summary>
        /// Inverse of Convert. With ZeroRadius 4, the point (36.87, 1) lies 5 from the centre and
        /// maps back to (3, 0).
        /// </summary>
        public virtual DPoint ConvertBack(DPoint pointInPhysical)
        {
            int sign = (pointInPhysical.X >= 0 ? 1 : -1);
            double angle = Math.Abs(pointInPhysical.X);

            // but sometimes the angle is negative, we only calculate positive part then add it back
            double realAngle = (Math.PI / 180) * Math.Abs(angle);

            // Cosine is even, so only x needs the sign restored; y uses the absolute angle
            // unchanged.
            double x = sign * Math.Sin(realAngle) * (pointInPhysical.Y + ZeroRadius);

            double y = Math.Cos(realAngle) * (pointInPhysical.Y + ZeroRadius) - ZeroRadius;

            var inLogical = new DPoint(x, y);

            return inLogical;
        }

        /// <summary>
        /// Exact type match, so a ConvexTVBoundary is not accepted here even though it derives from
        /// ConvexBoundary.
        /// </summary>
        public virtual bool CheckBoundary(IImageBoundary boundary)
        {
            return boundary.GetType() == typeof(ConvexBoundary);
        }

        /// <summary>
        /// Virtual; asks the factory for the ConvexTissue context of the given area.
        /// </summary>
        protected virtual IDownloadContext GetContext(IPhysicalCoordinateFactory factory, IVisualArea area)
        {
            return factory.GetContext(CoordinateContextType.ConvexTissue, area);
        }

        private double ToRadians(double angle)
        {
            return (angle * Math.PI) / 180;
        }

        /// <summary>
        /// Places the four corners on two arcs around (0, -ZeroRadius): the near arc at radius
        /// DepthStart + ZeroRadius and the far arc at DepthEnd + ZeroRadius, at beam position ±
        /// half the width. With BeamPosition 0, Width 60, ZeroRadius 4 and DepthStart 0, TopLeft is
        /// (4·sin(-30°), 4·cos(-30°) - 4) = (-2, -0.536).
        /// </summary>
        protected virtual IImageBoundary GenerateImageBoundary()
        {
            double depthStart = DepthStart + ZeroRadius;
            double depthEnd = DepthEnd + ZeroRadius;

            double angleLeft = ToRadians(BeamPosition - (Width / 2.0));
            double angleRight = ToRadians(BeamPosition + (Width / 2.0));

            var imageBoundary = new ConvexBoundary(Width)
            {
                Vertex = new DPoint(0, -ZeroRadius),
                TopLeft = new DPoint(depthStart * Math.Sin(angleLeft), depthStart * Math.Cos(angleLeft) - ZeroRadius),
                TopRight =
                    new DPoint(depthStart * Math.Sin(angleRight), depthStart * Math.Cos(angleRight) - ZeroRadius),
                BottomLeft =
                    new DPoint(depthEnd * Math.Sin(angleLeft), depthEnd * Math.Cos(angleLeft) - ZeroRadius),
                BottomRight =
                    new DPoint(depthEnd * Math.Sin(angleRight), depthEnd * Math.Cos(angleRight) - ZeroRadius)
            };

            return imageBoundary;
        }

        /// <summary>
        /// Returns without writing anything when depthEnd is exactly 0. Download passes the
        /// unscaled scan depths, and its flip flags as 1 or 0 for leftRight and upDown.
        /// </summary>
        protected virtual void UpdateModeParameters(IMode mode
            , float depthStart
            , float depthEnd
            , float leftRight
            , float upDown)
        {
            if (depthEnd == 0)
            {
                return;
            }

            // All four parameter writes happen inside a single sync breaker of the mode.
            using (mode.CreateSyncBreaker())
            {
                FloatParameter pnlWidth = mode.Parameters.GetItem<FloatParameter>(RecordParams.PNL_WIDTH_ANGLE);
                pnlWidth.Value = leftRight;

                FloatParameter pnlAzimuth = mode.Parameters.GetItem<FloatParameter>(RecordParams.PNL_AZIMUTH_ANGLE);
                pnlAzimuth.Value = upDown;

                FloatParameter pnlDepthZoom = mode.Parameters.GetItem<FloatParameter>(RecordParams.PNL_DEPTH_ZOOM_LOWER);
                pnlDepthZoom.Value = depthStart;

                FloatParameter pnlDepthZoomUpper = mode.Parameters.GetItem<FloatParameter>(RecordParams.PNL_DEPTH_ZOOM_UPPER);
                pnlDepthZoomUpper.Value = depthEnd;
            }
        }

        public virtual bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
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

                // A 3D mode outside its pre-3D state makes Download return false before anything
                // is read or set.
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
                    double width = ((ITissueScanCoordinate)coordinate).MaxValues.X;
                    double height = ((ITissueScanCoordinate)coordinate).MaxValues.Y;
                    double originX = ((ITissueScanCoordinate)coordinate).TrueOrigo.X;
                    double originY = ((ITissueScanCoordinate)coordinate).TrueOrigo.Y;
                    bool isFlipHorizontal = ((ITissueScanCoordinate)coordinate).LeftRight;
                    bool isFlipVertical = ((ITissueScanCoordinate)coordinate).UpDown;

                    // A flip moves the origin back by the full extent: an origin X of 2 with width
                    // 5 becomes -3. The same applies vertically with the height.
                    if (isFlipHorizontal)
                    {
                        originX = originX - width;
                    }

                    if (isFlipVertical)
                    {
                        originY = originY - height;
                    }

                    // Lengths are scaled by 100 and the radius is made positive. Angles arrive in
                    // radians and are stored in degrees, the units Convert, ConvertBack and
                    // GenerateImageBoundary work in.
                    ZeroRadius = Math.Abs(coordinate.OrignalZeroRadius) * 100;
                    DepthStart = ((ITissueScanCoordinate)coordinate).DepthStart * 100;
                    DepthEnd = ((ITissueScanCoordinate)coordinate).DepthEnd * 100;
                    BeamPosition = NumericTools.ToDegrees(((ITissueScanCoordinate)coordinate).BeamPosition);
                    double width_1 = NumericTools.ToDegrees(((ITissueScanCoordinate)coordinate).Width);
                    Width = width_1;

                    // The mode parameters get the unscaled scan depths, not the ×100 values just
                    // stored.
                    UpdateModeParameters(mode,
                        (float)((ITissueScanCoordinate)coordinate).DepthStart,
                        (float)((ITissueScanCoordinate)coordinate).DepthEnd,
                        isFlipHorizontal ? 1 : 0,
                        isFlipVertical ? 1 : 0);


                    // The region uses the same ×100 scale as the depths. GenerateImageBoundary
                    // runs last because it reads the properties set above.
                    logicalCoordinate.Region = new RectRegion(originX*100, originY*100, width*100, height*100);
                    logicalCoordinate.IsFlipHorizontal = isFlipHorizontal;
                    logicalCoordinate.IsFlipVertical = isFlipVertical;
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }
                else
                {
                    Logger.WriteLineErrorIf(DebugCoordinate, "Get RenderCache from mode:{0} failed ", mode.Name);
                }

                // True only when a render cache was present and the values were updated; otherwise
                // only the error is logged.
                return render != null;
            }
        }

        // ReSharper disable once InconsistentNaming
        protected double ToDegrees(double angle)
        {
            return (angle / Math.PI) * 180;
        }

        #region Serialize

        /// <summary>
        /// Requires a Version attribute equal to 1.0, otherwise NotSupportedException is thrown.
        /// Each value is parsed in invariant culture, and a missing attribute makes Double.Parse
        /// throw. The boundary is rebuilt after all five values are set.
        /// </summary>
        public virtual void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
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

                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }

                return;
            }

            throw new NotSupportedException("Unknow version of ConvexTissuePhysicalCoordinate.");
        }

        public virtual void Serialize(XmlWriter writer)
        {
            // Writes the version and the five values in invariant culture, matching what
            // Deserialize reads.
            writer.WriteAttributeString("Version", CurrentVersion.ToString());
            writer.WriteAttributeString("DepthStart", DepthStart.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("DepthEnd", DepthEnd.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Width", Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("BeamPosition", BeamPosition.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ZeroRadius", ZeroRadius.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
