/*
 * Describes a Doppler display whose logical and physical points are the same, so Convert and
 * ConvertBack return their input and CheckBoundary accepts any boundary. Download reads the
 * invert, sweep speed and sample-line parameters from the mode, and the baseline, sweep speed and
 * velocity interval from the factory's Doppler scan coordinate. It stores these, with the velocity
 * limits scaled by 100, and then derives the logical region and Y unit from them. XML
 * serialization is not supported.
 */
using System;
using System.Xml;
using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Render;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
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
    public class DopplerPhysicalCoordinate : UpdateObjectBase, ITimeMotionPhysicalCoordiante
    {
        #region ITissuePhysicalCoordinate

        public IPhysicalCoordinateFactory Factory { get; private set; }

        double _baseLine;

        public double BaseLine
        {
            get { return _baseLine; }
            protected set
            {
                if (NumericTools.AlmostEquals(_baseLine, value, 0.000001) == false)
                {
                    _baseLine = value;
                    TryUpdate();
                }
            }
        }

        double _horizontalSweep;

        public double SweepSpeed
        {
            get { return _horizontalSweep; }
            protected set
            {
                if (NumericTools.AlmostEquals(_horizontalSweep, value, 0.000001) == false)
                {
                    _horizontalSweep = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// Changed only by Download, and only when the auto-trace line parameter exists; otherwise
        /// it keeps its previous value.
        /// </summary>
        public int SampleLineCount { get; private set; }

        // ReSharper disable once InconsistentNaming
        double _velocityMax;

        public double VelocityMax
        {
            get { return _velocityMax; }
            protected set
            {
                if (NumericTools.AlmostEquals(_velocityMax, value, 0.000001) == false)
                {
                    _velocityMax = value;
                    TryUpdate();
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        double _velocityMin;

        public double VelocityMin
        {
            get { return _velocityMin; }
            protected set
            {
                if (NumericTools.AlmostEquals(_velocityMin, value, 0.000001) == false)
                {
                    _velocityMin = value;
                    TryUpdate();
                }
            }
        }

        /// <summary>
        /// The time-motion Max and Min are the stored velocity limits, already scaled by 100.
        /// </summary>
        double ITimeMotionPhysicalCoordiante.Max
        {
            get { return VelocityMax; }
        }

        double ITimeMotionPhysicalCoordiante.Min
        {
            get { return VelocityMin; }
        }

        #endregion


        #region constructor

        public DopplerPhysicalCoordinate(IPhysicalCoordinateFactory factory)
        {
            Factory = factory;
        }

        #endregion

        /// <summary>
        /// Goes through the setters, so each value that actually changes calls TryUpdate;
        /// SampleLineCount is not reset.
        /// </summary>
        public void Reset()
        {
            BaseLine = SweepSpeed = 0d;
            VelocityMax = 0d;
            VelocityMin = 0d;
        }

        public DPoint Convert(DPoint point)
        {
            return point;
        }

        public DPoint ConvertBack(DPoint point)
        {
            return point;
        }

        // ReSharper disable once InconsistentNaming
        public bool CheckBoundary(IImageBoundary boundary)
        {
            return true;
        }

        protected virtual IDownloadContext GetContext(IPhysicalCoordinateFactory factory
            , IVisualArea area)
        {
            return factory.GetContext(CoordinateContextType.Doppler, area);
        }

        public virtual bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            using (LockOnUpdating())
            {
                // The mode comes from the area directly; the context supplies only the render
                // cache and the scan coordinate.
                IMode mode = area.Mode;
                IVisual visual = mode.Visual;

                using (mode.CreateSyncBreaker())
                {
                    if (Factory == null)
                    {
                        throw new InvalidOperationException("Factory not exists");
                    }

                    IDownloadContext context = GetContext(Factory, area);

                    // The invert flag is used twice below: as the vertical flip and to mirror the
                    // velocity interval.
                    var invertBool = mode.Parameters.GetItem<BoolParameter>(RecordParams.PNL_PW_INVERT);

                    var sweepFloat = mode.Parameters.GetItem<FloatParameter>(RecordParams.PNL_SWEEPSPEED);
                    // The panel sweep speed is the fallback, and a positive sweep speed from the
                    // scan coordinate replaces it.
                    float sweepSpeed = sweepFloat.Value;

                    bool isFlipVertical = invertBool.Value;

                    var sampleLineFloat = mode.Parameters.GetItem<FloatParameter>(RecordParams.PNL_CALC_AUTOTRACE_LINE);
                    if (sampleLineFloat != null)
                    {
                        SampleLineCount = (int)sampleLineFloat.Value;
                    }


                    TimeInterval interval = TimeInterval.EmptyTimeInterval;
                    double baseline;

                    IRenderCache render = context.Rendering;

                    var coordinate = (IDopplerScanCoordinate)context.Coordinate;

                    if (render != null)
                    {
                        baseline = coordinate.Baseline;

                        if (coordinate.SweepSpeed > 0)
                        {
                            sweepSpeed = coordinate.SweepSpeed;
                        }
                        interval = coordinate.Interval;
                    }
                    else
                    {
                        Logger.WriteLineErrorIf(DebugCoordinate, "Get RenderCache from mode:{0} failed ", mode.Name);
                        // Returns before any property changes, so the previous values stay in
                        // place.
                        return false;
                    }

                    double velocityMin = 0;
                    double velocityMax = 0;
                    if (interval.IsEmpty() == false)
                    {
                        // The interval ends are rounded to 4 decimals before the ×100 scaling
                        // below.
                        velocityMin = Math.Round(interval.Start, 4);
                        velocityMax = Math.Round(interval.End, 4);

                        // An inverted display mirrors the interval: start -0.2 and end 0.6 become
                        // min -0.6 and max 0.2, stored as -60 and 20.
                        if (invertBool.Value)
                        {
                            velocityMin = -Math.Round(interval.End, 4);
                            velocityMax = -Math.Round(interval.Start, 4);
                        }
                    }
                    else
                    {
                        // With no interval, the previously stored limits set the span. Stored
                        // limits of 50 and -50 give v = 1 in unscaled units, and a baseline of 0.5
                        // then yields max 0.5 and min -0.5, stored again as 50 and -50. If both
                        // stored limits are 0, the span stays 0.
                        double v = (VelocityMax - VelocityMin) / 100;
                        velocityMax = v * baseline;
                        velocityMin = velocityMax - v;
                    }

                    // These are set before the region because the region reads them back through
                    // the properties.
                    SweepSpeed = sweepSpeed;
                    BaseLine = baseline;

                    VelocityMin = velocityMin * 100d;
                    VelocityMax = velocityMax * 100d;

                    // Built from the points (-SweepSpeed, VelocityMax) and (0, VelocityMin), using
                    // the scaled velocity limits.
                    logicalCoordinate.Region = new RectRegion(new DPoint(-SweepSpeed, VelocityMax), new DPoint(0d, VelocityMin));
                    logicalCoordinate.IsFlipVertical = isFlipVertical;

                    logicalCoordinate.YUnit = Unit.cms;
                }
            }

            return true;
        }

        #region Implementation of ISerialization

        /// <summary>
        /// Throws NotSupportedException, as Deserialize does.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        public void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
