/*
 * Supplies the physical coordinate for a tissue time-motion strip, with a time axis spanning the
 * sweep and a depth axis in cm. Download reads the sweep speed, vertical flip and depth range from
 * the tissue time-motion scan coordinate the factory provides. It stores them through
 * change-checked setters and writes the region, flip and unit into the logical coordinate.
 * Conversions are the identity, every boundary is accepted, and XML persistence is not supported.
 */
using System;
using System.Xml;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Render;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Controls;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Cines;
using Alsaren.Models.Base.Utilities;
using Alsaren.DataManager.CoordinatesTransformation;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    public class TissueTimeMotionPhysicalCoordiante : UpdateObjectBase, ITimeMotionPhysicalCoordiante
    {
        #region Properties

        public IPhysicalCoordinateFactory Factory
        {
            get;
            private set;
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
                // A change smaller than 1e-6 is ignored; otherwise the value is stored and
                // TryUpdate is called. Each setter in this class follows the same pattern.
                if (!NumericTools.AlmostEquals(_depthStart, value, 0.000001))
                {
                    _depthStart = value;
                    TryUpdate();
                }
            }
        }

        private double _depthEnd;
        public double DepthEnd
        {
            get
            {
                return _depthEnd;
            }
            protected set
            {
                if (!NumericTools.AlmostEquals(_depthEnd, value, 0.000001))
                {
                    _depthEnd = value;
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

        /// <summary>
        /// The interface's Max and Min expose the stored depth end and start, both already
        /// multiplied by 100.
        /// </summary>
        double ITimeMotionPhysicalCoordiante.Max
        {
            get
            {
                return DepthEnd;
            }
        }

        double ITimeMotionPhysicalCoordiante.Min
        {
            get
            {
                return DepthStart;
            }
        }

        #endregion

        public TissueTimeMotionPhysicalCoordiante(IPhysicalCoordinateFactory factory)
        {
            Factory = factory;
        }
        public void Reset()
        {
            // The chained assignment zeroes all three values through their setters.
            DepthEnd = DepthStart = SweepSpeed = 0;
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
            return factory.GetContext(CoordinateContextType.TissueTimeMotion, area);
        }

        /// <summary>
        /// Runs inside LockOnUpdating and the mode's sync breaker. It throws without a factory and
        /// returns false, leaving state unchanged, when the context has no rendering.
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

                    TimeStamp time = context.Time;
                    bool inverted;
                    var rc = context.Rendering;
                    if (rc != null)
                    {
                        // The cast throws InvalidCastException if the context's Coordinate is not
                        // an ITissueTimeMotionScanCoordinate.
                        var coordinate = (ITissueTimeMotionScanCoordinate)context.Coordinate;
                        SweepSpeed = coordinate.SweepSpeed;
                        inverted = coordinate.UpDown;
                        // The depths are multiplied by 100; for example, 0.01 to 0.08 is stored as
                        // 1 to 8.
                        DepthEnd = coordinate.DepthEnd * 100;
                        DepthStart = coordinate.DepthStart * 100;
                    }
                    else
                    {
                        Logger.WriteLineErrorIf(DebugCoordinate,
                            "Get RenderCache from mode:{0} failed ",
                            mode.Name);
                        return false;
                    }

                    // This uses the origin-plus-size form, so x spans -SweepSpeed to 0 and y spans
                    // DepthStart to DepthEnd. With the example depths, the height is 7.
                    logicalCoordinate.Region = new RectRegion(-SweepSpeed, DepthStart, SweepSpeed, DepthEnd - DepthStart);
                    logicalCoordinate.IsFlipVertical = inverted;
                    logicalCoordinate.YUnit = Alsaren.Infrastructure.Enums.Unit.cm;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the depths exactly as passed, without the ×100 scaling that Download applies.
        /// </summary>
        protected virtual void UpdateDepth(IRenderCache renderCache, double acqTime, double depthStart, double depthEnd)
        {
            DepthStart = depthStart;
            DepthEnd = depthEnd;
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
