/*
 * Holds a rectangle as four corner points, with the anchor corner and the opposite corner tracked
 * separately. It also owns a list of child geometries produced by automatic measurement. Validity
 * depends only on those children. Detaching, index changes and replay are passed on to each child.
 * Serialization adds the ShowRootFeature flag and an AutoLines element holding one wrapper per
 * child, and deserialization rebuilds the children from those wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;

using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Persistence;
using System.Text.RegularExpressions;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class RectFeature : GeometryFeature
    {
        private static readonly string AutoEllipseNodeKey = "AutoEllipse";
        private static readonly string AutoLinesNodeKey = "AutoLines";
        /// <summary>
        /// Type name written out by the base serializer.
        /// </summary>
        private static readonly string _typeName = "Measure.RectFeature";

        private System.Windows.Point _topLeft;
        private System.Windows.Point _bottomRight;
        /// <summary>
        /// Owned children. They are detached whenever they are replaced or cleared.
        /// </summary>
        private readonly List<GeometryFeature> _childGeometries;

        public System.Windows.Point TopLeft { get => _topLeft; }

        public System.Windows.Point BottomRight { get => _bottomRight; }

        protected override string TypeName => _typeName;

        internal bool IsCompleted { get; set; }

        /// <summary>
        /// Counts as valid only if at least one child is non-null and valid, so a drawn rectangle
        /// with no auto result is invalid.
        /// </summary>
        protected internal override bool IsValid => _childGeometries.Any(x => x != null && x.IsValid);

        public bool ShowRootFeature { get; private set; }

        /// <summary>
        /// Parameterless path used by ToObject. It sets defaults that Initailize then fills from
        /// XML.
        /// </summary>
        protected RectFeature() {
            // Deserialize方法需要
            _childGeometries = new List<GeometryFeature>();
            IsCompleted = false;
            ShowRootFeature = true;
        }

        /// <summary>
        /// All four inner points start at the start point, giving a zero-size rectangle. Index 0
        /// stays the anchor, 2 is the opposite corner, 1 shares the anchor's Y and 3 shares the
        /// anchor's X.
        /// </summary>
        public RectFeature(Point startPoint, IMeasureItem refItem, Unit xUnit, Unit yUnit, bool showRootFeature = true) : base(refItem, xUnit, yUnit) {
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            InnerPoints.Add(startPoint);
            _topLeft = _bottomRight = startPoint;
            this._childGeometries = new List<GeometryFeature>();
            IsCompleted = false;
            ShowRootFeature = showRootFeature;
        }

        /// <summary>
        /// Old children are detached and cleared first, so null or empty input leaves none. Each
        /// new child takes this rectangle's host area, parent link and result index, has no active
        /// point, and is added only once.
        /// </summary>
        public void UpdateChildFeatures(IList<GeometryFeature> childFeatures) {
            foreach (var feature in _childGeometries) {
                feature.DetachGeometry();
            }
            _childGeometries.Clear();
            if(childFeatures != null && childFeatures.Count > 0) {
                foreach(var feature in childFeatures) {
                    if(feature != null && !_childGeometries.Contains(feature)) {
                        feature.HostArea = HostArea;
                        feature.Parent = this;
                        feature.ActivePointIndex = -1;
                        feature.IndexInResults = IndexInResults;
                        this._childGeometries.Add(feature);
                    }
                }
            }
        }

        /// <summary>
        /// Expects the four points the constructor creates. Example: anchor (10,20) and point
        /// (50,60) give [1]=(50,20), [2]=(50,60), [3]=(10,60). TopLeft is always point 0 and
        /// BottomRight always point 2, even when the drag goes left or up.
        /// </summary>
        public void AdjustPoints(Point point) {
            InnerPoints[1] = new Point(point.X, InnerPoints[0].Y);
            InnerPoints[2] = new Point(point.X, point.Y);
            InnerPoints[3] = new Point(InnerPoints[0].X, point.Y);
            _topLeft = InnerPoints[0];
            _bottomRight = InnerPoints[2];
        }

        /// <summary>
        /// Always drops the children. The collapse onto the point and the IsCompleted reset happen
        /// only when exactly four points exist.
        /// </summary>
        public void Edit(Point point) {
            foreach (var feature in _childGeometries) {
                feature.DetachGeometry();
            }
            _childGeometries.Clear();
            if (InnerPoints.Count == 4) {
                InnerPoints[0] = point;
                InnerPoints[1] = point;
                InnerPoints[2] = point;
                InnerPoints[3] = point;
                _topLeft = _bottomRight = point;
                IsCompleted = false;
            }
        }

        /// <summary>
        /// Children are detached before the rectangle's own geometry.
        /// </summary>
        protected override void OnDetachGeometry() {
            foreach (var feature in _childGeometries) {
                feature.DetachGeometry();
            }
            base.OnDetachGeometry();
        }

        /// <summary>
        /// Keeps every child's result index equal to the rectangle's.
        /// </summary>
        protected override void OnIndexInResultsChanged() {
            foreach (var feature in _childGeometries) {
                feature.IndexInResults = IndexInResults;
            }
            base.OnIndexInResultsChanged();
        }

        #region Persistence
        /// <summary>
        /// Returns null for anything that is not a RectFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument) {
            RectFeature feature = obj as RectFeature;
            if (feature != null) {
                return feature.Serialize(xmlDocument);
            }
            return null;
        }

        /// <summary>
        /// A null element gives null. The given context is not passed on, and Initailize receives
        /// null.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement) {
            if (xmlElement != null) {
                RectFeature feature = new RectFeature();
                feature.Initailize(xmlElement, null);
                return feature;
            }
            return null;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc) {
            XmlElement element = base.Serialize(xmlDoc);
            if (element != null) {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ShowRootFeature", ShowRootFeature));
                if(_childGeometries != null) {
                    XmlElement node = xmlDoc.CreateElement(AutoLinesNodeKey);
                    foreach(var feature in _childGeometries) {
                        // Whitespace is removed from the child's name because an XML element name
                        // cannot contain it. Example: "Trace Line" becomes "TraceLine".
                        string name = Regex.Replace(feature.Name, @"\s", string.Empty);
                        XmlElement child = xmlDoc.CreateElement(name);
                        child.AppendChild(feature.Serialize(xmlDoc));
                        node.AppendChild(child);
                    }
                    element.AppendChild(node);
                }
            }
            return element;
        }

        /// <summary>
        /// ShowRootFeature defaults to true when the attribute is absent. The wrapper names are not
        /// read back. Each wrapper's MeasuredFeature element is deserialized, and results that are
        /// not a GeometryFeature are skipped. Children are added directly, without the host and
        /// parent setup that UpdateChildFeatures does.
        /// </summary>
        public override void Initailize(XmlElement xmlElement, object context) {
            base.Initailize(xmlElement, context);
            this.ShowRootFeature = SerializeHelper.ParseAttributeValue(xmlElement, "ShowRootFeature", true);
            var node = xmlElement.SelectSingleNode(AutoLinesNodeKey);
            if(node != null) {
                foreach(var xmlNode in node.ChildNodes) {
                    XmlElement childElement = xmlNode as XmlElement;
                    if(childElement != null) {
                        XmlElement xml = childElement.SelectSingleNode("MeasuredFeature") as XmlElement;
                        GeometryFeature child = SerializeHelper.DeSerialize(this, xml) as GeometryFeature;
                        if(child != null) {
                            _childGeometries.Add(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replays the rectangle first, then each child, on the same visual area.
        /// </summary>
        internal override void ReplayOnVisualArea(IVisualArea visualArea) {
            base.ReplayOnVisualArea(visualArea);
            foreach (var feature in _childGeometries) {
                feature.ReplayOnVisualArea(visualArea);
            }
        }
        #endregion
    }
}
