/*
 * Holds one score entry: a point value, a description, and an optional condition item with its
 * condition point. Each entry is identified by a string key built from the point and condition.
 * Equality, hashing and the == and != operators compare only that key, so two results with the
 * same point and condition but different descriptions are equal. The class writes itself as a
 * BPSResult XML element, with condition attributes only when they are set, and rebuilds the key
 * after reading.
 */
using Alsaren.Models.Base;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ExamInfoModule;
using System;
using System.Globalization;
using System.Xml;

namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    public class FetalBPSResult : IFetalBPSResult, IEquatable<FetalBPSResult>
    {
        /// <summary>
        /// String name of type
        /// </summary>
        private const string TypeName = "Measure.FetalBPSResult";

        string ISerializableData.TypeName
        {
            get { return FetalBPSResult.TypeName; }
        }

        public string Key
        {
            get;
            private set;
        }

        string Alsaren.Infrastructure.Collections.INamedObject<string>.Name
        {
            get { return this.Key; }
        }

        public int Point
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// 条件项的项名
        /// 类型有：LSE BSN  BBPM 等
        /// </summary>
        public string ConditionItem
        {
            get;
            private set;
        }

        /// <summary>
        /// 条件项的分数
        /// 分数可为1 0
        /// -1表示没有配置该条件
        /// </summary>
        public int ConditionPoint
        {
            get;
            private set;
        }

        public FetalBPSResult(int point, string des, string conditionItem, int condition)
        {
            this.Point = point;
            this.Description = des;
            this.ConditionItem = conditionItem;
            this.ConditionPoint = condition;
            // The key must be computed last because ParseKey tests the properties, not its
            // arguments.
            this.Key = this.ParseKey(this.Point, this.ConditionItem, this.ConditionPoint);
        }

        private string ParseKey(int point, string conditionItem, int conditionPoint)
        {
            // The condition is taken from the instance properties while the text comes from the
            // arguments, which is why callers set the properties first, as both the constructor
            // and Initailize do. For example, point 2, item "X" and condition 1 give "2(X:1)". A
            // missing item or a negative condition gives just "2".
            if (!string.IsNullOrEmpty(this.ConditionItem) && this.ConditionPoint >= 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}({1}:{2})", point, conditionItem, conditionPoint);
            }
            else
                return string.Format(CultureInfo.InvariantCulture, "{0}", point);
        }

        /// <summary>
        /// Used only by ToObject, which fills the fields and key through Initailize.
        /// </summary>
        private FetalBPSResult() { }

        public FetalBPSResult Clone()
        {
            // The copy rebuilds its key from the copied values, so it equals the source.
            return new FetalBPSResult(this.Point, this.Description, this.ConditionItem, this.ConditionPoint);
        }

        #region BaseData

        public bool Equals(FetalBPSResult other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.Key == this.Key;
        }

        /// <summary>
        /// An IFetalBPSResult of another class is never equal, because the cast yields null.
        /// </summary>
        public bool Equals(IFetalBPSResult other)
        {
            return Equals(other as FetalBPSResult);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a derived class never equals a
            // FetalBPSResult.
            if (obj.GetType() != typeof(FetalBPSResult)) return false;
            return Equals((FetalBPSResult)obj);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public static bool operator ==(FetalBPSResult left, FetalBPSResult right)
        {
            // object.Equals treats two nulls as equal and a single null as unequal before it calls
            // the key-based Equals.
            return object.Equals(left, right);
        }

        public static bool operator !=(FetalBPSResult left, FetalBPSResult right)
        {
            return !object.Equals(left, right);
        }

        public static bool operator ==(IFetalBPSResult left, FetalBPSResult right)
        {
            // The mixed overloads make comparisons with an IFetalBPSResult operand use Equals
            // instead of reference comparison.
            return object.Equals(left, right);
        }

        public static bool operator !=(IFetalBPSResult left, FetalBPSResult right)
        {
            return !object.Equals(left, right);
        }

        public static bool operator ==(FetalBPSResult left, IFetalBPSResult right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(FetalBPSResult left, IFetalBPSResult right)
        {
            return !object.Equals(left, right);
        }

        #region ISerializableData

        /// <summary>
        /// Invoked when converting to Xml
        /// </summary>
        /// <param name="obj">input object</param>
        /// <param name="xmlDoc">XmlDocument of target Xml document</param>
        /// <returns>a valid element of specified object or null</returns>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            var fbResult = obj as FetalBPSResult;

            // Any object that is not a FetalBPSResult gives null.
            return fbResult != null ? fbResult.Serialize(xmlDoc) : null;
        }

        /// <summary>
        /// Invoked when converting to object
        /// </summary>
        /// <param name="context">context for createing</param>
        /// <param name="xmlElement">XmlElement, element to deserialize</param>
        /// <returns>a serializer data object or null</returns>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                FetalBPSResult result = new FetalBPSResult();
                result.Initailize(xmlElement, null);
                return result;
            }
            return null;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement xmlElement = xmlDoc.CreateElement("BPSResult");
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", FetalBPSResult.TypeName));

            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Point", this.Point));

            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", this.Description));

            // Unset condition attributes are left out. Initailize restores an empty item and -1
            // when they are missing, so the key survives a round trip.
            if (!string.IsNullOrEmpty(this.ConditionItem))
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ConditionItem", this.ConditionItem));
            if (this.ConditionPoint >= 0)
                xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ConditionPoint", this.ConditionPoint));
            return xmlElement;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            // Missing attributes default to point 0, an empty description, an empty condition item
            // and condition -1.
            this.Point = SerializeHelper.ParseAttributeValue(xmlElement, "Point", 0);
            this.Description = SerializeHelper.ParseAttributeValue(xmlElement, "Description", string.Empty);
            this.ConditionItem = SerializeHelper.ParseAttributeValue(xmlElement, "ConditionItem", string.Empty);
            this.ConditionPoint = SerializeHelper.ParseAttributeValue(xmlElement, "ConditionPoint", -1);

            this.Key = this.ParseKey(this.Point, this.ConditionItem, this.ConditionPoint);
        }
        #endregion

        #endregion
    }
}
