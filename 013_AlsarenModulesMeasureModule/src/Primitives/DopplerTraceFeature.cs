/*
 * Holds a Doppler trace measurement cut from a full-sweep trace. A tracer passes the whole max and
 * mean trace lines and the cardiac cycles in through IDopplerTraceGeometry.Update, which stores
 * them in InnerDopplerTrace. UpdateTraceLine later copies only the points and cycles lying between
 * the start and end X positions into this feature's own lists. That refresh runs through a
 * pausable TraceLineUpdateTransaction, which a caller opens with CreateUpdateTraceLineTransaction,
 * choosing whether start and end should first snap to cycle boundaries. Serialize and Initailize
 * persist the clipped lines, cycles, trace type and auto-measured values under a FeatureVersion
 * attribute, and ToXml/ToObject wrap them as static conversion hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.DataTypes;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using System.Xml;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class DopplerTraceFeature : GeometryFeature, IDopplerTraceGeometry
    {
        /// <summary>
        /// Returned by TypeName; it names the persisted type and does not match the class name, so
        /// both must stay as they are for stored data to round-trip.
        /// </summary>
        static readonly String _typeName = "Measure.SemiautoTraceFeature";
        /// <summary>
        /// Controls the Serialize and Initailize layout: 1 writes and reads the extended trace
        /// data, 0 keeps only the base content, and any other value adds nothing. Initailize
        /// overwrites it from the FeatureVersion attribute, defaulting to 0.
        /// </summary>
        int _version = 1;

        #region Constructors

        public DopplerTraceFeature(IMeasureItem refItem, Point startPoint, Unit xUnit, Unit yUnit)
            : base(refItem, xUnit, yUnit)
        {
            _startPoint = startPoint;
            TraceType = ASEType.NoneTrace;
            _maxTraceLine = new NotificationList<Point>();
            _meanTraceLine = new NotificationList<Point>();
            _cardiacCycles = new NotificationList<CardiacCycle>();
            _autoMeasureValues = new NamedList<FloatValue>();
            // The transaction is built around UpdateTraceLine, so pausing and resuming it is how
            // the trace-line refresh is driven.
            _updateTransaction = new TraceLineUpdateTransaction(UpdateTraceLine);
        }

        /// <summary>
        /// Used only by ToObject: it leaves the start point and reference item unset, and
        /// Initailize fills in the rest.
        /// </summary>
        private DopplerTraceFeature()
        {
            TraceType = ASEType.NoneTrace;
            _maxTraceLine = new NotificationList<Point>();
            _meanTraceLine = new NotificationList<Point>();
            _cardiacCycles = new NotificationList<CardiacCycle>();
            _autoMeasureValues = new NamedList<FloatValue>();
            _updateTransaction = new TraceLineUpdateTransaction(UpdateTraceLine);
        }

        #endregion

        Point _startPoint;
        /// <summary>
        /// Changing the start point clears all three clipped lists and raises the points-changed
        /// event, but it does not rebuild them; a later UpdateTraceLine does that. Nothing happens
        /// while Creator is null.
        /// </summary>
        internal Point StartPoint
        {
            get { return _startPoint; }
            set
            {
                if (Creator == null) return;
                if (_startPoint != value)
                {
                    _startPoint = value;
                    
                    Reset();

                    OnPointsChanged(this, null);
                }
            }
        }

        Point _endPoint; 
        /// <summary>
        /// Only a change in X is taken: a new value with the same X but a different Y is ignored.
        /// Unlike StartPoint it neither clears the lines nor raises an event.
        /// </summary>
        internal Point EndPoint 
        {
            get { return _endPoint; }
            set
            {
                if (Creator == null) return;
                if (_endPoint.X == value.X) return;
                _endPoint = value;
            }
        }

        /// <summary>
        /// The three lists below hold only the part of InnerDopplerTrace that lies between the
        /// start and end X; they are refilled on each UpdateTraceLine.
        /// </summary>
        private readonly NotificationList<Point> _maxTraceLine;
        public IReadableList<Point> MaxTraceLine
        {
            get { return _maxTraceLine; }
        }

        private readonly NotificationList<Point> _meanTraceLine;
        public IReadableList<Point> MeanTraceLine
        {
            get { return _meanTraceLine; }
        }

        private readonly NotificationList<CardiacCycle> _cardiacCycles;
        public IReadableList<CardiacCycle> CardiacCycles
        {
            get { return _cardiacCycles; }
        }

        /// <summary>
        /// Results of automatic measurement, replaced as a whole by UpdateAutoMeasureValues and
        /// persisted under AutoMeasureValues.
        /// </summary>
        private readonly NamedList<FloatValue> _autoMeasureValues;
        internal INamedList<FloatValue> AutoMeasureValues
        {
            get { return _autoMeasureValues; }
        }

        /// <summary>
        /// In ForceToCycleStartEnd it is read as the number of trailing cycles to span, and
        /// InnerUpdate then overwrites it with the count of cycles it actually clipped.
        /// </summary>
        public int AvgHeartCycle { get; internal set; }
        public ASEType TraceType { get; set; }
        internal DopplerTraceGeometry InnerDopplerTrace { get; set; }


        protected override string TypeName
        {
            get { return _typeName; }
        }

        /// <summary>
        /// Clears only the three trace lists; the auto-measured values and InnerDopplerTrace are
        /// kept.
        /// </summary>
        public void Reset()
        {
            _maxTraceLine.Clear();
            _meanTraceLine.Clear();
            _cardiacCycles.Clear();
        }

        void IDopplerTraceGeometry.Update(
            List<DPoint> maxTraceLine,
            List<DPoint> meanTraceLine,
            List<int> systoleStartsIndex,
            List<int> systolePeaksIndex,
            List<Tuple<int, int>> validRegions)
        {
            // A new geometry replaces the previous one on each call. The clipped lists are not
            // rebuilt here; they follow on the next UpdateTraceLine.
            InnerDopplerTrace = new DopplerTraceGeometry();
            InnerDopplerTrace.Update(maxTraceLine, meanTraceLine, systoleStartsIndex, systolePeaksIndex, validRegions);
        }

        // Written for the build: the render models read the trace lines as DPoints.
        IReadableList<DPoint> IDopplerTraceGeometry.MaxTraceLine
        {
            // Each read builds a new converted copy, so changes to the returned list never reach
            // this feature.
            get { return new NotificationList<DPoint>(_maxTraceLine.Select(x => (DPoint)x)); }
        }

        IReadableList<DPoint> IDopplerTraceGeometry.MeanTraceLine
        {
            get { return new NotificationList<DPoint>(_meanTraceLine.Select(x => (DPoint)x)); }
        }

        private readonly TraceLineUpdateTransaction _updateTransaction;
        /// <summary>
        /// Rebuilds the clipped lists from InnerDopplerTrace. It first optionally moves the start
        /// and end to cycle boundaries, then clips, then notifies listeners. It returns at once
        /// while the transaction is paused.
        /// </summary>
        void UpdateTraceLine()
        {
            if (_updateTransaction.Paused) return;

            Reset();

            if (InnerDopplerTrace != null)
            {
                switch (_updateTransaction.StartEndSycnMethod)
                {
                    case TraceLineStartEndSycnMethods.ForceToCycleStartEnd:
                        // Spans the last AvgHeartCycle cycles. With 5 cycles and AvgHeartCycle 2,
                        // the start becomes cycles[3].SystoleStart and the end becomes
                        // cycles[4].DiastoleEnd. With too few cycles, or a count of zero, the
                        // points stay unchanged.
                        if (InnerDopplerTrace.CardiacCycles.Count >= AvgHeartCycle && AvgHeartCycle > 0)
                        {
                            // Assigned to the fields directly, so the StartPoint setter's Reset
                            // and event are bypassed.
                            _startPoint = InnerDopplerTrace.CardiacCycles[InnerDopplerTrace.CardiacCycles.Count - AvgHeartCycle].SystoleStart;
                            _endPoint = InnerDopplerTrace.CardiacCycles[InnerDopplerTrace.CardiacCycles.Count - 1].DiastoleEnd;
                        }
                        break;
                    case TraceLineStartEndSycnMethods.TryToCycleStartEnd:
                        // Shrinks the selection to whole cycles inside it. For a selection of 1.0
                        // to 3.0 with cycles 0.5–1.2, 1.2–2.0, 2.0–2.9 and 2.9–3.5, only the
                        // middle two fit, so the start becomes 1.2 and the end becomes 2.9. When
                        // no cycle fits, the points stay unchanged.
                        if (!_startPoint.IsEmpty() && !_endPoint.IsEmpty() && Math.Abs(_startPoint.X - _endPoint.X) > 0d
                            && InnerDopplerTrace.CardiacCycles.Count > 0)
                        {
                            // The start may lie right of the end, so the range is ordered before
                            // comparing.
                            double tL = Math.Min(_startPoint.X, _endPoint.X);
                            double tR = Math.Max(_startPoint.X, _endPoint.X);

                            var cardiacCycles = new List<CardiacCycle>();
                            foreach (var cardiacCycle in InnerDopplerTrace.CardiacCycles)
                            {
                                if (cardiacCycle.SystoleStart.X.AlmostNotLessThan(tL) && cardiacCycle.DiastoleEnd.X.AlmostNotGreaterThan(tR))
                                {
                                    cardiacCycles.Add(cardiacCycle);
                                }
                            }
                            if (cardiacCycles.Count > 0)
                            {
                                // First and last are taken in the list order of
                                // InnerDopplerTrace.CardiacCycles.
                                _startPoint = cardiacCycles[0].SystoleStart;
                                _endPoint = cardiacCycles[cardiacCycles.Count - 1].DiastoleEnd;
                            }
                        }
                        break;
                    default:
                        /* do nothing */
                        break;
                }
            }

            // InnerUpdate runs even with a null geometry; it then adds nothing, so the lists stay
            // empty after the Reset above.
            InnerUpdate(InnerDopplerTrace);

            OnPointsChanged(this, null);

            // Cleared after every completed update so that a later update without a new
            // transaction does not realign again.
            _updateTransaction.StartEndSycnMethod = TraceLineStartEndSycnMethods.NoNeedSync;
        }

        /// <summary>
        /// Stores the requested alignment and returns the breaker's pause handle; UpdateTraceLine
        /// skips its work while that pause is in effect.
        /// </summary>
        internal IDisposable CreateUpdateTraceLineTransaction(TraceLineStartEndSycnMethods sycnMethod)
        {
            _updateTransaction.StartEndSycnMethod = sycnMethod;
            return _updateTransaction.PauseProcessing();
        }

        /// <summary>
        /// Keeps max and mean points whose X lies within the ordered start–end range, within the
        /// tolerance of the Almost comparisons, and keeps cycles that start and end inside it. When
        /// either point is empty, the X values are equal, or there is no geometry, nothing is added
        /// and AvgHeartCycle keeps its old value.
        /// </summary>
        void InnerUpdate(IDopplerTraceGeometry dopplerTrace)
        {
            if (!_startPoint.IsEmpty()
                && !_endPoint.IsEmpty()
                && Math.Abs(_startPoint.X - _endPoint.X) > 0d
                && dopplerTrace != null)
            {
                var tL = Math.Min(_startPoint.X, _endPoint.X);
                var tR = Math.Max(_startPoint.X, _endPoint.X);

                foreach (var point in dopplerTrace.MaxTraceLine)
                {
                    if (point.X.AlmostNotLessThan(tL) && point.X.AlmostNotGreaterThan(tR))
                    {
                        _maxTraceLine.Add(point);
                    }
                }
                
                foreach (var point in dopplerTrace.MeanTraceLine)
                {
                    if (point.X.AlmostNotLessThan(tL) && point.X.AlmostNotGreaterThan(tR))
                    {
                        _meanTraceLine.Add(point);
                    }
                }

                foreach (var cardiacCycle in dopplerTrace.CardiacCycles)
                {
                    if (cardiacCycle.SystoleStart.X.AlmostNotLessThan(tL) && cardiacCycle.DiastoleEnd.X.AlmostNotGreaterThan(tR))
                    {
                        _cardiacCycles.Add(cardiacCycle);
                    }
                }

                AvgHeartCycle = _cardiacCycles.Count;
            }
        }

        /// <summary>
        /// The previous values are dropped first, so duplicates from earlier calls do not build up.
        /// </summary>
        internal void UpdateAutoMeasureValues(IEnumerable<FloatValue> values)
        {
            _autoMeasureValues.Clear();
            _autoMeasureValues.AddRange(values);
        }

        /// <summary>
        /// The newly added point becomes the active one.
        /// </summary>
        internal void AddPoint(Point point)
        {
            InnerPoints.Add(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        internal void ClearPoints()
        {
            InnerPoints.Clear();
            // -1 marks that no point is active.
            ActivePointIndex = -1;
        }

        internal void RemoveLastPoint()
        {
            int i = InnerPoints.Count - 1;
            // The condition requires at least two points, so a single remaining point is never
            // removed. With 3 points, index 2 is removed and the active index becomes 1.
            if (i > 0 && i < InnerPoints.Count)
            {
                InnerPoints.RemoveAt(i);
                ActivePointIndex = InnerPoints.Count - 1;
            }
        }

        /// <summary>
        /// Pairs the pause-able breaker that runs UpdateTraceLine with the alignment mode that the
        /// next run should apply.
        /// </summary>
        private class TraceLineUpdateTransaction : ProcessingBreaker
        {
            /// <summary>
            /// 更新TraceLine是否需要做对齐操作
            /// </summary>
            public TraceLineStartEndSycnMethods StartEndSycnMethod { get; set; }

            public TraceLineUpdateTransaction(Action process)
                : base(process)
            {
            }
        }

        #region Serialize

        /// <summary>
        /// Adds to the base element only when _version is 1; for 0 or any other version the base
        /// element is returned untouched.
        /// </summary>
        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement element = base.Serialize(xmlDoc);
            if (element != null)
            {
                if (_version == 0)
                {
                    /* no need to process */
                }
                else if (_version == 1)
                {
                    element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "FeatureVersion", _version));

                    #region Serialize Points

                    // The base's Points node is emptied, or created, and then refilled with the
                    // trace line matching TraceType.
                    var pointsNode = element.SelectSingleNode("Points");
                    if (pointsNode != null)
                    {
                        pointsNode.RemoveAll();
                    }
                    else
                    {
                        pointsNode = xmlDoc.CreateElement("Points");
                        element.AppendChild(pointsNode);
                    }

                    IEnumerable<Point> tmpPoints = null;
                    // MaxTracking writes the max line, and both mean types write the mean line.
                    // Any other type leaves Points empty.
                    switch (TraceType)
                    {
                        case ASEType.MaxTracking:
                            tmpPoints = _maxTraceLine;
                            break;
                        case ASEType.MeanTracking:
                        case ASEType.MeanTrackingSVI:
                            tmpPoints = _meanTraceLine;
                            break;
                        default:
                            /* out of consideration */
                            break;
                    }

                    if (tmpPoints != null)
                    {
                        foreach (var pnt in tmpPoints)
                        {
                            pointsNode.AppendChild(SerializePoint(xmlDoc, "Point", pnt));
                        }
                    }
                    #endregion

                    element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TraceType", (int)TraceType));
                    element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "AvgHeartCycle", AvgHeartCycle));

                    // Each of the following sections is written only when it has content, so a
                    // missing node on load means an empty list.
                    if (MaxTraceLine.Count > 0)
                    {
                        var maxTraceLineNode = xmlDoc.CreateElement("MaxTraceLine");
                        foreach (var pnt in MaxTraceLine)
                        {
                            maxTraceLineNode.AppendChild(SerializePoint(xmlDoc, "Point", pnt));
                        }
                        element.AppendChild(maxTraceLineNode);
                    }

                    if (MeanTraceLine.Count > 0)
                    {
                        var meanTraceLineNode = xmlDoc.CreateElement("MeanTraceLine");
                        foreach (var pnt in MeanTraceLine)
                        {
                            meanTraceLineNode.AppendChild(SerializePoint(xmlDoc, "Point", pnt));
                        }
                        element.AppendChild(meanTraceLineNode);
                    }

                    if (CardiacCycles.Count > 0)
                    {
                        var cardiacCyclesNode = xmlDoc.CreateElement("CardiacCycles");
                        foreach (var cardiacCycle in CardiacCycles)
                        {
                            var cardiacCycleNode = xmlDoc.CreateElement("CardiacCycle");
                            cardiacCycleNode.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "index", cardiacCycle.Index));
                            cardiacCycleNode.AppendChild(SerializePoint(xmlDoc, "systoleStart", cardiacCycle.SystoleStart));
                            cardiacCycleNode.AppendChild(SerializePoint(xmlDoc, "diastoleEnd", cardiacCycle.DiastoleEnd));
                            cardiacCycleNode.AppendChild(SerializePoint(xmlDoc, "peakSystolic", cardiacCycle.PeakSystolic));
                            // The minimum absolute velocity is stored under the tag "md";
                            // Initailize reads the four tags in this same order.
                            cardiacCycleNode.AppendChild(SerializePoint(xmlDoc, "md", cardiacCycle.MinimumAbsoluteVelocity));
                            cardiacCyclesNode.AppendChild(cardiacCycleNode);
                        }
                        element.AppendChild(cardiacCyclesNode);
                    }

                    if (AutoMeasureValues.Count > 0)
                    {
                        var autoMeasureValuesNode = xmlDoc.CreateElement("AutoMeasureValues");
                        foreach (var valueBase in AutoMeasureValues)
                        {
                            // Null entries, and entries the helper cannot turn into a node, are
                            // left out of the output.
                            if (valueBase == null)
                                continue;

                            var valueNode = SerializeHelper.Serialize(valueBase, xmlDoc);

                            if (valueNode != null)
                                autoMeasureValuesNode.AppendChild(valueNode);
                        }
                        element.AppendChild(autoMeasureValuesNode);
                    }
                }
                else
                {
                    /* to keep forward compatible */
                }
            }

            return element;
        }

        static XmlElement SerializePoint(XmlDocument xmlDoc, string id, Point pt)
        {
            var element = xmlDoc.CreateElement(id);
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "x", pt.X));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "y", pt.Y));
            return element;
        }

        /// <summary>
        /// A missing x or y attribute is read as 0.0.
        /// </summary>
        static Point DeserializePoint(XmlElement pointNode)
        {
            var x = SerializeHelper.ParseAttributeValue(pointNode, "x", 0.0);
            var y = SerializeHelper.ParseAttributeValue(pointNode, "y", 0.0);
            return new Point(x, y);
        }

        /// <summary>
        /// The base state is restored first, because version 0 takes its trace from the base's
        /// InnerPoints.
        /// </summary>
        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            _version = SerializeHelper.ParseAttributeValue(xmlElement, "FeatureVersion", 0);

            // Only the three trace lists are cleared here; the auto-measured values are added to
            // whatever the list already holds.
            Reset();
            if (_version == 0)
            {
                // Version 0 data kept the trace as plain points. They are moved into the max line
                // and TraceType becomes MaxTracking, while _version stays 0.
                if (InnerPoints.Count > 0)
                {
                    _maxTraceLine.AddRange(InnerPoints);
                    InnerPoints.Clear();
                    TraceType = ASEType.MaxTracking;
                }
            }
            else if (_version == 1)
            {
                #region Deserialize composite points
                try
                {
                    TraceType = (ASEType)SerializeHelper.ParseAttributeValue(xmlElement, "TraceType", 0);
                }
                catch (Exception e)
                {
                    // A TraceType value that cannot be parsed or cast is logged, and the feature
                    // falls back to NoneTrace instead of failing the load.
                    Logger.WriteLineError("Failed parse TraceType!ex:{0}", e.Message);
                    TraceType = ASEType.NoneTrace;
                }
                AvgHeartCycle = SerializeHelper.ParseAttributeValue(xmlElement, "AvgHeartCycle", 0);
                XmlNode node = xmlElement.SelectSingleNode("MaxTraceLine");
                if (node != null)
                {
                    foreach (XmlElement pntNode in node.ChildNodes)
                    {
                        _maxTraceLine.Add(DeserializePoint(pntNode));
                    }
                }

                node = xmlElement.SelectSingleNode("MeanTraceLine");
                if (node != null)
                {
                    foreach (XmlElement pntNode in node.ChildNodes)
                    {
                        _meanTraceLine.Add(DeserializePoint(pntNode));
                    }
                }

                node = xmlElement.SelectSingleNode("CardiacCycles");
                if (node != null)
                {
                    var pointList = new List<Point>();
                    var tagNames = new string[] { "systoleStart", "diastoleEnd", "peakSystolic", "md" };

                    foreach (XmlElement cardiacCycleNode in node.ChildNodes)
                    {
                        pointList.Clear();
                        // A cycle without a valid index is skipped.
                        int index = SerializeHelper.ParseAttributeValue(cardiacCycleNode, "index", -1);
                        if (index < 0)
                            continue;

                        foreach (var tagName in tagNames)
                        {
                            var pointNode = cardiacCycleNode.SelectSingleNode(tagName) as XmlElement;

                            if (pointNode == null)
                                continue;

                            pointList.Add(DeserializePoint(pointNode));
                        }
                        // A cycle is rebuilt only when all four points are present; the list order
                        // matches tagNames and the constructor's arguments.
                        if (pointList.Count == tagNames.Length)
                        {
                            _cardiacCycles.Add(new CardiacCycle(pointList[0], pointList[1], pointList[2], pointList[3], index));
                        }
                    }
                }

                node = xmlElement.SelectSingleNode("AutoMeasureValues");
                if (node != null)
                {
                    foreach (XmlElement valueNode in node.ChildNodes)
                    {
                        // Children that do not deserialize to a FloatValue are skipped.
                        var fv = SerializeHelper.DeSerialize(this, valueNode) as FloatValue;
                        if (fv == null)
                            continue;

                        _autoMeasureValues.Add(fv);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Returns null for anything that is not a DopplerTraceFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var item = obj as DopplerTraceFeature;
            if (item != null)
            {
                return item.Serialize(xmlDocument);
            }
            return null;
        }

        /// <summary>
        /// A null element yields null. Otherwise a bare feature is built and filled by Initailize
        /// with a null context.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var feature = new DopplerTraceFeature();
                feature._version = SerializeHelper.ParseAttributeValue(xmlElement, "Version", 0);
                feature.Initailize(xmlElement, null);
                return feature;
            }
            return null;
        }

        #endregion Serialize
    }
}
