/*
 * Carries the patient, an optional exam and the edit flag that
 * EditPatientWindowViewModel.UpdatePatient reads; editing stays off unless the caller passes
 * canEdit true.
 */
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.Patient
{
    public class EditPatientWindowContext
    {
        public PatientInfo Patient { get; private set; }

        public ExamInfo Exam { get; private set; }

        public bool CanEdit { get; private set; }

        public EditPatientWindowContext(PatientInfo patient, ExamInfo exam, bool canEdit = false)
        {
            Exam = exam;
            Patient = patient;
            CanEdit = canEdit;
        }
    }
}
