/*
 * Holds the percentile of one measured value at a given age in days. It is not computed in the
 * constructor. Update computes it when the age changes, and only while percentiles are shown and
 * the table's author is allowed. The XML constructor restores the state that Serialize writes, and
 * ToString turns the status, percentage and table limit into display text.
 */
namespace Alsaren.Modules.MeasureModule.Results
{
    using System;
    using System.Linq;
    using System.Xml;
    using System.Xml.XPath;
    using Alsaren.Modules.MeasureModule.Items;
    using Alsaren.Modules.MeasureModule.OBGraphs;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Infrastructure;
    using Alsaren.Models.Base.Utilities;

    public sealed class GrowthPercentile
    {
        private readonly FloatValue _measureValue;
        private readonly string _measureNomenclature;
        private readonly OBTableCategory _category;
        private readonly string _author;
        /// <summary>
        /// An age of -1 means that no age has been applied yet. Any other age passed to Update then
        /// counts as a change.
        /// </summary>
        private float _gaInDays;
        /// <summary>
        /// This is the table edge reported by the lookup. ToString shows it in place of the
        /// percentage when the value is outside the table.
        /// </summary>
        private float _limitation;
        public float Percentage { get; private set; }
        public GrowthIndexValueStatus Status { get; private set; }

        public GrowthPercentile(OBTableCategory category, string author, FloatValue measureValue, string measureNomenclature)
            : this(measureValue)
        {
            _measureValue = measureValue;
            _category = category;
            _author = author;
            _measureNomenclature = measureNomenclature;
            // The age is marked as unset and the result starts as Failed and NaN, until the first
            // Update with a real age.
            _gaInDays = -1;
            Reset();
        }

        /// <summary>
        /// Missing attributes fall back to category -1, empty strings, age -1, status Failed, and
        /// NaN for the percentage and the limit. On an exception the error is logged and Reset
        /// clears only the status, the percentage and the limit.
        /// </summary>
        internal GrowthPercentile(FloatValue measureValue, XmlElement serializedElement)
            : this(measureValue)
        {
            try
            {
                _category = (OBTableCategory)SerializeHelper.ParseAttributeValue(serializedElement, "OBTableCategory", -1);
                _author = SerializeHelper.ParseAttributeValue(serializedElement, "TableAuthor", string.Empty);
                _measureNomenclature = SerializeHelper.ParseAttributeValue(serializedElement, "MeasureItem", string.Empty);
                _gaInDays = SerializeHelper.ParseAttributeValue(serializedElement, "GAinDays", -1);
                Status = (GrowthIndexValueStatus)SerializeHelper.ParseAttributeValue(serializedElement, "Status", (int)GrowthIndexValueStatus.Failed);
                Percentage = SerializeHelper.ParseAttributeValue(serializedElement, "Value", float.NaN);
                _limitation = SerializeHelper.ParseAttributeValue(serializedElement, "TableDataLimitation", float.NaN);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to create GrowthPercentile instance from xml. error:{0}.", ex);
                Reset();
            }
        }

        private GrowthPercentile(FloatValue measureValue)
        {
            if (measureValue == null) throw new ArgumentNullException("measureValue");
            _measureValue = measureValue;
        }

        internal GrowthPercentile Clone(FloatValue floatValue)
        {
            // The copied results are kept only if Update does not recompute. The clone's age is
            // -1, so any other stored age makes Update repeat the lookup on the new value, or
            // reset the clone when percentiles are disallowed.
            var result = new GrowthPercentile(_category, _author, floatValue, _measureNomenclature) { _limitation = _limitation, Status = Status, Percentage = Percentage };
            result.Update(_gaInDays);
            return result;
        }

        public void Update(float gaInDays)
        {
            // An unchanged age keeps the result, so calling Update twice with the same age leaves
            // it as it was. When the feature is disallowed, the result is reset but the age is
            // not stored.
            if (!_gaInDays.AlmostEquals(gaInDays, 1E-6F) && AllowUpdate())
            {
                _gaInDays = gaInDays;
                // An age of zero or less is still stored, but it clears the result. For example,
                // Update(0) stores 0 and leaves the status Failed, so a second Update(0) changes
                // nothing.
                if (_gaInDays > 0)
                {
                    var gp = default(float);
                    Status = GetGrowthPercentile(_gaInDays, _category, _author, _measureNomenclature, _measureValue, out gp, out _limitation);
                    Percentage = gp;
                }
                else
                {
                    Reset();
                }
            }
            else if (!AllowUpdate())
            {
                Reset();
            }
        }

