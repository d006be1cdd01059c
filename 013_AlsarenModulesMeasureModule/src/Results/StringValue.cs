/*
 * Stores a text result as a ValueBase, sharing the description handling and update pipeline of
 * numeric values but with no unit. OnUpdating fills the label and value slots, and Serialize,
 * Initailize and Clone carry the text alongside the base fields.
 */
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class StringValue : ValueBase<string>
    {
        public StringValue(string id)
            : base(id)
        {
        }

        protected StringValue()
        {
        }

        public override string TypeName { get { return "Measure.StringValue"; } }

        public override Unit OutputUnit { get { return Unit.None; } }

        protected override void OnUpdating()
        {
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();

            // The label is chosen as in FloatValue: the brief description when brief annotations
            // are on and it is set, plus any additional description in parentheses.
            var descri = (!measureService.Settings.ShowBriefAnnotation || string.IsNullOrEmpty(BriefDescription)) ? Description : BriefDescription;
            InnerFormatedValues[0] = string.IsNullOrEmpty(AdditinalDescription) ? descri : string.Format("{0}({1})", descri, AdditinalDescription);
            // The text goes into slots 1 and 3 unchanged; slots 2 and 4 are never written here and
            // keep the empty strings set by ValueBase.
            InnerFormatedValues[1] = Value;
            InnerFormatedValues[3] = this.Value;
        }

        protected override bool OnValueChanging(string value)
        {
            // Any text is accepted, including null.
            return true;
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            var value = obj as StringValue;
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
                var stringValue = new StringValue();
                stringValue.Initailize(xmlElement, null);
                return stringValue;
            }
            return null;
        }

        public override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = base.Serialize(xmlDoc);
            if (element != null)
            {
                element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Value", this.Value));
            }
            return element;
        }

        public override void Initailize(XmlElement xmlElement, object context)
        {
            base.Initailize(xmlElement, context);

            this.Value = SerializeHelper.ParseAttributeValue<string>(xmlElement, "Value");
        }

        public override ValueBase Clone()
        {
            // The copy has the same name and description fields and gets its own formatted
            // strings, rebuilt as each property is assigned.
            return new StringValue(Name) { WorksheetAffinity = WorksheetAffinity, Value = this.Value, Description = Description, AdditinalDescription = AdditinalDescription,BriefDescription = BriefDescription };
        }
    }
}
