/*
 * Supplies the physical coordinate for a Doppler spectrum, with a time axis spanning the sweep and
 * a velocity axis. Download reads the mode's invert and columns parameters, then takes the
 * baseline, sweep speed and velocity interval from the Doppler scan coordinate the factory
 * provides. It stores these through change-checked setters and writes the region, vertical flip
 * and cm/s unit into the logical coordinate. Point conversion is the identity, any boundary is
 * accepted, and XML persistence is not supported.
 */
using System;
using System.Xml;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.DataManager.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Controls;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Cines;
using Alsaren.Models.Base.Utilities;
using Alsaren.DataManager.CommonObject;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.LineBundle;
using RecordParams = Alsaren.DataManager.Infrastructure.RecordParams;
using Alsaren.DataManager.Render;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class DopplerPhysicalCoordinate : UpdateObjectBase, ITimeMotionPhysicalCoordiante
    {

        #region Properties

        public IPhysicalCoordinateFactory Factory
        {
            get;
            private set;
        }

        private double _baseLine;
        public double BaseLine
        {
            get
            {
                return _baseLine;
            }
            protected set
            {
                // A change smaller than 1e-6 is ignored; otherwise the value is stored and
                // TryUpdate is called. Each setter in this class follows the same pattern.
                if (!NumericTools.AlmostEquals(_baseLine, value, 0.000001))
                {
                    _baseLine = value;
                    TryUpdate();
                }
            }
        }

        private double _horizontalSweep;
        public double SweepSpeed
        {
            get
            {
                return _horizontalSweep;
            }
            protected set
            {
                if (!NumericTools.AlmostEquals(_horizontalSweep, value, 0.000001))
                {
                    _horizontalSweep = value;
                    TryUpdate();
                }
            }
        }

        private double _velocityMax;
        public double VelocityMax
        {
            get
            {
                return _velocityMax;
            }
            protected set
            {
                if (!NumericTools.AlmostEquals(_velocityMax, value, 0.000001))
                {
                    _velocityMax = value;
                    TryUpdate();
                }
            }
        }

        private double _velocityMin;
        public double VelocityMin
        {
            get
            {
                return _velocityMin;
            }
            protected set
            {
                if (!NumericTools.AlmostEquals(_velocityMin, value, 0.000001))
                {
                    _velocityMin = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// The interface's Max and Min expose the velocity range as stored, that is, already
        /// multiplied by 100 in Download.
        /// </summary>
        double ITimeMotionPhysicalCoordiante.Max
        {
            get
            {
                return VelocityMax;
            }
        }

        double ITimeMotionPhysicalCoordiante.Min
        {
            get
            {
                return VelocityMin;
            }
        }

        #endregion

        public DopplerPhysicalCoordinate(IPhysicalCoordinateFactory factory)
        {
            Factory = factory;
        }
        public void Reset()
        {
            // The chained assignment zeroes all four values, and each setter calls TryUpdate only
            // if its previous value was not already near zero.
            BaseLine = VelocityMax = VelocityMin = SweepSpeed = 0;
        }

        public Point Convert(Point point)
        {
            return point;
        }

        public Point ConvertBack(Point point)
        {
            return point;
        }

        public bool CheckBoundary(IImageBoundary boundary)
        {
            return true;
        }

        protected virtual IDownloadContext GetContext(IPhysicalCoordinateFactory factory, IVisualArea area)
        {
            return factory.GetContext(CoordinateContextType.Doppler, area);
        }

        /// <summary>
        /// Runs inside LockOnUpdating and the mode's sync breaker. It throws when there is no
        /// factory, and returns false without changing any state when the context has no rendering.
        /// </summary>
        public virtual bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            using (LockOnUpdating())
            {
                IMode mode = area.Mode;
                IVisual visual = mode.Visual;
                using (mode.CreateSyncBreaker())
                {
                    if (Factory == null)
                    {
                        throw new InvalidOperationException("Factory not exists");
                    }
                    IDownloadContext context = GetContext(Factory, area);

                    // This value drives IsFlipVertical; the same parameter is read again below to
                    // negate the interval.
                    var inverted = mode.Parameters.GetItem<BoolParameter>(RecordParams.RealInvert).Value;
                    // The Columns parameter is the fallback sweep speed, replaced only when the
                    // scan coordinate reports a positive one.
                    var sweepSpeedPm = mode.Parameters.GetItem<FloatParameter>(RecordParams.Columns).Value;

                    var interval = TimeInterval.EmptyTimeInterval;
                    double baseline;
                    var rc = context.Rendering;
                    // The explicit cast runs before the rendering check, so a context whose
                    // Coordinate is not an IDopplerScanCoordinate throws InvalidCastException even
                    // when the method would return false.
                    var coordinate = (IDopplerScanCoordinate)context.Coordinate;
                    if (rc != null)
                    {
                        baseline = coordinate.Baseline;
                        if (coordinate.SweepSpeed > 0)
                        {
                            sweepSpeedPm = coordinate.SweepSpeed;
                        }
                        interval = coordinate.Interval;
                    }
                    else
                    {
                        Logger.WriteLineErrorIf(DebugCoordinate,
                            "Get RenderCache from mode:{0} failed ",
                            mode.Name);
                        return false;
                    }

                    double visualMax = 0;
                    double visualMin = 0;

                    // The interval ends are rounded to 4 decimals. When inverted, they are swapped
                    // and negated: an interval of -0.3 to 0.5 becomes a minimum of -0.5 and a
                    // maximum of 0.3.
                    if (!interval.IsEmpty())
                    {
                        visualMin = Math.Round(interval.Start, 4);
                        visualMax = Math.Round(interval.End, 4);
                        if (mode.Parameters.GetItem<BoolParameter>(RecordParams.RealInvert).Value)
                        {
                            visualMin = -Math.Round(interval.End, 4);
                            visualMax = -Math.Round(interval.Start, 4);
                        }
                    }
                    else
                    {
                        // With no interval, the new range comes from the previously stored
                        // velocities. One hundredth of the old range times the baseline gives the
                        // top, and the bottom lies one hundredth of the range below it.
                        double singlePercent = (VelocityMax - VelocityMin) / 100;
                        visualMax = singlePercent * baseline;
                        visualMin = visualMax - singlePercent;
                    }
                    SweepSpeed = sweepSpeedPm;
                    BaseLine = baseline;
                    // Both limits are multiplied by 100; for example, an interval end of 0.75 is
                    // stored as 75.
                    VelocityMin = visualMin * 100;
                    VelocityMax = visualMax * 100;

                    // The region runs from -SweepSpeed to 0 on x, with VelocityMax as the top
                    // corner and VelocityMin as the bottom.
                    logicalCoordinate.Region = new RectRegion(
                            new Point(-SweepSpeed, VelocityMax),
                            new Point(0, VelocityMin));
                    logicalCoordinate.IsFlipVertical = inverted;
                    logicalCoordinate.YUnit = Unit.CmPerS;
                }
            }
            return true;
        }

        public void Serialize(XmlWriter writer)
        {
            // Both XML methods throw, so this coordinate cannot be written or restored.
            throw new NotSupportedException();
        }

        public void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            throw new NotSupportedException();
        }
    }
}
