/*
 * Shows a new-exam window for a PatientInfo. After the base handling it creates a
 * NewExamUiViewModel on first use, keeps it as DataContext, and refreshes it with each PatientInfo
 * passed in. Other context types stop after the base call.
 */
using Alsaren.Modules.ArchiveModule.View.Patient;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Presentation.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    public class NewExamUI : PatientWindow
    {

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            var patientInfo = dataContext as PatientInfo;
            if (patientInfo == null) return;
            var newExamUiViewModel = DataContext as NewExamUiViewModel;
            if (newExamUiViewModel == null)
            {
                newExamUiViewModel = new NewExamUiViewModel();
                DataContext = newExamUiViewModel;
            } 
            newExamUiViewModel.Update(patientInfo);
        }
    }
}
