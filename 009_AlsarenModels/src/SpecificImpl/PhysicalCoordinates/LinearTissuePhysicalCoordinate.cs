/*
 * Maps a linear tissue scan between logical and physical coordinates and keeps the scan geometry
 * behind that mapping: depth range, width, beam position and steer. Download is the main entry
 * point. It reads a render coordinate from the factory context, scales it by 100 into the
 * properties, and writes the raw values and flip flags into the mode's parameters. It then fills
 * the logical coordinate's region and flips, rebuilds the skew transforms, and builds the image
 * boundary. Convert and ConvertBack work only after OnUpdated has built the transforms, and
 * Serialize and Deserialize round-trip the geometry plus the center as version 1.0 attributes.
 */
using System;
using System.Globalization;
using System.Xml;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.DataManager.Render;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    /// <summary>
    /// The properties hold render values already scaled by 100, with Steer in degrees. _center is
    /// the horizontal middle of the scan in the same scaled frame.
    /// </summary>
    public class LinearTissuePhysicalCoordinate : UpdateObjectBase, ITissuePhysicalCoordinate
    {
        #region Fields

        protected double _depthEnd;

        protected double _depthStart;

        protected double _width;

        protected double _beamPosition;

        protected double _steer;

        /// <summary>
        /// Set by Download or Deserialize and read only by GenerateImageBoundary, so it must be
        /// assigned before the boundary is built.
        /// </summary>
        private double _center;

        private static readonly Version CurrentVersion = new Version(1, 0);

        /// <summary>
        /// Returned by Convert when no transform exists yet, so callers get NaN coordinates instead
        /// of an exception.
        /// </summary>
        private static readonly DPoint InvalidPoint = new DPoint(double.NaN, double.NaN);

        /// <summary>
        /// Both transforms stay null until OnUpdated first runs. The forward transform is always
        /// the Inverse of the back transform.
        /// </summary>
        private DSkewTransform _logicalToPhysicalConvert;

        private DSkewTransform _logicalToPhysicalConvertBack;

        #endregion Fields

        #region Constructors

        public LinearTissuePhysicalCoordinate(IPhysicalCoordinateFactory factory)
        {
            Factory = factory;
        }

        #endregion Constructors

        #region Properties

        public IPhysicalCoordinateFactory Factory { get; private set; }

        public double DepthEnd
        {
            get { return _depthEnd; }
            // A value within 0.000001 of the current one, as judged by AlmostEquals, is ignored.
            // Repeated downloads of the same geometry therefore store nothing and call TryUpdate
            // only on a real change; the other setters follow the same rule.
            protected set
            {
                if( !_depthEnd.AlmostEquals( value, 0.000001 ) )
                {
                    _depthEnd = value;
                    TryUpdate();
                }
            }
        }
        public double DepthStart
        {
            get { return _depthStart; }
            protected set
            {
                if( !_depthStart.AlmostEquals( value, 0.000001 ) )
                {
                    _depthStart = value;
                    TryUpdate();
                }
            }
        }
        public double Width
        {
            get { return _width; }
            protected set
            {
                if( !_width.AlmostEquals( value, 0.000001 ) )
                {
                    _width = value;
                    TryUpdate();
                }
            }
        }
        public double BeamPosition
        {
            get { return _beamPosition; }
            protected set
            {
                if( !_beamPosition.AlmostEquals( value, 0.000001 ) )
                {
                    _beamPosition = value;
                    TryUpdate();
                }
            }
        }
        public double Steer
        {
            get { return _steer; }
            protected set
            {
                if( !_steer.AlmostEquals( value, 0.000001 ) )
                {
                    _steer = value;
                    TryUpdate();
                }
            }
        }

        #endregion Properties

        #region Methods

        public void Reset()
        {
            // The chained assignment sets each property to zero in turn, from right to left, and
            // each setter calls TryUpdate only if its value was not already zero. _center and the
            // transforms are left as they are.
            DepthStart = DepthEnd = Width = BeamPosition = Steer = 0.0f;
        }

        /// <summary>
        /// Maps a logical point through the inverse skew. Before OnUpdated has run, it logs a
        /// warning and returns (NaN, NaN) rather than throwing.
        /// </summary>
        public virtual DPoint Convert( DPoint pointInLogical )
        {
            if( _logicalToPhysicalConvert != null )
            {
                return _logicalToPhysicalConvert.Transform( pointInLogical );
            }

            Logger.WriteLineWarning( "Converter not ready." );
            return InvalidPoint;
        }

        /// <summary>
        /// Unlike Convert, this throws InvalidOperationException when the transform has not been
        /// built yet.
        /// </summary>
        public virtual DPoint ConvertBack( DPoint pointInPhysical )
        {
            if( _logicalToPhysicalConvertBack != null )
            {
                return _logicalToPhysicalConvertBack.Transform( pointInPhysical );
            }

            throw new InvalidOperationException( "Can't transform from physical to logical." );
        }

        /// <summary>
        /// The comparison is on the exact type, so a class derived from LinearBoundary is rejected.
        /// </summary>
        public virtual bool CheckBoundary( IImageBoundary boundary )
        {
            return boundary.GetType() == typeof( LinearBoundary );
        }

        protected virtual IDownloadContext GetContext( IPhysicalCoordinateFactory factory, IVisualArea area )
        {
            return factory.GetContext( CoordinateContextType.LinearTissue, area );
        }

        /// <summary>
        /// Builds a parallelogram from the scaled geometry: depths are shortened by cos(steer), and
        /// the bottom edge shifts right and the top edge left by half the depth span times
        /// sin(steer). Example: Steer 30, DepthStart 0, DepthEnd 10, Width 4 and _center 0 give dw
        /// 2.5, top corners (-4.5, 0) and (-0.5, 0), and bottom corners (0.5, 8.66) and (4.5,
        /// 8.66). Steer 0 gives a plain rectangle.
        /// </summary>
        protected virtual IImageBoundary GenerateImageBoundary()
        {
            var steerRad = Steer.ToRadians();
            var dw = (DepthEnd - DepthStart) * Math.Sin( steerRad ) / 2;
            var depthStart = DepthStart * Math.Cos( steerRad );
            var depthEnd = DepthEnd * Math.Cos( steerRad );
            var boundary = new LinearBoundary()
                {
                    TopLeft = new DPoint( _center - Width / 2 - dw, depthStart ),
                    TopRight = new DPoint( _center + Width / 2 - dw, depthStart ),
                    BottomLeft = new DPoint( _center - Width / 2 + dw, depthEnd ),
                    BottomRight = new DPoint( _center + Width / 2 + dw, depthEnd )
                };
            return boundary;
        }

        /// <summary>
        /// Writes the raw depths, the steer in degrees and the flips as 1 or 0 into the mode's
        /// float parameters, all inside the mode's sync breaker scope. depthStart and depthEnd here
        /// are the unscaled render values, not the properties.
        /// </summary>
        protected virtual void UpdateModeParameters( IMode mode, float depthStart, float depthEnd, float steer, float leftRight, float upDown )
        {
            using( mode.CreateSyncBreaker() )
            {
                var p1 = mode.Parameters.GetItem<FloatParameter>( RecordParams.LeftRight );

                var p2 = mode.Parameters.GetItem<FloatParameter>( RecordParams.UpDown );
                var p3 = mode.Parameters.GetItem<FloatParameter>( RecordParams.DepStart );
                var p4 = mode.Parameters.GetItem<FloatParameter>( RecordParams.DepEnd );
                var p5 = mode.Parameters.GetItem<FloatParameter>( RecordParams.Steer );

                p1.Value = leftRight;
                p2.Value = upDown;
                p5.Value = steer;
                p3.Value = depthStart;
                p4.Value = depthEnd;
            }
        }

        /// <summary>
        /// Holds the update lock for the whole download. If the context has no rendering, it logs
        /// when DebugCoordinate is set and returns false. It throws when Factory is null, and the
        /// cast of context.Coordinate throws if that is not an ITissueScanCoordinate.
        /// </summary>
        public virtual bool Download( IVisualArea area, ILogicalCoordinate logicalCoordinate )
        {
            using( LockOnUpdating() )
            {
                if( Factory == null )
                {
                    throw new InvalidOperationException( "Factory not exists" );
                }
                var context = GetContext( Factory, area );
                var mode = context.Mode;
                var visual = context.Visual;

                double time = 1e21;
                if( visual.IsFreezed )
                {
                    time = ((IProcessManager)visual).CineController.CurrentTime;
                }
                var acqTime = new TimeStamp( time );
                var renderCache = context.Rendering;
                if( renderCache != null )
                {
                    var renderCoordinate = (ITissueScanCoordinate)context.Coordinate;

                    var w = renderCoordinate.MaxValues.X;
                    var h = renderCoordinate.MaxValues.Y;

                    var left = renderCoordinate.TrueOrigo.X;
                    var top = renderCoordinate.TrueOrigo.Y;
                    var isLrFlip = renderCoordinate.LeftRight;
                    var isUdFlip = renderCoordinate.UpDown;
                    // A left-right flip moves the region's left edge one full width left of
                    // TrueOrigo.X; for example, X 0.03 and w 0.04 give -0.01. An up-down flip does
                    // the same for the top, using h.
                    if( isLrFlip )
                    {
                        left = left - w;
                    }

                    if( isUdFlip )
                    {
                        top = top - h;
                    }

                    // The properties take the render values scaled by 100, so 0.02 becomes 2,
                    // while UpdateModeParameters below receives the unscaled ones.
                    DepthStart = renderCoordinate.DepthStart * 100;
                    DepthEnd = renderCoordinate.DepthEnd * 100;

                    var wInCm = renderCoordinate.Width;
                    Width = wInCm * 100;

                    // Angle is stored in degrees, and GenerateImageBoundary converts it back to
                    // radians.
                    Steer = renderCoordinate.Angle.ToDegrees();
                    BeamPosition = renderCoordinate.BeamPosition;
                    UpdateModeParameters( mode, (float)renderCoordinate.DepthStart, (float)renderCoordinate.DepthEnd,
                                          (float)Steer, isLrFlip ? 1 : 0, isUdFlip ? 1 : 0 );

                    // The region is the flip-adjusted origin together with the full extent, all
                    // scaled by 100.
                    logicalCoordinate.Region = new RectRegion( left * 100, top * 100, w * 100, h * 100 );

                    logicalCoordinate.IsFlipHorizontal = isLrFlip;
                    logicalCoordinate.IsFlipVertical = isUdFlip;

                    // Rebuilds the skew transforms from the new Steer and depths before Download
                    // returns.
                    OnUpdated();

                    // Must be set before GenerateImageBoundary, which reads it. With left -0.01
                    // and w 0.04 it is (-0.01 + 0.02) * 100 = 1.
                    _center = (left + w / 2) * 100;
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                }
                else
                {
                    Logger.WriteLineErrorIf( DebugCoordinate, "Get RenderCache from mode:{0} failed ", mode.Name );
                }
                return (renderCache != null);
            }
        }

        /// <summary>
        /// Rebuilds both transforms from Steer and the mid depth; DepthStart 2 and DepthEnd 10 give
        /// 6. Convert uses the Inverse of the back transform, so the two directions stay paired.
        /// </summary>
        protected override void OnUpdated()
        {
            _logicalToPhysicalConvertBack = new DSkewTransform( Steer, 0, 0, (DepthEnd + DepthStart) / 2 );
            _logicalToPhysicalConvert = _logicalToPhysicalConvertBack.Inverse;
        }

        /// <summary>
        /// Writes the attributes with the invariant culture so Deserialize can parse them in any
        /// locale, with the version written as 1.0.
        /// </summary>
        public void Serialize( XmlWriter writer )
        {
            writer.WriteAttributeString( "Version", CurrentVersion.ToString() );
            writer.WriteAttributeString( "DepthStart", DepthStart.ToString( CultureInfo.InvariantCulture ) );
            writer.WriteAttributeString( "DepthEnd", DepthEnd.ToString( CultureInfo.InvariantCulture ) );
            writer.WriteAttributeString( "Width", Width.ToString( CultureInfo.InvariantCulture ) );
            writer.WriteAttributeString( "BeamPosition", BeamPosition.ToString( CultureInfo.InvariantCulture ) );
            writer.WriteAttributeString( "Steer", Steer.ToString( CultureInfo.InvariantCulture ) );
            writer.WriteAttributeString( "Center", _center.ToString( CultureInfo.InvariantCulture ) );
        }

        public void Deserialize( XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            Version version;
            // Only version 1.0 is accepted; a missing or different Version attribute throws
            // NotSupportedException. A missing numeric attribute makes double.Parse throw.
            if( Version.TryParse( reader.GetAttribute( "Version" ), out version ) && (version == CurrentVersion) )
            {
                using( LockOnUpdating() )
                {
                    DepthStart = double.Parse( reader.GetAttribute( "DepthStart" ), CultureInfo.InvariantCulture );
                    DepthEnd = double.Parse( reader.GetAttribute( "DepthEnd" ), CultureInfo.InvariantCulture );
                    Width = double.Parse( reader.GetAttribute( "Width" ), CultureInfo.InvariantCulture );
                    BeamPosition = double.Parse( reader.GetAttribute( "BeamPosition" ), CultureInfo.InvariantCulture );
                    Steer = double.Parse( reader.GetAttribute( "Steer" ), CultureInfo.InvariantCulture );
                    // Restored before the boundary is rebuilt, since GenerateImageBoundary reads
                    // it. The Region and flip flags of logicalCoordinate are not restored here.
                    _center = double.Parse( reader.GetAttribute( "Center" ), CultureInfo.InvariantCulture );
                    logicalCoordinate.ImageBoundary = GenerateImageBoundary();

                }
            }
            else
            {
                throw new NotSupportedException( "Unknow version of LinearTissuePhysicalCoordinate." );
            }
        }

        #endregion Methods
    }
}
