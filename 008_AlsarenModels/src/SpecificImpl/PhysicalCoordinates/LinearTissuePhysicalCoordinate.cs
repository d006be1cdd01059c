/*
 * Maps a steered linear-probe tissue image between logical and physical coordinates. Download
 * takes the depths, width, steer angle and beam position from the tissue scan coordinate and
 * writes the depth, steer and flip values back into the mode's parameters. It then fills the
 * logical region and flip flags, rebuilds the skew transforms in OnUpdated, and builds the image
 * boundary from the stored state. Serialize and Deserialize round-trip that state as
 * invariant-culture XML attributes tagged with version 1.0. Until OnUpdated has run, Convert
 * returns a NaN point and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.Models.Base;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Cines;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class LinearTissuePhysicalCoordinate : UpdateObjectBase, ITissuePhysicalCoordinate
    {
        /// <summary>
        /// Deserialize accepts only an exact match with this version.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(1, 0);
        /// <summary>
        /// Returned by Convert while no transform has been built, so callers can detect it with
        /// double.IsNaN.
        /// </summary>
        private static readonly Point InvalidPoint = new Point(double.NaN, double.NaN);

        /// <summary>
        /// The region's horizontal middle after the ×100 scaling. It is set by Download and
        /// Deserialize, read by GenerateImageBoundary and serialized. It is a plain field, so
        /// assigning it does not trigger TryUpdate.
        /// </summary>
        private double _center;
        /// <summary>
        /// The forward transform is the inverse of the back transform, and OnUpdated replaces the
        /// two together.
        /// </summary>
        private GeneralTransform _logicalToPhysicalConvert;
        private GeneralTransform _logicalToPhysicalConvertBack;


        #region Properties

        public IPhysicalCoordinateFactory Factory
        {
            get;
            private set;
        }
        private double _depthEnd;
        public double DepthEnd
        {
            get { return _depthEnd; }
            protected set
            {
                if (!NumericTools.AlmostEquals(_depthEnd, value, 0.000001))
                {
                    _depthEnd = value;
                    TryUpdate();
                }
            }
        }

        private double _depthStart;
        public double DepthStart
        {
            get
            {
                return _depthStart;
            }
            protected set
            {
                if (!NumericTools.AlmostEquals(_depthStart, value, 0.000001))
                {
                    _depthStart = value;
                    TryUpdate();
                }
            }
        }


        private double _width;
        public double Width
        {
            get
            {
                return _width;
            }
            protected set
            {
                if (!NumericTools.AlmostEquals(_width, value, 0.000001))
                {
                    _width = value;
                    TryUpdate();
                }
            }
        }

        private double _beamPosition;
        public double BeamPosition
        {
            get { return _beamPosition; }
            protected set
            {
                if (!NumericTools.AlmostEquals(_beamPosition, value, 0.000001))
                {
                    _beamPosition = value;
                    TryUpdate();
                }
            }
        }

        private double _steer;
        public double Steer
        {
            get
            {
                return _steer;
            }
            protected set
            {
                if (!NumericTools.AlmostEquals(_steer, value, 0.000001))
                {
                    _steer = value;
                    TryUpdate();
                }
            }
        }
        #endregion

        public LinearTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory)
        {
            Factory = factory;
        }

        public void Reset()
        {
            // The chained assignment zeroes all five values through the change-checked setters.
            BeamPosition = Steer = Width = DepthEnd = DepthStart = 0;
        }

        public virtual Point Convert(Point pointInLogical)
        {
            if (_logicalToPhysicalConvert != null)
            {
                return _logicalToPhysicalConvert.Transform(pointInLogical);
            }
            Logger.WriteLineWarning("Converter not ready.");
            return InvalidPoint;
        }

        public virtual Point ConvertBack(Point pointInPhysical)
        {
            if (_logicalToPhysicalConvertBack != null)
            {
                return _logicalToPhysicalConvertBack.Transform(pointInPhysical);
            }
            throw new InvalidOperationException("Can't transform from physical to logical.");
        }

        public virtual bool CheckBoundary(IImageBoundary boundary)
        {
            // This is an exact type comparison, so a subclass of LinearBoundary is rejected.
            return boundary.GetType() == typeof(LinearBoundary);
        }

        protected virtual IDownloadContext GetContext(IPhysicalCoordinateFactory factory, IVisualArea area)
        {
            return factory.GetContext(CoordinateContextType.LinearTissue, area);
        }

        /// <summary>
        /// Builds a parallelogram from Steer in degrees, shifting the bottom edge right and the top
        /// edge left by half the depth span times sin(angle). For example, Steer 30, depths 0 to 4,
        /// Width 3 and center 0 give an offset of 1: the top runs from -2.5 to 0.5 at y 0, and the
        /// bottom from -0.5 to 2.5 at y 3.464.
        /// </summary>
        protected virtual IImageBoundary GenerateImageBoundary()
        {
            double angle = NumericTools.ToRadians(Steer);
            double bottomXMoveOffset = (DepthEnd - DepthStart) * Math.Sin(angle) / 2;
            double topRat = DepthStart * Math.Cos(angle);
            double bottomRat = DepthEnd * Math.Cos(angle);
            LinearBoundary boundary = new LinearBoundary()
            {
                TopLeft = new Point(_center - Width / 2 - bottomXMoveOffset, topRat),
                TopRight = new Point(_center + Width / 2 - bottomXMoveOffset, topRat),
                BottomLeft = new Point(_center - Width / 2 + bottomXMoveOffset, bottomRat),
                BottomRight = new Point(_center + Width / 2 + bottomXMoveOffset, bottomRat)
            };
            return boundary;
        }

        /// <summary>
        /// The depths arrive unscaled, the steer in degrees, and the flips as 1 or 0. All five
        /// values are written inside the mode's sync breaker.
        /// </summary>
        protected virtual void UpdateModeParameters(IMode mode, float depthStart, float depthEnd, float steer, float leftRight, float upDown)
        {
            using (mode.CreateSyncBreaker())
            {
                var parHorizontalFlip = mode.Parameters.GetItem<FloatParameter>(RecordParams.LeftRight);
                var parVerticalFlip = mode.Parameters.GetItem<FloatParameter>(RecordParams.UpDown);
                var parDepthEnd = mode.Parameters.GetItem<FloatParameter>(RecordParams.ImageEndDepth);
                var parDepthStart = mode.Parameters.GetItem<FloatParameter>(RecordParams.ImageStartDepth);
                var parSteer = mode.Parameters.GetItem<FloatParameter>(RecordParams.Steer);

                parHorizontalFlip.Value = leftRight;
                parVerticalFlip.Value = upDown;
                parSteer.Value = steer;
                parDepthStart.Value = depthStart;
                parDepthEnd.Value = depthEnd;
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
                var mode = context.Mode;
                var visual = context.Visual;
                double acqTime = 1e21;
                if (visual.IsFreezed)
                { 
                    // Frozen playback takes its time from the cine controller, so a frozen visual
                    // must also implement IProcessManager or the cast throws.
                    acqTime = ((IProcessManager)visual).CineController.CurrentTime;
                }
                TimeStamp time = new TimeStamp(acqTime);

                var rc = context.Rendering;
                if (rc != null)
                {
                    var coordinate = (ITissueScanCoordinate)context.Coordinate;
                    double width = coordinate.MaxValues.X;
                    double height = coordinate.MaxValues.Y;
                    double orgX = coordinate.TrueOrigo.X;
                    double orgY = coordinate.TrueOrigo.Y;
                    var isLeftRight = coordinate.LeftRight;
                    var isUpDown = coordinate.UpDown;

                    // A flipped axis moves the origin back by the full extent. For example, a
                    // TrueOrigo.X of 0.02 with width 0.04 and LeftRight gives an orgX of -0.02, so
                    // after scaling the region spans -2 to 2.
                    if (isLeftRight)
                    {
                        orgX -= width;
                    }
                    if (isUpDown)
                    {
                        orgY -= height;
                    }
                    // The depths and width are multiplied by 100, while the angle is converted
                    // from radians to degrees.
                    DepthStart = coordinate.DepthStart * 100;
                    DepthEnd = coordinate.DepthEnd * 100;
                    Width = coordinate.Width * 100;
                    Steer = NumericTools.ToDegrees(coordinate.Angle);
                    BeamPosition = coordinate.BeamPosition;

                    // This passes the coordinate's raw depths, not the ×100 values just stored.
                    UpdateModeParameters(mode, (float)coordinate.DepthStart, (float)coordinate.DepthEnd, (float)Steer, isLeftRight ? 1 : 0, isUpDown ? 1 : 0);

                    logicalCoordinate.Region = new RectRegion(orgX * 100, orgY * 100, width * 100, height * 100);
                    logicalCoordinate.IsFlipHorizontal = coordinate.LeftRight;
                    logicalCoordinate.IsFlipVertical = coordinate.UpDown;
                    // Rebuilds both transforms from the depth and steer values just assigned.
                    OnUpdated();
                    // This must be set before GenerateImageBoundary, which reads it.
                    _center = (orgX + width / 2) * 100;
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }
                else
                {
                    Logger.WriteLineErrorIf(DebugCoordinate,
                        "Get RenderCache from mode:{0} failed ",
                        mode.Name);
                }

                // Without rendering, neither the stored values nor the logical coordinate are
                // changed.
                return rc != null;
            }
        }

        protected override void OnUpdated()
        {
            // A horizontal skew by Steer degrees about the mid-depth line. Points at mid-depth
            // stay put, and others shift by (y - center) * tan(Steer); for depths 0 to 4, the
            // center is at y 2.
            _logicalToPhysicalConvertBack = new SkewTransform(Steer, 0, 0, (DepthStart + DepthEnd) / 2);
            _logicalToPhysicalConvert = _logicalToPhysicalConvertBack.Inverse;
        }

        public void Serialize(XmlWriter writer)
        {
            // The attributes are written onto the writer's current element, so the caller must
            // open and close it. Values keep the stored scaled units.
            writer.WriteAttributeString("Version", CurrentVersion.ToString());
            writer.WriteAttributeString("DepthStart", DepthStart.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("DepthEnd", DepthEnd.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Width", Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("BeamPosition", BeamPosition.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Steer", Steer.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Center", _center.ToString(CultureInfo.InvariantCulture));
        }

        public void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            Version version;
            // A missing or different version throws. A missing numeric attribute makes
            // Double.Parse throw part-way, after the earlier values have already been assigned.
            if (Version.TryParse(reader.GetAttribute("Version"), out version) && version == CurrentVersion)
            {
                using (LockOnUpdating())
                {
                    DepthStart = Double.Parse(reader.GetAttribute("DepthStart"), CultureInfo.InvariantCulture);
                    DepthEnd = Double.Parse(reader.GetAttribute("DepthEnd"), CultureInfo.InvariantCulture);
                    Width = Double.Parse(reader.GetAttribute("Width"), CultureInfo.InvariantCulture);
                    BeamPosition = Double.Parse(reader.GetAttribute("BeamPosition"), CultureInfo.InvariantCulture);
                    Steer = Double.Parse(reader.GetAttribute("Steer"), CultureInfo.InvariantCulture);
                    _center = Double.Parse(reader.GetAttribute("Center"), CultureInfo.InvariantCulture);
                    // Only the boundary is rebuilt here; the logical region and flips are left as
                    // they were.
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }
            }
            else
            {
                throw new NotSupportedException("Unknow version of LinearTissuePhysicalCoordinate.");
            }
        }
    }
}
