/*
 * Sets up the new-patient form. The data context passed in is read as a flag for the save button
 * and forwarded to a view model that is created once and reused. After the window is shown,
 * keyboard focus moves to the patient ID field.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.View.Patient;
using Alsaren.Presentation.Controls;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    public class NewPatientForm : PatientWindow
    {
        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // Any context that is not a bool, including null, leaves the flag false.
            bool _showBtnSave = false;
            if (dataContext is bool)
            {
                _showBtnSave = (bool)dataContext;
            }
            var newPatientFormViewModel = DataContext as NewPatientFormViewModel;
            if (newPatientFormViewModel == null)
            {
                newPatientFormViewModel = new NewPatientFormViewModel();
                DataContext = newPatientFormViewModel;
            }
            newPatientFormViewModel.Update(_showBtnSave); 
        }

        private void SetPatientIdFocus()
        {
            // Searches the InputTextBox controls inside baseInfoContentControl for the one named
            // "txtPatientID". If none matches, focus is left unchanged.
            var descendants = Utility.GetDescendants<InputTextBox>(baseInfoContentControl);
            if (descendants == null || descendants.Count < 0)
                return;
            var textBox = descendants.Find(x => ((FrameworkElement) x).Name == "txtPatientID");
            if (textBox != null)
                textBox.Focus();
        }

        protected override void OnAfterWindowShow()
        {
            // Queued at Input priority rather than called directly. It then runs after dispatcher
            // work of higher priority, such as layout and rendering of the newly shown window, so
            // the text box can take focus.
            ServiceManager.MainDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(SetPatientIdFocus));
        }
    }
}
