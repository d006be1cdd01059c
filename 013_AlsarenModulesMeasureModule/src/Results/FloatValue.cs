/*
 * Stores one float measurement result with its unit, an optional display unit and an optional
 * growth index, and turns them into the display strings that ValueBase exposes. Changing the unit,
 * the display unit or the growth index calls OnUpdated, which runs OnUpdating to rebuild the five
 * formatted strings unless updates are paused. The static FormateValue overloads do the unit
 * conversion and the percentile lookup. Serialize, Initailize and Clone carry these same fields
 * across XML and copies.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.OBGraphs;
using System.ComponentModel;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class FloatValue : ValueBase<float>
    {
        private Unit _unit;
        private Unit? _targetUnit;
        private FetalGrowthIndex _fetalGrowthIndex;

        public FloatValue(string id)
            : base(id)
        {
        }

        protected FloatValue()
        {
        }

        public Unit Unit
        {
            get { return _unit; }
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    OnUpdated();
                }
            }
        }


        public Unit? TargetUnit
        {
            get
            {
                return this._targetUnit;
            }
            set
            {
                if (this._targetUnit != value)
                {
                    this._targetUnit = value;
                    OnUpdated();
                }
            }
        }

        /// <summary>
        /// NaN is also what Initailize falls back to when the element has no Value attribute.
        /// </summary>
        public bool IsNaN { get { return float.IsNaN(this.Value); } }

        protected override void OnUpdating()
        {
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();

            // The brief description is used only when brief annotations are on and one is set; an
            // additional description is appended in parentheses, so Description "Angle" with
            // AdditinalDescription "Left" gives "Angle(Left)".
            var descri = (!measureService.Settings.ShowBriefAnnotation || string.IsNullOrEmpty(BriefDescription)) ? Description : BriefDescription;
            InnerFormatedValues[0] = string.IsNullOrEmpty(AdditinalDescription) ? descri : string.Format("{0}({1})", descri, AdditinalDescription);

            string percentile;
            var list = FormateValue(this, TargetUnit, out percentile);
            var textValue = list[0];
            // Slot 1 gets the value text, two spaces and the bracketed percentile; slot 3 gets the
            // bare value text; slot 2 gets the formatter's second string; slot 4 gets the
            // bracketed percentile or an empty string.
            if (!string.IsNullOrEmpty(percentile))
            {
                percentile = string.Format("[{0}]", percentile);
                textValue = string.Format("{0}  {1}", list[0], percentile);
            }
            InnerFormatedValues[1] = textValue;
            InnerFormatedValues[2] = list[1];
            InnerFormatedValues[3] = list[0];
            InnerFormatedValues[4] = percentile;
        }

        public static string[] FormateValue(FloatValue value, Unit? targetUnit, string additionalValueFormate = null)
        {
            string percentile;
            var list = FormateValue(value, targetUnit, out percentile);
            // The extra format is applied only when both it and a percentile are present,
            // receiving the value text as {0} and the unbracketed percentile as {1}.
            if (!string.IsNullOrEmpty(additionalValueFormate)&& !string.IsNullOrEmpty(percentile))
            {
                list[0] = string.Format(additionalValueFormate, list[0], percentile);
            }
            return list;
        }

        public static string[] FormateValue(FloatValue value, Unit? targetUnit,out string percentile)
        {
            percentile = string.Empty;
            if (value == null)
            {
                // A null value yields two empty strings, so callers reading elements 0 and 1 still
                // work.
                return new[] { string.Empty, string.Empty };
            }
            var unit = value.Unit;
            var vio = value.Value;
            // Conversion happens only when a different display unit is set and TryConvertUnit
            // succeeds; the result is rounded to two decimals, so 12.3456 becomes 12.35, while a
            // failed conversion keeps the stored unit and value.
            if (targetUnit.HasValue && targetUnit.Value != unit)
            {
                float target;
                if (UnitExtension.TryConvertUnit(vio, unit, targetUnit.Value, out target))
                {
                    unit = targetUnit.Value;
                    vio = (float)Math.Round(target, 2);
                }
            }
            var list = unit.FormatedValue(vio, false);
            // A percentile is produced only when a growth index exists and its status is not
            // Failed; otherwise the out value stays empty.
            if (value.FetalGrowthIndex != null && value.FetalGrowthIndex.Percentile.Status != GrowthIndexValueStatus.Failed)
            {
                percentile = value.FetalGrowthIndex.Percentile.ToString();
            }
            return list;
        }

        protected override bool OnValueChanging(float value)
        {
            return true;
        }



        public override string TypeName { get { return "Measure.FloatValue"; } }

        public override Unit OutputUnit
        {
            // The display unit wins when set, otherwise the stored unit.
            get { return TargetUnit ?? Unit; }
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var value = obj as FloatValue;
            if (value != null)
            {
                return value.Serialize(xmlDocument);
            }
            return null;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var floatValue = new FloatValue();
                floatValue.Initailize(xmlElement, null);
                return floatValue;
            }
            return null;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);
            if (element != null)
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Value", this.Value));
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Unit", this.Unit));
                // TargetUnit is written only when set, and the growth index becomes a child
                // element that Initailize reads back as the first child.
                if (this.TargetUnit != null)
                {
                    element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TargetUnit", this.TargetUnit.Value));
                }

                if (this.FetalGrowthIndex != null)
                {
                    var gi = this.FetalGrowthIndex.Serialize(xmlDoc);
                    element.AppendChild(gi);
                }
            }
            return element;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);

            // A missing Value attribute gives NaN rather than zero; TargetUnit is assigned only
            // when its attribute exists, so a fresh object keeps null.
            this.Value = SerializeHelper.ParseAttributeValue<float>(xmlElement, "Value", float.NaN);
            this.Unit = SerializeHelper.ParseAttributeValue<Unit>(xmlElement, "Unit");
            if (xmlElement.HasAttribute("TargetUnit"))
            {
                this.TargetUnit = SerializeHelper.ParseAttributeValue<Unit>(xmlElement, "TargetUnit");
            }

            var element = xmlElement.FirstChild as XmlElement;
            if(element != null)
            {
                this.FetalGrowthIndex = SerializeHelper.DeSerialize(this, element) as FetalGrowthIndex;
            }          
        }

        public FetalGrowthIndex FetalGrowthIndex
        {
            get { return _fetalGrowthIndex; }
            set
            {
                if (!ReferenceEquals(_fetalGrowthIndex, value))
                {
                    _fetalGrowthIndex = value;
                    this.OnUpdated();
                }
            }
        }

        public void UpdateFetalGrowthIndex(float gaInDays)
        {
            // Without a growth index this does nothing; otherwise the percentile is recomputed for
            // gaInDays and the strings are rebuilt.
            if (_fetalGrowthIndex != null)
            {
                _fetalGrowthIndex.Percentile.Update(gaInDays);
                this.OnUpdated();
            }
         
        }

        public override ValueBase Clone()
        {
            var value = new FloatValue(Name) { 
                WorksheetAffinity = WorksheetAffinity, 
                Value = Value, 
                AdditinalDescription= AdditinalDescription,
                BriefDescription = BriefDescription,
                Description = Description, 
                Unit = Unit, 
                TargetUnit = TargetUnit
            };
            if (this.FetalGrowthIndex != null)
            {
                // The growth index is cloned with the new FloatValue passed in, instead of
                // assigning the same instance.
                value.FetalGrowthIndex = this.FetalGrowthIndex.Clone(value);
            }
            return value;
        }
    }
}
