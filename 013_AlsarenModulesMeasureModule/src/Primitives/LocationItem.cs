/*
 * Location is a single-point measurement driven by pointer events. OnExecute switches between
 * Waiting and Finished on Confirm. When the item was built with move tracking, the point also
 * follows the pointer while Waiting. UpdateFeature creates or moves the LocationFeature and then
 * runs the attached calculator: IGeoCalculator implementations receive the event, and other
 * calculators recompute from the feature. The three static factories check the meta's base type
 * and pair the item with TissueDepthCal, MDepthCal or DopplerVelocityCal, which write depth,
 * velocity or pressure-gradient values into the feature.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class Location : GeoItem<LocationFeature>
    {
        /// <summary>
        /// The third argument is stored in _updateFeatureOnMouseMove. Of the factories below, only
        /// CreateTissueDepth and CreateDopplerVelocity pass true.
        /// </summary>
        internal Location(ItemMeta meta, IMeasureItem parent = null, bool updateFeatureOnMouseMouse = false)
            : base(meta, parent)
        {
            _updateFeatureOnMouseMove = updateFeatureOnMouseMouse;
        }

        /// <summary>
        /// A null feature leaves the item Waiting for its first Confirm, and a non-null feature
        /// marks it Finished at once.
        /// </summary>
        protected override bool OnInitialize(LocationFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            State = GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;
            return true;
        }

        /// <summary>
        /// Builds a feature with a default point and default units, then copies every dictionary
        /// entry into its Values by key, so the result carries values but no real position.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            LocationFeature feature = new LocationFeature(default(Point), this, default(Unit), default(Unit));

            foreach (var pair in values)
            {
                feature.Values[pair.Key] = pair.Value;
            }

            return feature;
        }

        /// <summary>
        /// Returns true only when the event changed the item. Null args, other actions, and Move
        /// events on untracked items all return false.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args == null) return false;

            switch (args.Action)
            {
                case PointAction.Confirm:
                    // Confirm on a finished item starts over. With AllowRepeatedlyMeasure the old
                    // feature is handed back to Initialize, otherwise null is, and State is then
                    // forced to Waiting whatever Initialize left. The same click also places the
                    // point, but the item stays Waiting until the next Confirm.
                    if (State == ItemStates.Finished)
                    {
                        Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                        State = ItemStates.Waiting;

                        UpdateFeature(args);

                        return true;
                    }

                    // Confirm while Waiting places the point and finishes the item.
                    // MeasureDepthOnMove is cleared so the feature no longer reads as following
                    // the pointer.
                    if (State == ItemStates.Waiting)
                    {
                        UpdateFeature(args);

                        if (GeoFeature != null)
                            GeoFeature.MeasureDepthOnMove = false;

                        State = ItemStates.Finished;
                        return true;
                    }

                    break;

                case PointAction.Move:
                    // Move only matters for tracked items. While Waiting, the point follows the
                    // pointer, the feature is flagged with MeasureDepthOnMove, and true is
                    // returned.
                    if (_updateFeatureOnMouseMove)
                    {
                        if (State == ItemStates.Waiting)
                        {
                            UpdateFeature(args);

                            if (GeoFeature != null)
                            {
                                GeoFeature.MeasureDepthOnMove = true;
                            }

                            return true;
                        }

                        // A finished tracked item without repeat measuring drops its feature on
                        // the next Move and places a fresh point under the pointer; this path
                        // still returns false.
                        if (State == ItemStates.Finished && !AllowRepeatedlyMeasure)
                        {
                            Initialize(null);
                            UpdateFeature(args);
                        }
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// On deactivation, an unfinished tracked measurement whose feature has no parent is
        /// deleted through the measure service and fully undone, so no point that only followed the
        /// pointer is left behind.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            if (State != ItemStates.Finished
                && _updateFeatureOnMouseMove
                && Feature != null
                && Feature.Parent == null)
            {
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);

                UnExecute(UnExecuteAction.AllSteps);
            }

            base.OnDeActivate();
        }

        /// <summary>
        /// Does nothing without a visual area and mode. The point is applied only when the mode is
        /// active, or when it is inactive but its flow's SelCW parameter reads true (false is the
        /// default).
        /// </summary>
        private void UpdateFeature(PointInfo args)
        {
            IVisualArea area = args?.VisualArea;

            if (area == null || area.Mode == null)
            {
                return;
            }

            IMode mode = area.Mode;

            if (mode.Active || !mode.Active && mode.Visual?.Flow != null &&
                mode.Visual.Flow.GetParameterValue(RecordParams.SelCW, false))
            {
                // The first update creates the feature with the event's units; later updates only
                // move its point and keep the units set at creation.
                if (GeoFeature == null)
                {
                    GeoFeature = new LocationFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                }
                else
                {
                    GeoFeature.Point = args.LogicPoint;
                }

                GeoFeature.HostArea = args.VisualArea;

                var geoCal = Calculator as IGeoCalculator;
                if (geoCal != null)
                {
                    geoCal.Calculate(args);
                }
                else
                {
                    Calculator.Calculate();
                }
            }

        }

        /// <summary>
        /// A Location has only one step, so undoing discards the point. The item returns to Waiting
        /// if the root still has it selected, otherwise to Idle.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = Root.SelectedItem == this
                    ? ItemStates.Waiting
                    : ItemStates.Idle;
            }
        }

        /// <summary>
        /// Each factory throws ArgumentException for a null meta or a BaseType other than the one
        /// it builds.
        /// </summary>
        internal static Location CreateTissueDepth(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Depth)
            {
                throw new System.ArgumentException();
            }

            var item = new Location(meta, parent, true);
            item.Calculator = new TissueDepthCal(item);

            return item;
        }

        internal static Location CreateMDepth(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.MDepth)
            {
                throw new System.ArgumentException();
            }

            var item = new Location(meta, parent);
            item.Calculator = new MDepthCal(item);

            return item;
        }

        internal static Location CreateDopplerVelocity(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Velocity)
            {
                throw new System.ArgumentException();
            }

            var item = new Location(meta, parent, true);
            item.Calculator = new DopplerVelocityCal(item);

            return item;
        }

        /// <summary>
        /// Common base for the point calculators, declaring the single output key "Depth". A new
        /// array is built on each read.
        /// </summary>
        internal abstract class LocationCal : Calculator<Location>
        {
            protected LocationCal(Location item) : base(item)
            {
            }

            protected internal LocationCal()
            {
            }

            protected internal override string[] SupportedOutputKeys => new[] {"Depth"};
        }

        internal class TissueDepthCal : LocationCal, IGeoCalculator
        {
            public TissueDepthCal(Location item) : base(item)
            {
            }

            protected internal TissueDepthCal()
            {
            }

            protected override void OnCalculate()
            {
            }

            /// <summary>
            /// TissueDepthCal's OnCalculate is empty, so its depth changes only through this
            /// overload, which UpdateFeature calls on its IGeoCalculator branch. It repeats the
            /// mode and SelCW check before computing.
            /// </summary>
            public void Calculate(PointInfo pointInfo)
            {
                if (RefItem.GeoFeature == null || pointInfo == null || pointInfo.VisualArea == null ||
                    pointInfo.VisualArea.Mode == null)
                {
                    return;
                }

                IMode mode = pointInfo.VisualArea.Mode;

                if (!mode.Active && (mode.Visual?.Flow == null ||
                                     !mode.Visual.Flow.GetParameterValue(RecordParams.SelCW, false)))
                {
                    return;
                }

                // The logic point is mapped through the viewport's physical conversion. A
                // converted Y of 3.2 gives a depth of 3.2 after RoundValue, while 0 or a negative
                // Y gives NaN. The value carries the event's Y unit.
                Point point = pointInfo.VisualArea.ViewPort.Physical.Convert(pointInfo.LogicPoint);

                float depth = point.Y > 0 ? (float) point.Y : float.NaN;

                RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(depth), pointInfo.YUnit);
            }
        }

        internal class MDepthCal : LocationCal
        {
            public MDepthCal(Location item) : base(item)
            {
            }

            internal MDepthCal()
            {
            }

            /// <summary>
            /// Reads the feature's logic Y directly, with no physical conversion, and uses the
            /// feature's own Y unit. It skips when there is no feature or the feature has no
            /// points.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature == null || RefItem.GeoFeature.Points.Count <= 0)
                {
                    return;
                }

                var depth = RefItem.GeoFeature.Point.Y;
                RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(depth), RefItem.GeoFeature.YUnit);
            }
        }

        /// <summary>
        /// Derives from MDepthCal but replaces both its output keys and its OnCalculate.
        /// </summary>
        internal class DopplerVelocityCal : MDepthCal
        {
            public DopplerVelocityCal(Location item) : base(item)
            {
            }

            internal DopplerVelocityCal()
            {
            }

            protected internal override string[] SupportedOutputKeys =>
                new[] {"Velocity", "PG"};

            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature == null || RefItem.GeoFeature.Points.Count <= 0)
                {
                    return;
                }

                // Clearing Values first means only the Velocity and PG outputs written below
                // remain, so no stale Depth value is kept.
                RefItem.GeoFeature.Values.Clear();

                // The point's Y value becomes the Velocity output, and GeneralFormulas.Pressure of
                // that same value becomes PG, reported in mmHg.
                var depth = RefItem.GeoFeature.Point.Y;
                var pressure = GeneralFormulas.Pressure(depth);

                foreach (var output in Outputs)
                {
                    if (string.Equals(output.Name, "Velocity"))
                    {
                        RefItem.GeoFeature.UpdateValue(output, RoundValue(depth), RefItem.GeoFeature.YUnit);
                    }
                    else if (string.Equals(output.Name, "PG"))
                    {
                        RefItem.GeoFeature.UpdateValue(output, RoundValue(pressure), Unit.mmHg);
                    }
                }
            }
        }

        /// <summary>
        /// Fixed at construction; it gates every Move handling and the cleanup in OnDeActivate.
        /// </summary>
        private readonly bool _updateFeatureOnMouseMove;
    }

    public class LocationFeature : GeometryFeature
    {
        /// <summary>
        /// Maps to InnerPoints[0], which the public constructor fills. The setter writes only when
        /// the value differs.
        /// </summary>
        public Point Point
        {
            get { return InnerPoints[0]; }
            set
            {
                if (InnerPoints[0] != value)
                {
                    InnerPoints[0] = value;
                }
            }
        }

        public bool MeasureDepthOnMove { get; set; }

        protected override string TypeName
        {
            get { return _typeName; }
        }

        public event EventHandler IsMeasureDepthOnMoveChanged;

        private static readonly string _typeName = "Measure.LocationFeature";

        public LocationFeature(Point point, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            InnerPoints.Add(point);
        }

        protected LocationFeature()
        {
            
        }

        /// <summary>
        /// Returns null for any object that is not a LocationFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            LocationFeature loc = obj as LocationFeature;
            if (loc != null)
                return loc.Serialize(xmlDocument);
            return null;
        }

        /// <summary>
        /// Builds through the protected parameterless constructor and lets Initailize fill it from
        /// the element; a null element gives null.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var loc = new LocationFeature();
                loc.Initailize(xmlElement, null);
                return loc;
            }
            return null;
        }
    }
}
