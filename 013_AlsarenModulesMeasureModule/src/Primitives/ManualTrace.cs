/*
 * ManualTrace is a freehand trace item. A Confirm starts a trace, each Move while Running appends
 * a vertex at the pointer, and the next Confirm adds a last vertex and finishes. OnExecute drives
 * the Waiting, Running and Finished states and runs the calculator after each accepted event.
 * OnUnExecuteOneStep removes a finished trace whole, or trims a running one by ten vertices.
 * ManualTraceFeature keeps the vertices plus an ActivePointIndex, which AddPoint and RemovePoint
 * move to the last vertex and which ActivePoint reads and writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class ManualTrace : GeoItem<ManualTraceFeature>
    {
        public bool IsClosed { get; protected set; }

        public double MaxPointsCount { get; protected set; }

        public double SplineTension { get; protected set; }

        public ManualTrace(ItemMeta meta, IMeasureItem parent = null) : base(meta, parent)
        {
        }

        /// <summary>
        /// A null feature leaves the item Waiting, and a supplied feature marks it Finished.
        /// </summary>
        protected override bool OnInitialize(ManualTraceFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            State = GeoFeature != null
                ? ItemStates.Finished
                : ItemStates.Waiting;
            return true;
        }

        /// <summary>
        /// Builds a feature with no vertices and default units, then copies every dictionary value
        /// into it by key.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            var feature = new ManualTraceFeature(Enumerable.Empty<Point>(), this, default(Unit), default(Unit));

            foreach (var pair in values)
            {
                feature.Values[pair.Key] = pair.Value;
            }

            return feature;
        }

        /// <summary>
        /// Rejects null args and every state other than Waiting, Running or Finished, such as Idle.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (args == null || (State != ItemStates.Waiting && State != ItemStates.Running &&
                                 State != ItemStates.Finished))
                return false;

            var pointChanged = false;

            // Confirm on a finished trace resets it to Waiting and falls straight into the Waiting
            // block below, so that same click already starts the next trace.
            if (State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.Move:
                    case PointAction.Move2:
                        return false;
                    case PointAction.Confirm:
                        Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);

                        State = ItemStates.Waiting;

                        break;
                }
            }

            if (State == ItemStates.Waiting)
            {
                switch (args.Action)
                {
                    case PointAction.Move:
                    case PointAction.Move2:
                        return false;
                    case PointAction.Confirm:
                        // A new feature is made when none exists or the event's units differ. It
                        // is seeded with the pointer position twice, and the constructor advances
                        // ActivePointIndex once per vertex. Otherwise the existing feature is
                        // emptied and reused.
                        if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                        {
                            GeoFeature = new ManualTraceFeature(new List<Point>() {args.LogicPoint, args.LogicPoint},
                                this, args.XUnit, args.YUnit);
                        }
                        else
                        {
                            GeoFeature.ClearPoints();
                            GeoFeature.ActivePointIndex = 0;
                        }

                        GeoFeature.HostArea = args.VisualArea;
                        break;
                }
            }
            else if (State == ItemStates.Running)
            {
                // Events from a visual area other than the one the trace started in are ignored
                // while Running.
                if (GeoFeature.HostArea != args?.VisualArea)
                    return false;
                switch (args.Action)
                {
                    // Confirm appends the end vertex and sets pointChanged, which finishes the
                    // trace below.
                    case PointAction.Confirm:
                        pointChanged = true;
                        GeoFeature.AddPoint(args.LogicPoint);
                        GeoFeature.ActivePoint = args.LogicPoint;
                        break;
                    // Move appends a vertex on every pointer move, so vertex density follows the
                    // event rate.
                    case PointAction.Move:
                        GeoFeature.AddPoint(args.LogicPoint);
                        GeoFeature.ActivePoint = args.LogicPoint;
                        break;
                }
            }

            // Runs after every accepted event, Move included.
            if (GeoFeature != null && Calculator != null)
            {
                Calculator.Calculate();
            }

            // A Confirm from Waiting moves the item to Running without finishing it, because
            // pointChanged is set only on the Running branch. A Confirm while Running finishes it
            // and sets ActivePointIndex to -1, after which ActivePoint throws until a vertex is
            // added.
            if (args.Action == PointAction.Confirm)
            {
                if (State == ItemStates.Waiting || State == ItemStates.Finished)
                {
                    State = ItemStates.Running;
                }

                if (State == ItemStates.Running && pointChanged)
                {
                    State = ItemStates.Finished;
                    if (GeoFeature != null)
                        GeoFeature.ActivePointIndex = -1;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the Location factories, a null meta is accepted here; only a non-null meta with
        /// another BaseType throws.
        /// </summary>
        internal static ManualTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta != null && meta.BaseType != MeasureTypes.ManualTrace)
            {
                throw new ArgumentException();
            }

            ManualTrace item = new ManualTrace(meta, parent);
            item.Calculator = new ManualTraceCal(item);

            return item;
        }

        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                //ManualTrace需要处理正在绘制的状态
                if (State == ItemStates.Finished)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    State = Root.SelectedItem == this
                        ? ItemStates.Waiting
                        : ItemStates.Idle;
                }
                else if (State == ItemStates.Running)
                {
                    // With exactly ten vertices, the running trace is dropped whole and the item
                    // returns to Waiting or Idle.
                    if (GeoFeature.Points.Count == 10)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = Root.SelectedItem == this
                            ? ItemStates.Waiting
                            : ItemStates.Idle;
                    }
                    else
                    {
                        // With the active index at 10 or more, the last ten vertices are removed.
                        // For example, 25 vertices with index 24 leave 15 vertices with index 14,
                        // and the active vertex is then reassigned and synced to the host area.
                        // Lower indexes drop the trace.
                        var pointIndex = GeoFeature.ActivePointIndex;
                        if (pointIndex >= 10)
                        {
                            var index = 10;
                            while (index > 0)
                            {
                                GeoFeature.RemovePoint(GeoFeature.Points.Last());
                                index--;
                            }

                            GeoFeature.ActivePoint = GeoFeature.Points.Last();
                            GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                        }
                        else
                        {
                            GeoFeature.DetachGeometry();
                            GeoFeature = null;
                            State = Root.SelectedItem == this
                                ? ItemStates.Waiting
                                : ItemStates.Idle;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Declares the single key "ManualTrace" and, for any existing feature, writes an empty
        /// string rather than a number.
        /// </summary>
        internal class ManualTraceCal : Calculator<ManualTrace>
        {
            public ManualTraceCal(ManualTrace traceLine) : base(traceLine)
            {
            }

            internal ManualTraceCal()
            {
            }

            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] {"ManualTrace"}; }
            }

            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);
                }
            }
        }
    }

    public class ManualTraceFeature : GeometryFeature
    {
        protected override string TypeName
        {
            get { return _typeName; }
        }

        /// <summary>
        /// Throws InvalidOperationException whenever ActivePointIndex falls outside the vertex
        /// list, for example -1 after ClearPoints or after a trace finishes.
        /// </summary>
        protected internal Point ActivePoint
        {
            get
            {
                if (ActivePointIndex < 0 || ActivePointIndex >= InnerPoints.Count)
                {
                    throw new InvalidOperationException("No endpoint found: MLineString has no vertices.");
                }

                return InnerPoints[ActivePointIndex];
            }
            set
            {
                if (ActivePointIndex < 0 || ActivePointIndex >= InnerPoints.Count)
                {
                    throw new InvalidOperationException("No endpoint found: MLineString has no vertices.");
                }

                InnerPoints[ActivePointIndex] = value;
            }
        }

        /// <summary>
        /// ActivePointIndex is incremented once per supplied vertex, and Annotation starts as an
        /// empty string.
        /// </summary>
        public ManualTraceFeature(IEnumerable<Point> vertices, IMeasureItem refItem, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            foreach (var vertex in vertices)
            {
                InnerPoints.Add(vertex);
                ActivePointIndex++;
            }

            Annotation = string.Empty;
        }

        protected ManualTraceFeature()
        {
        }

        /// <summary>
        /// Leaves no vertices and an index of -1, so ActivePoint throws until AddPoint is called.
        /// </summary>
        public void ClearPoints()
        {
            InnerPoints.Clear();
            ActivePointIndex = -1;
        }

        /// <summary>
        /// AddPoint and RemovePoint both leave the active index on the last vertex; removing the
        /// only vertex gives -1.
        /// </summary>
        public void AddPoint(Point point)
        {
            InnerPoints.Add(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        public void RemovePoint(Point point)
        {
            InnerPoints.Remove(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        /// <summary>
        /// Returns null for any object that is not a ManualTraceFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            ManualTraceFeature trace = obj as ManualTraceFeature;

            if (trace != null)
            {
                return trace.Serialize(xmlDocument);
            }

            return null;
        }

        /// <summary>
        /// Builds through the protected constructor and fills it with Initailize; a null element
        /// gives null.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                ManualTraceFeature trace = new ManualTraceFeature();
                trace.Initailize(xmlElement, null);
                return trace;
            }

            return null;
        }

        private static readonly string _typeName = "Measure.ManualTraceFeature";
    }
}
