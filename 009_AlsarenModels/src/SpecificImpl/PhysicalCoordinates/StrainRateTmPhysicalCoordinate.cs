/*
 * Supplies the coordinate range for a strain rate time-motion trace. Download copies the start
 * time, sweep speed and value limits from the factory context's render coordinate without scaling.
 * It then sets the logical region, a vertical flip and the render coordinate's unit. Point
 * conversion and serialization throw NotSupportedException, and every boundary is accepted.
 */
using System;
using System.Xml;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Utilities;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class StrainRateTmPhysicalCoordinate : UpdateObjectBase, IStrainPhysicalCoordinate
    {
        #region Fields

        /// <summary>
        /// Set only by Download from the render coordinate's start time.
        /// </summary>
        private double _startTime;

        private double _max;

        private double _min;

        /// <summary>
        /// Readonly and set only by the constructor; Download throws when it is null.
        /// </summary>
        private readonly IPhysicalCoordinateFactory _factory;

        private double _horizontalSweep;

        #endregion Fields

        #region Constructors

        public StrainRateTmPhysicalCoordinate( IPhysicalCoordinateFactory factory )
        {
            _factory = factory;
        }

        #endregion Constructors

        #region Properties

        public double StartTime
        {
            get { return _startTime; }
            protected set
            {
                if( !_startTime.AlmostEquals( value, 0.000001 ) )
                {
                    _startTime = value;
                    TryUpdate();
                }
            }
        }

        public double Max
        {
            get { return _max; }
            protected set
            {
                if( !_max.AlmostEquals( value, 0.000001 ) )
                {
                    _max = value;
                    TryUpdate();
                }
            }
        }

        public double Min
        {
            get { return _min; }
            protected set
            {
                if( !_min.AlmostEquals( value, 0.000001 ) )
                {
                    _min = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// These explicit interface members forward to the public Max and Min, which hold the
        /// render coordinate's limits unchanged.
        /// </summary>
        double ITimeMotionPhysicalCoordiante.Max
        {
            get { return Max; }
        }

        double ITimeMotionPhysicalCoordiante.Min
        {
            get { return Min; }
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

        #endregion Properties

        #region Methods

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
        /// Holds the update lock and the mode's sync breaker throughout. Returns true unless
        /// something throws, such as a null factory or a context coordinate that is not an
        /// IStrainRateTimeMotionCoordinate.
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
                    var renderCoordinate = (IStrainRateTimeMotionCoordinate)context.Coordinate;
                    // hTime and StartTime take the same render value, and the region below uses
                    // hTime.
                    var hTime = renderCoordinate.StartTime;
                    SweepSpeed = renderCoordinate.SweepSpeed;
                    StartTime = renderCoordinate.StartTime;
                    Min = renderCoordinate.Min;
                    Max = renderCoordinate.Max;
                    // Biomechanics traces, like other types, use Min as the region's top. For
                    // example, Min -4 and Max 6 give a region that runs from -4 to 6.
                    var top = Min;
                // Here x starts at the start time rather than at -SweepSpeed: StartTime 1.5 and
                // SweepSpeed 3 cover 1.5 to 4.5. The height is Max - Min, which is 10 for the
                // example above.
                logicalCoordinate.Region = new RectRegion(hTime, top, SweepSpeed, Max - Min);
                    logicalCoordinate.IsFlipVertical = true;
                    // The y unit comes from the render coordinate rather than being fixed.
                    logicalCoordinate.YUnit = renderCoordinate.Unit;
                }
            }
            return true;
        }

        /// <summary>
        /// Each setter calls TryUpdate only if its value was not already zero.
        /// </summary>
        public void Reset()
        {
            Min = Max = SweepSpeed = 0;
        }

        public void Serialize( XmlWriter writer )
        {
            throw new NotSupportedException();
        }

        protected virtual IDownloadContext GetContext( IPhysicalCoordinateFactory factory, IVisualArea area )
        {
            return factory.GetContext( CoordinateContextType.StrainRateTimeMotion, area );
        }

        #endregion Methods
    }
}
