/*
 * Fills the edit-patient window's view model from an EditPatientWindowContext after the base
 * window has processed the same data context. Any other context type gets only the base handling.
 */
using Alsaren.Modules.ArchiveModule.View.Patient;
using Alsaren.Presentation.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    public class EditPatientWindow : PatientWindow
    {
        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
			var editPatientWindowContext = dataContext as EditPatientWindowContext;
            if (editPatientWindowContext != null)
			{
                var editPatientWindowViewModel = DataContext as EditPatientWindowViewModel;
                // The view model is created once and then reused, so later calls only refresh it
                // through UpdatePatient.
                if (editPatientWindowViewModel == null)
                {
                    editPatientWindowViewModel = new EditPatientWindowViewModel();
                    DataContext = editPatientWindowViewModel;
                }
                editPatientWindowViewModel.UpdatePatient(editPatientWindowContext);
			}
        }
    }
}