        /// <summary>
        /// Percentiles are allowed only while the measure service setting ShowPercentile is on. A
        /// null allowed-table list permits every author, and an author ending in "*" is permitted
        /// even when the list omits it.
        /// </summary>
        private bool AllowUpdate()
        {
            var service = ServiceManager.Instance.GetService<IMeasureService>();
            return service.Settings.ShowPercentile &&
                (FetalGrowthIndex.AllowedPercentileTables == null || FetalGrowthIndex.AllowedPercentileTables.Contains(_author) || _author.EndsWith("*"));
        }
        
        private void Reset()
        {
            Status = GrowthIndexValueStatus.Failed;
            Percentage = float.NaN;
            _limitation = float.NaN;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = xmlDoc.CreateElement("GrowthPercentile");
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "OBTableCategory", (int)_category));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TableAuthor", _author));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MeasureItem", _measureNomenclature));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "GAinDays", _gaInDays));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Status", (int)Status));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Value", this.Percentage));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TableDataLimitation", this._limitation));
            return element;
        }

        /// <summary>
        /// EFW looks up its own category's table. Every other category tries an FG table under the
        /// shortened author first, then falls back to a GA table under the full, unshortened
        /// author. If neither table exists, the result is Failed with NaN outputs.
        /// </summary>
        private GrowthIndexValueStatus GetGrowthPercentile(float gaInDays, OBTableCategory category, string author, string measureNomenclature, FloatValue measuredValue, out float percentile, out float limitation)
        {
            percentile = float.NaN;
            limitation = float.NaN;

            var result = GrowthIndexValueStatus.Failed;
            if (category == OBTableCategory.EFW)
            {
                var obTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(category, author, measureNomenclature);
                if (obTable != null)
                {
                    result = FetalGrowthIndex.ObstetricDataProvider.TryLookupPercentileFromTable(obTable, measuredValue.Value, measuredValue.Unit, gaInDays, out percentile, out limitation);
                }
            }
            else
            {
                // 1) 自定义表格的时候，按键有可能带"."的文本，比如Percentile图初始化时就会带，此参数带入作者会造成查表失败。
                // 2) 转换成FG作者时, 假设存在 "author.category"作者, 从"None.None"降级为"None"查询.
                var newAuthor = author;
                var dotIndex = newAuthor.IndexOf(".", StringComparison.Ordinal);
                if (dotIndex != -1)
                {
                    newAuthor = author.Substring(0, dotIndex);
                }

                var obTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(OBTableCategory.FG, newAuthor, measureNomenclature);
                if (obTable != null)
                {
                    result = FetalGrowthIndex.ObstetricDataProvider.TryLookupPercentileFromTable(obTable, measuredValue.Value, measuredValue.Unit, gaInDays, out percentile, out limitation);
                }
                else
                {
                    obTable = FetalGrowthIndex.ObstetricDataProvider.GetOBTable(OBTableCategory.GA, author, measureNomenclature);
                    if (obTable != null)
                    {
                        result = FetalGrowthIndex.ObstetricDataProvider.TryLookupPercentileFromTable(obTable, measuredValue.Value, measuredValue.Unit, gaInDays, out percentile, out limitation);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The percent format multiplies by 100, so 0.253 shows as "25.3%". When the value is out
        /// of range, the limit is shown with a sign instead: a percentage of 0.99 with a limit of
        /// 0.97 gives "&gt;97.0%". Equal values, NaN and every other status give an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Status == GrowthIndexValueStatus.Success)
            {
                return Percentage.ToString("##.0%");
            }
            else if (Status == GrowthIndexValueStatus.OutOfTableRange)
            {
                if (Percentage > _limitation)
                {
                    return _limitation.ToString(">##.0%");
                }
                if (Percentage < _limitation)
                {
                    return _limitation.ToString("<##.0%");
                }
            }
            return string.Empty;
        }
    }
}
