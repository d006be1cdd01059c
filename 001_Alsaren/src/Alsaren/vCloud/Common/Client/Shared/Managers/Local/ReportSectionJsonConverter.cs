/*
 * Lets JSON for a ReportSection be read back as the concrete subclass named by its SectionType.
 * ReadJson buffers the token and reads it once as a base ReportSection to learn SectionType. It
 * then deserializes the same text again as ReportTitleSection, PatientInfoSection or
 * DigitalSignatureSection, and any other type stays a plain ReportSection. WriteJson writes the
 * indented serialized section as a single JSON string value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Local
{
    public class ReportSectionJsonConverter : JsonConverter<ReportSection>
    {
        public override void WriteJson(JsonWriter writer, ReportSection value, JsonSerializer serializer)
        {
            writer.WriteValue(JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        public override ReportSection ReadJson(JsonReader reader, System.Type objectType,
            ReportSection existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var item = JToken.ReadFrom(reader);
            string json = item.ToString();
            var section = JsonConvert.DeserializeObject<ReportSection>(json);

            switch (section.SectionType)
            {
                case ReportSectionType.ReportTitle:
                    return JsonConvert.DeserializeObject<ReportTitleSection>(json);
                case ReportSectionType.PatientInfo:
                    return JsonConvert.DeserializeObject<PatientInfoSection>(json);
                case ReportSectionType.DigitalSignature:
                    return JsonConvert.DeserializeObject<DigitalSignatureSection>(json);
                default:
                    return JsonConvert.DeserializeObject<ReportSection>(json);
            }
        }
    }
}
