/*
 * Maps each report section type to one shared converter instance. The list is built once in the
 * static constructor. GetConverter returns the first converter whose ReportSectionType matches, or
 * null when none does. Every lookup returns the same instances, so the state GenerateSection
 * stores is shared. Calls on one converter must not overlap.
 */
using System.Collections.Generic;
using System.Linq;
using vCloud.Windows.ReportTemplate.Converters;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace vCloud.Windows.ReportTemplate
{
    public class ReportSectionConverterRegister
    {
        private static readonly List<BaseReportSectionConverter> _converters;

        static ReportSectionConverterRegister()
        {
            _converters = new List<BaseReportSectionConverter>
            {
                new ReportTitleSectionConverter(),
                new PatientSectionConverter(),
                new ImageSectionConverter(),
                new OBGraphSectionConverter(),
                new WorksheetSectionConverter(),
                new DescriptionSectionConverter(),
                new SummarySectionConverter(),
                new UserDefinedSectionConverter(),
                new DigitalSignatureSectionConverter()
            };
        }

        public static BaseReportSectionConverter GetConverter(ReportSectionType sectionType)
        {
            // If two converters declared the same type, list order would decide which one is
            // returned.
            return _converters.FirstOrDefault(c => c.ReportSectionType == sectionType);
        }
    }
}
