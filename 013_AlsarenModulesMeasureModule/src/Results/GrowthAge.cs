/*
 * Holds an age in days looked up from an obstetric table for one measured value, together with the
 * status of that lookup. The public constructor computes it at once. The XML constructor restores
 * it from the attributes that Serialize writes, so both must use the same attribute names. Clone
 * repeats the lookup for a new value.
 */
namespace Alsaren.Modules.MeasureModule.Results
{
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using Alsaren.Infrastructure;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Modules.MeasureModule.Items;
    using Alsaren.Modules.MeasureModule.OBGraphs;

    public class GrowthAge 
    {
        /// <summary>
        /// Together with _author and _measureNomenclature, this identifies the table. It is kept so
        /// that Clone and Serialize can repeat or record the lookup.
        /// </summary>
        private readonly OBTableCategory _category;
        private readonly string _author;
        private readonly string _measureNomenclature;
        private readonly FloatValue _measureValue;

        public float Days { get; private set; }
        public GrowthIndexValueStatus Status { get; private set; }

        public GrowthAge(OBTableCategory category, string author, FloatValue measureValue, string measureNomenclature)
            : this(measureValue)
        {
            _category = category;
            _author = author;
            _measureNomenclature = measureNomenclature;

            float age;
            this.Status = GetGestationalAgeInDays(category, author, measureNomenclature, measureValue, out age);
            this.Days = age;
        }

        /// <summary>
        /// A missing attribute takes its fallback value: category -1, empty strings, status Failed
        /// and Days NaN. Any exception is logged and the result is reset, but fields parsed before
        /// the failure keep their values.
        /// </summary>
        internal GrowthAge(FloatValue measureValue, XmlElement serializedElement)
            : this(measureValue)
        {
            try
            {
                _category = (OBTableCategory)SerializeHelper.ParseAttributeValue(serializedElement, "OBTableCategory", -1);
                _author = SerializeHelper.ParseAttributeValue(serializedElement, "TableAuthor", string.Empty);
                _measureNomenclature = SerializeHelper.ParseAttributeValue(serializedElement, "MeasureItem", string.Empty);
                Status = (GrowthIndexValueStatus)SerializeHelper.ParseAttributeValue(serializedElement, "Status", (int)GrowthIndexValueStatus.Failed);  
                Days = SerializeHelper.ParseAttributeValue(serializedElement, "Days", float.NaN);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to create GrowthAge instance from xml. error:{0}.", ex);
                Reset();
            }
        }

        /// <summary>
        /// Every constructor chains here, so no instance can exist without a measured value.
        /// </summary>
        private GrowthAge(FloatValue measureValue)
        {
            if (measureValue == null) throw new ArgumentNullException("measureValue");
            _measureValue = measureValue;
        }

        /// <summary>
        /// The lookup is repeated against the new value rather than copying Days and Status. An
        /// unchanged value therefore gives the same result only if the table still matches.
        /// </summary>
        internal GrowthAge Clone(FloatValue floatValue)
        {
            return new GrowthAge(_category, _author, floatValue, _measureNomenclature);
        }

        private void Reset()
        {
            Status = GrowthIndexValueStatus.Failed;
            Days = float.NaN;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = xmlDoc.CreateElement("GrowthAge");
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "OBTableCategory", (int)_category));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TableAuthor", _author));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MeasureItem", _measureNomenclature));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Days", this.Days)); 
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Status", (int)Status));
            return element;
        }


        /// <summary>
        /// The output starts as NaN, so every Failed path leaves Days as NaN. The GA branch and the
        /// other branch both fetch the table for the category they were given. A missing table
        /// falls through to Failed.
        /// </summary>
        private GrowthIndexValueStatus GetGestationalAgeInDays(OBTableCategory category, string author, string measureNomenclature, FloatValue measuredValue,  out float growthAge)
        {
            growthAge = float.NaN;
            // "FG.EFW"不合法, 不应该会出现这种情况.
            if (category == OBTableCategory.FG)
            {
                throw new NotSupportedException();
            }

            // 胎龄
            if (category == OBTableCategory.GA)
            {
                var obTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(category, author, measureNomenclature);
                if (obTable != null)
                {
                    return FetalGrowthIndex.ObstetricDataProvider.TryLookupGestationalAgeFromTable(obTable, measuredValue.Value, measuredValue.Unit, out growthAge);
                }
            }
            // 胎儿生长曲线
            else
            {
                var obTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(category, author, measureNomenclature);
                if (obTable != null)
                {
                    return FetalGrowthIndex.ObstetricDataProvider.TryLookupGestationalAgeFromTable(obTable, measuredValue.Value, measuredValue.Unit, out growthAge);
                }
            }
            // 未找到对应的表格插值
            return GrowthIndexValueStatus.Failed;
        }
    }
}
