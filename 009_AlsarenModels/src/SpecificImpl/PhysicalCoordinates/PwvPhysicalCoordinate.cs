/*
 * Supplies the coordinate range for a Pwv time-motion trace. Download reads the sweep speed and
 * wave range from the factory context. It writes into the logical coordinate a vertical range
 * symmetric around zero and a horizontal span that ends at zero. Point conversion and
 * serialization throw NotSupportedException, and every boundary is accepted.
 */
using System;
using System.Xml;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class PwvPhysicalCoordinate : UpdateObjectBase, ITimeMotionPhysicalCoordiante, ISerialization
    {
        private double _depthEnd;

        private double _depthStart;

        /// <summary>
        /// Readonly and set only by the constructor; Download throws when it is null.
        /// </summary>
        private readonly IPhysicalCoordinateFactory _factory;

        private double _horizontalSweep;

        public PwvPhysicalCoordinate( IPhysicalCoordinateFactory factory )
        {
            _factory = factory;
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

        /// <summary>
        /// These explicit interface members expose the depth range as the trace's Max and Min.
        /// </summary>
        double ITimeMotionPhysicalCoordiante.Max
        {
            get { return DepthEnd; }
        }

        double ITimeMotionPhysicalCoordiante.Min
        {
            get { return DepthStart; }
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

        public bool CheckBoundary( IImageBoundary boundary )
        {
            return true;
        }

        public DPoint Convert( DPoint point )
        {
            throw new NotSupportedException();
        }

        public DPoint ConvertBack( DPoint point )
        {
            throw new NotSupportedException();
        }

        public void Deserialize( XmlReader reader, ILogicalCoordinate logicalCoordinate )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds the update lock and the mode's sync breaker for the whole body. Returns true
        /// unless something throws, such as a null factory or a context coordinate that is not an
        /// IPwvTimeMotionCoordinate.
        /// </summary>
        public virtual bool Download( IVisualArea area, ILogicalCoordinate logicalCoordinate )
        {
            using( LockOnUpdating() )
            {
                var mode = area.Mode;
                using( mode.CreateSyncBreaker() )
                {
                    if( _factory == null )
                    {
                        throw new InvalidOperationException( "Factory not exists" );
                    }
                    var context = GetContext( _factory, area );
                    var renderCoordinate = (IPwvTimeMotionCoordinate)context.Coordinate;
                    SweepSpeed = renderCoordinate.SweepSpeed;
                    // The vertical range is symmetric around zero at six times the wave range:
                    // WaveRange 2 gives -12 to 12, a region height of 24.
                    DepthStart = -renderCoordinate.WaveRange * 6;
                    DepthEnd = renderCoordinate.WaveRange * 6;
                    // The region starts at -SweepSpeed and is SweepSpeed wide, so it ends at 0;
                    // SweepSpeed 5 covers -5 to 0. Download always flips the y axis and sets its
                    // unit to Hz.
                    logicalCoordinate.Region = new RectRegion( -SweepSpeed, DepthStart, SweepSpeed, DepthEnd - DepthStart );
                    logicalCoordinate.IsFlipVertical = true;
                    logicalCoordinate.YUnit = Unit.Hz;
                }
            }
            return true;
        }

        /// <summary>
        /// Each setter calls TryUpdate only if its value was not already zero.
        /// </summary>
        public void Reset()
        {
            DepthStart = DepthEnd = SweepSpeed = 0;
        }

        public void Serialize( XmlWriter writer )
        {
            throw new NotSupportedException();
        }

        protected virtual IDownloadContext GetContext( IPhysicalCoordinateFactory factory, IVisualArea area )
        {
            return factory.GetContext( CoordinateContextType.PwvTimeMotion, area );
        }
    }
}
