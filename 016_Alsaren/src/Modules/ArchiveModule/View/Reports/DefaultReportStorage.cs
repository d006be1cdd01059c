/*
 * Configures the default report storage with provider "Local", "PatientInformation" as the default
 * section, the "Default" template and all five section flags on, though one product setting can
 * turn the OB graph off.
 */
using Alsaren.Infrastructure;

namespace Alsaren.Modules.ArchiveModule.View.Reports
{
    public class DefaultReportStorage : ReportStorage
    {
        protected DefaultReportStorage(string name)
            : base(name)
        {
            PrinterProviderName = "Local";
            DefaultSectionName = "PatientInformation";

            SupportPatientInfo = true;
            SupportImageZone = true;
            SupportComment = true;
            SupportOBGraph = true;

            // When ApplicableSceneMode reads 1, the OB graph flag is turned back off; any other
            // value keeps it on.
            if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode") == 1)
            {
                SupportOBGraph = false;
            }
            SupportWorksheet = true;

            TemplateSectionName = "Default";
        }

        internal DefaultReportStorage()
            : this("Default")
        {
        }
    }
}
