/*
 * Holds the vertices of a polyline measurement with its closed flag and spline tension, and tracks
 * one vertex as the active point that an interactive tool moves. Vertices live in the inherited
 * InnerPoints list, and each add, remove or clear also repositions the inherited ActivePointIndex,
 * so reads and writes of the active point depend on those calls. Closedness and tension come from
 * a Polyline owner at construction and travel as extra XML attributes beside what the base class
 * stores.
 */
using System.Windows;
using System.Xml;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Persistence;
using Alsaren.Infrastructure.Enums;
using System;
using System.Collections.Generic;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class PolyLineFeature : GeometryFeature
    {
        private bool _isClosed;
        private static readonly string _typeName = "Measure.PolyLineFeature";

        public event EventHandler IsClosedChanged;

        /// <summary>
        /// Reads or overwrites the vertex at ActivePointIndex; after ClearPoints the index is -1,
        /// so any access throws until a point is added again.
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

        protected override string TypeName => _typeName;

        public bool IsClosed
        {
            get { return _isClosed; }
            // IsClosedChanged fires on every assignment, including one that repeats the current
            // value.
            set
            {
                _isClosed = value;
                OnIsClosedChanged(EventArgs.Empty);
            }
        }

        public double SplineTension { get; protected set; }

        public PolyLineFeature(IEnumerable<Point> vertices, IMeasureItem refItem, Unit xUnit, Unit yUnit) : base(refItem, xUnit, yUnit)
        {
            // Each copied vertex advances ActivePointIndex by one rather than setting it, so the
            // final index depends on the value the base class starts it at.
            foreach (var pt in vertices)
            {
                InnerPoints.Add(pt);
                ActivePointIndex++;
            }

            // Only an owner that is a Polyline supplies IsClosed and SplineTension; any other
            // owner leaves them false and 0.
            var temp = refItem as Polyline;
            if (temp != null)
            {
                IsClosed = temp.IsClosed;
                SplineTension = temp.SplineTension;
            }
        }

        protected PolyLineFeature()
        {
            //An new (empty) Polyline will created by default for deserialization.
        }

        public virtual void AddPoint(Point point)
        {
            InnerPoints.Add(point);
            // The newly added point becomes the active one, so the next UpdateActivePoint moves
            // it.
            ActivePointIndex = InnerPoints.Count - 1;
        }

        public void ClearPoints()
        {
            InnerPoints.Clear();
            ActivePointIndex = -1;
        }

        public virtual void RemovePoint(Point point)
        {
            // Removes by value rather than by position, then makes the last remaining vertex
            // active, or -1 when the list ends up empty.
            InnerPoints.Remove(point);
            ActivePointIndex = InnerPoints.Count - 1;
        }

        public virtual void UpdateActivePoint(Point point)
        {
            ActivePoint = point;
        }

        #region IXmlSerializer Members

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var meas = obj as PolyLineFeature;
            return meas?.Serialize(xmlDocument);
        }

        /// <summary>
        /// Builds through the parameterless constructor and fills the object from the element; a
        /// null element yields null.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var meas = new PolyLineFeature();
                meas.Initailize(xmlElement, null);
                return meas;
            }
            return null;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);
            if (element != null)
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsClosed", IsClosed));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "SplineTension", SplineTension));
            }
            return element;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            // A missing IsClosed attribute reads as closed, while a missing SplineTension reads as
            // 0, which the calculators treat as straight edges.
            IsClosed = SerializeHelper.ParseAttributeValue(xmlElement, "IsClosed", true);
            SplineTension = SerializeHelper.ParseAttributeValue(xmlElement, "SplineTension", 0.0);
        }

        public void OnIsClosedChanged(EventArgs  e)
        {
            IsClosedChanged?.Invoke(this, e);	
            
        }
        #endregion IXmlSerializer Members
    }
}
