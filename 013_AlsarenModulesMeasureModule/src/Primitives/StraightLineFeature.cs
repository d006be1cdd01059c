/*
 * Holds the two points of a straight-line measurement, at index 0 for the start and index 1 for
 * the end, and exposes its length and shape type. It also reads and writes this state as XML. The
 * end-point setter forces vertical-distance lines to share the start's X and time-span lines to
 * share its Y, so StartPoint must be set first. ShapeType is chosen at construction and carried
 * through serialization as an attribute.
 */
using System;
using System.Windows;
using System.Xml;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class StraightLineFeature:GeometryFeature
    {
        private static readonly string _typeName = "Measure.StraightLineFeature";

        #region 属性
        public Point EndPoint
        {
            get
            {
                return InnerPoints[1];
            }

            set
            {
                // With no Creator the assignment is dropped silently, because BaseType cannot be
                // resolved to choose a constraint.
                if (Creator != null)
                {
                    var adjustedValue = value;
                    // Example: with start (2,5), setting (7,9) stores (2,9) for a vertical
                    // distance and (7,5) for a time span.
                    if (BaseType == MeasureTypes.VerticalDistance)
                    {
                          adjustedValue.X = StartPoint.X;
                    }
                    else if (BaseType == MeasureTypes.TimeSpan)
                    {
                        adjustedValue.Y = StartPoint.Y;
                    }
                    InnerPoints[1] = adjustedValue;
                }
            }
        }
        /// <summary>
        /// 直线长度
        /// </summary>
        public double Length
        {
            get
            {
                // This is the Euclidean distance between the two points, so start (0,0) and end
                // (3,4) give 5.
                return (EndPoint - StartPoint).Length;
            }
        }

        public Point StartPoint
        {
            get
            {
                return InnerPoints[0];
            }
            set
            {
                InnerPoints[0] = value;
            }
        }

        protected override string TypeName
        {
            get { return _typeName;}
        }

        public StraightLineShapeEnum ShapeType { get; private set; }
        #endregion

        #region 构造
        /// <summary>
        /// Adds the start and then the end to InnerPoints, so the index getters above work. A
        /// non-empty description is appended to Annotation after a dot.
        /// </summary>
        public StraightLineFeature(Point startPoint, Point endPoint, IMeasureItem refItem, Unit xUnit, Unit yUnit,string description = "") :
            base(refItem, xUnit, yUnit)
        {
            InnerPoints.Add(startPoint);
            InnerPoints.Add(endPoint);
            if (!string.IsNullOrEmpty(description))
                Annotation += string.Format(@".{0}", description);

            // A line whose creator's parent is a Pisa is drawn as a half circle; every other line
            // is drawn straight.
            if (Creator != null && Creator.Parent is Pisa)
                ShapeType = StraightLineShapeEnum.HalfCircle;
            else
                ShapeType = StraightLineShapeEnum.StraightLine;
        }

        protected StraightLineFeature()
        {
        }
        #endregion

        #region 序列化
        /// <summary>
        /// Returns null when obj is not a StraightLineFeature.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var feature = obj as StraightLineFeature;
            if (feature != null)
            {
                return feature.Serialize(xmlDocument);
            }

            return null;
        }

        public new static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // Builds through the protected constructor, so no points are added here, and fills
                // the object from the element with a null context.
                var result = new StraightLineFeature();
                result.Initailize(xmlElement, null);
                return result;
            }

            return null;
        }
        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);
            if (element != null)
            {
                // The base element is extended with ShapeType only when the base returned one.
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ShapeType",ShapeType.ToString()));
            }
            return element;
        }
        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);
            var sType = SerializeHelper.ParseAttributeValue(xmlElement, "ShapeType", string.Empty);
            if (!string.IsNullOrEmpty(sType))
            {
                StraightLineShapeEnum shapeType;
                // A missing, empty or unparsable ShapeType attribute falls back to StraightLine.
                ShapeType = Enum.TryParse(sType, out shapeType) ? shapeType : StraightLineShapeEnum.StraightLine;
            }
            else
            {
                ShapeType = StraightLineShapeEnum.StraightLine;
            }
        }
        #endregion

    }
}
