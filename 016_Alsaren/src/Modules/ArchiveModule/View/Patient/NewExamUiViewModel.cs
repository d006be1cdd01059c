/*
 * Adds a new exam to an existing patient. Update creates the exam, locks the patient fields, and
 * opens the exam fields when the exam is open and the scene mode matches. Cancel removes that exam
 * from the patient again; exit-to-scan records the operator, submits the exam and clears Exam.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base;

namespace Alsaren.Modules.ArchiveModule.View.Patient
{
    public class NewExamUiViewModel : PatientWindowVM
    {
        bool _cancelClicked = true;

        public NewExamUiViewModel()
        {
            ExitToScan.Description = "SaveExit";
            InnerCommands.Add(ExitToScan);
            InnerCommands.Add(Cancel);
        }

        public void Update(PatientInfo patientInfo)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            Validator.CheckArgumentNotNull(patientInfo, "patientInfo");

            Patient = patientInfo;

            Exam = new ExamInfo(Patient = Patient);

            CanEditPatient = false;
            CanEditExam = Exam != null && !Exam.IsClosed && Exam.Patient != null && Exam.Patient.SceneMode == SceneMode;

            CanShowExam = Exam != null;

            ReadPreviousOperator(Exam);
        }

        public override void OnActive()
        {
            base.OnActive();
        }

        protected override void OnCancel(object obj)
        {

            if (Exam != null)
            {
                // Update must have run first, since Patient is not checked for null here.
                Patient.DeleteExam(Exam);
            }
            base.OnCancel(obj);
        }

        protected override void OnExitToScan(object arg2)
        {
            SetPreviousOperator(Exam);
            ServiceManager.Instance.GetService<IPatientManager>().SubmitChange(Exam);
            // With Exam cleared, a later OnCancel finds no exam and cannot delete the one just
            // submitted.
            Exam = null;

            ServiceManager.Instance.GetService<IArchiveService>().SuppressWarningMsgOnChangePatient();


            base.OnExitToScan(arg2);
        }
    }
}
