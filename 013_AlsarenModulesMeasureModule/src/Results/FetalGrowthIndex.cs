/*
 * Bundles a growth percentile, a growth age and an estimated due date derived from one measured
 * value, together with the exam time they refer to. The public constructor builds the percentile
 * and the growth age from the named tables, then computes the due date from the exam time and the
 * growth age in days. Clone rebinds both parts to a new owning value and recomputes the due date.
 * The XML path stores the due date and restores it as saved, and deserialization needs the owning
 * FloatValue as context.
 */
namespace Alsaren.Modules.MeasureModule.Results
{
    using System;
    using System.Linq;
    using System.Xml;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Modules.ExamInfoModule;
    using Alsaren.Modules.MeasureModule.OBGraphs;
    using Alsaren.Models.Base.Persistence;

    public class FetalGrowthIndex : ISerializableData
    {
        private DateTime _examTime;

        public const string Id = "FetalGrowthIndex";

        private static IObstetricDataProvider _obstetricDataProvider = null;
        /// <summary>
        /// Looked up from the measure service on first use and cached for the whole type; a null
        /// result is not cached, so the lookup repeats on the next access.
        /// </summary>
        internal static IObstetricDataProvider ObstetricDataProvider
        {
            get
            {
                return _obstetricDataProvider ?? (_obstetricDataProvider = ServiceManager.Instance.GetService<IMeasureService>().ObstetricDataProvider);
            }
        }

        /// <summary>
        /// Reads a semicolon-separated list from the FactoryDebug resources and drops empty
        /// entries, so "A;;B" gives two entries; a missing or empty setting gives null rather than
        /// an empty array.
        /// </summary>
        private static string[] ParseAllowedPercentileTables()
        {
            string allowedPercentileTables = ResourceManager.GetValue<string>("FactoryDebug", "PercentileTables", string.Empty);
            if (!string.IsNullOrEmpty(allowedPercentileTables))
            {
                return allowedPercentileTables.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            }
            return null;
        }
        /// <summary>
        /// Computed once, when the type is initialised.
        /// </summary>
        internal static readonly string[] AllowedPercentileTables = ParseAllowedPercentileTables();

        public GrowthPercentile Percentile
        {
            get;
            private set;
        }

        public GrowthAge GrowthAge
        {
            get;
            private set;
        }

        public DateTime? EstimateDueDate
        {
            get;
            private set;
        }

        public string TypeName
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// The percentile is updated with gaByLMP only when a value is supplied. The growth age is
        /// built afterwards, and UpdateEDD must run last because it reads GrowthAge.
        /// </summary>
        public FetalGrowthIndex(OBTableCategory tableCategory, FloatValue measuredValue,
            string measureNomenclature, string percentileTable, string gaTable, DateTime examTime, int? gaByLMP)
        {
            _examTime = examTime;
            Percentile = new GrowthPercentile(tableCategory, percentileTable, measuredValue, measureNomenclature);
            if (gaByLMP.HasValue)
            {
                Percentile.Update(gaByLMP.Value);
            }
            GrowthAge = new GrowthAge(tableCategory, gaTable, measuredValue, measureNomenclature);
            UpdateEDD();
        }

        /// <summary>
        /// A negative GrowthAge.Days leaves no due date; zero or more passes the exam time and the
        /// days to PatientUtilities.CalculateEDD.
        /// </summary>
        private void UpdateEDD()
        {
            if (GrowthAge.Days >= 0.0f)
            {
                EstimateDueDate = PatientUtilities.CalculateEDD(_examTime, GrowthAge.Days);
            }
            else
            {
                EstimateDueDate = null;
            }
        }

        /// <summary>
        /// Used by Clone and ToObject, which fill the properties themselves.
        /// </summary>
        private FetalGrowthIndex()
        {
        }

        /// <summary>
        /// Both parts are cloned against the new owner, and the due date is recomputed rather than
        /// copied so that it follows the cloned growth age.
        /// </summary>
        internal FetalGrowthIndex Clone(FloatValue owner)
        {
            var retValue = new FetalGrowthIndex()
            {
                Percentile = Percentile.Clone(owner),
                GrowthAge = GrowthAge.Clone(owner),
                _examTime = _examTime                
            };
            retValue.UpdateEDD();
            return retValue;
        }
        #region
        /// <summary>
        /// The direct cast requires obj to be a FetalGrowthIndex.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            return ((FetalGrowthIndex)obj).Serialize(xmlDocument);
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement element = xmlDoc.CreateElement(FetalGrowthIndex.Id);

            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ExamDate", _examTime));

            var percentile = Percentile.Serialize(xmlDoc);
            element.AppendChild(percentile);

            var growthAge = GrowthAge.Serialize(xmlDoc);
            element.AppendChild(growthAge);

            // The due date element is written only when a date exists; when reading, its absence
            // leaves EstimateDueDate null.
            if (EstimateDueDate.HasValue)
            {
                XmlElement dueDate = xmlDoc.CreateElement("EstimateDueDate");
                dueDate.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "DateTime", EstimateDueDate.Value));
                element.AppendChild(dueDate);
            }

            return element;
        }

        /// <summary>
        /// Returns null unless context is a FloatValue, which becomes the owner of the restored
        /// parts.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            FloatValue ownerValue = context as FloatValue;
            if (ownerValue != null)
            {
                FetalGrowthIndex item = new FetalGrowthIndex();
                item.Initailize(xmlElement, ownerValue);
                return item;
            }
            return null;
        }

        /// <summary>
        /// Child elements are matched by name, and any other name is ignored; a missing ExamDate
        /// becomes DateTime.MinValue. The due date is taken as stored rather than recomputed, and a
        /// stored DateTime.MinValue is treated as no date.
        /// </summary>
        public void Initailize(XmlElement xmlElement, object context)
        {
            var ownerValue = (FloatValue)context;
            _examTime = SerializeHelper.ParseAttributeValue(xmlElement, "ExamDate", DateTime.MinValue);
            foreach (var node in xmlElement.ChildNodes.OfType<XmlElement>())
            {
                if (node.Name == "GrowthPercentile")
                {
                    Percentile = new GrowthPercentile(ownerValue, node);
                }
                else if (node.Name == "GrowthAge")
                {
                    GrowthAge = new GrowthAge(ownerValue, node);
                }
                else if (node.Name == "EstimateDueDate")
                {
                    DateTime dateTime = SerializeHelper.ParseAttributeValue(node, "DateTime", DateTime.MinValue);
                    if (dateTime != DateTime.MinValue)
                    {
                        EstimateDueDate = dateTime;
                    }
                }
            }
        }
        #endregion
    }
}
