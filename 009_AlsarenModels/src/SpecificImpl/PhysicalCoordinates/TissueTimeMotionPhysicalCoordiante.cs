/*
 * Supplies the depth and time range for a tissue time-motion trace. Download takes the sweep
 * speed, depths and up-down flip from the factory context's render coordinate and scales the
 * depths by 100. It writes a region that ends at time 0, with the y unit in mm. Convert and
 * ConvertBack return the point unchanged, every boundary is accepted, and serialization throws
 * NotSupportedException.
 */
using System;
using System.Xml;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Render;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class TissueTimeMotionPhysicalCoordiante : UpdateObjectBase, ITimeMotionPhysicalCoordiante
    {
        #region Fields

        private double _depthStart;

        private double _depthEnd;

        private double _horizontalSweep;

        #endregion Fields

        #region Constructors

        public TissueTimeMotionPhysicalCoordiante( IPhysicalCoordinateFactory factory )
        {
            Factory = factory;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set once by the constructor; Download throws when it is null.
        /// </summary>
        public IPhysicalCoordinateFactory Factory { get; private set; }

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

        public double DepthEnd
        {
            get { return _depthEnd; }
            protected set
            {
                if( !_depthEnd.AlmostEquals( value, 0.000001 ) )
                {
                    _depthEnd = value;
                    TryUpdate();
                }
            }
        }
        public double SweepSpeed
        {
            get { return _horizontalSweep; }
            protected set
            {
                if( !_horizontalSweep.AlmostEquals( value, 0.000001 ) )
                {
                    _horizontalSweep = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// These explicit interface members expose DepthEnd as Max and DepthStart as Min.
        /// </summary>
        double ITimeMotionPhysicalCoordiante.Max
        {
            get { return DepthEnd; }
        }

        double ITimeMotionPhysicalCoordiante.Min
        {
            get { return DepthStart; }
        }
        #endregion Properties

        #region Methods

        public void Reset()
        {
            DepthStart = DepthEnd = SweepSpeed = 0;
        }

        /// <summary>
        /// Logical and physical points are the same here, so both directions return their input.
        /// </summary>
        public DPoint Convert( DPoint point )
        {
            return point;
        }

        public DPoint ConvertBack( DPoint point )
        {
            return point;
        }

        public bool CheckBoundary( IImageBoundary boundary )
        {
            return true;
        }

        protected virtual IDownloadContext GetContext( IPhysicalCoordinateFactory factory, IVisualArea area )
        {
            return factory.GetContext( CoordinateContextType.TissueTimeMotion, area );
        }

        /// <summary>
        /// Holds the update lock and the mode's sync breaker throughout. If the context has no
        /// rendering, it logs when DebugCoordinate is set and returns false, leaving
        /// logicalCoordinate untouched. It throws when Factory is null or when context.Coordinate
        /// is not an ITissueTimeMotionScanCoordinate.
        /// </summary>
        public virtual bool Download( IVisualArea area, ILogicalCoordinate logicalCoordinate )
        {
            using( LockOnUpdating() )
            {
                var mode = area.Mode;
                var visual = mode.Visual;
                using( mode.CreateSyncBreaker() )
                {
                    if( Factory == null )
                    {
                        throw new InvalidOperationException( "Factory not exists" );
                    }
                    var context = GetContext( Factory, area );
                    var time = context.Time;

                    bool isUpDownFlip;
                    var renderCache = context.Rendering;
                    if( renderCache != null )
                    {
                        var renderCoordinate = (ITissueTimeMotionScanCoordinate)context.Coordinate;
                        SweepSpeed = renderCoordinate.SweepSpeed;
                        isUpDownFlip = renderCoordinate.UpDown;


                        // Depths are scaled by 100, so 0.05 becomes 5, as in the linear tissue
                        // coordinate.
                        DepthEnd = renderCoordinate.DepthEnd * 100;
                        DepthStart = renderCoordinate.DepthStart * 100;
                    }
                    else
                    {
                        Logger.WriteLineErrorIf( DebugCoordinate, "Get RenderCache from mode:{0} failed ", mode.Name );
                        return false;
                    }
                    // x runs from -SweepSpeed to 0 and y from DepthStart to DepthEnd; SweepSpeed 4
                    // with depths 1 and 9 gives the region (-4, 1, 4, 8).
                    logicalCoordinate.Region = new RectRegion( -SweepSpeed, DepthStart, SweepSpeed, DepthEnd - DepthStart );
                    // isUpDownFlip is assigned on every path that reaches here, because the other
                    // branch returns early.
                    logicalCoordinate.IsFlipVertical = isUpDownFlip;
                    logicalCoordinate.YUnit = Unit.mm;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the given depths as they are through the setters, without the scaling by 100 that
        /// Download applies, so each calls TryUpdate only on a change.
        /// </summary>
        protected virtual void UpdateDepth( IRenderCache renderCache, double acqTime, double depthStart, double depthEnd )
        {
            DepthStart = depthStart;
            DepthEnd = depthEnd;
        }

        public void Serialize( XmlWriter writer )
        {
            throw new NotSupportedException();
        }

        public void Deserialize( XmlReader reader, ILogicalCoordinate logicalCoordinate )
        {
            throw new NotSupportedException();
        }
        #endregion Methods
    }
}
