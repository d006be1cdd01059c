/*
 * Three parameterless subclasses of the report window view model, the report edit view model and
 * the patient info section; none adds state or behavior beyond its base.
 */
using Alsaren.Modules.ArchiveModule.View.Reports;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;

namespace Alsaren.Presentation.Shell.ArchiveModule.DesignTimer
{
    public class DesignTime_ReportWindowViewModel : ReportWindowVM
    {
        public DesignTime_ReportWindowViewModel()
        { 
        }
    }
    
    public class DesignTime_ReportEditViewModel : ReportEditViewModel
    {
        public DesignTime_ReportEditViewModel()
        {
           
        }
    }

    public class DesignTimePatientInfoSection:PatientInfoSection
    {
        public DesignTimePatientInfoSection()
        {
        }
    }
}
