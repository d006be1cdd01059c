/*
 * Edits a patient and optionally one of its exams through detached copies, so the originals stay
 * untouched until a save. UpdatePatient keeps the originals from the context in private fields,
 * exposes copies as Patient and Exam, and derives which parts may be edited. Save and
 * Save-and-exit both run CheckCanSubmit, then SubmitChanges copies the edited values back onto the
 * originals and passes them to the patient manager. Only Save-and-exit continues into the base
 * submit handling. OnDeActive drops all four references, so UpdatePatient must run again before
 * the next use.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ArchiveModule.View.Patient
{
    public class EditPatientWindowViewModel : PatientWindowVM
    {
        /// <summary>
        /// Originals from the context; these, not the Patient and Exam copies, are written back and
        /// persisted on save.
        /// </summary>
        private PatientInfo _attachedPatient;
        private ExamInfo _attachedExam;

        /// <summary>
        /// Set once by CheckZoneVersion in the constructor.
        /// </summary>
        public bool IsNotChinese { get; private set; }

        public ButtonCommand SaveAndExit { get; private set; }

        #region 构造函数

        public EditPatientWindowViewModel()
        {
            CheckZoneVersion();

            Submit.Description = "Save";
            SaveAndExit = new ButtonCommand("SaveExit", OnExecuteSaveAndExit)
            {
                Description = "SaveExit",
                Icon = IconEnum.SaveExit
            };

            InnerCommands.Add(Cancel);
            InnerCommands.Add(SaveAndExit);
            InnerCommands.Add(Submit);

            IsEditStatus = true;

            CanShowPackage = false;
        }

        #endregion

        #region Public方法

        /// <summary>
        /// A context whose exam belongs to another patient (Pkey mismatch) yields null Patient and
        /// Exam, so every edit flag ends false even when CanEdit is true; a null context or patient
        /// gives the same result.
        /// </summary>
        public void UpdatePatient(EditPatientWindowContext context)
        {
            PatientInfo tempPatient = null;
            ExamInfo tempExam = null;
            bool canEdit = false;
            if (context != null && context.Patient != null)
            {
                if (context.Exam == null || context.Exam.Patient.Pkey == context.Patient.Pkey)
                {
                    _attachedPatient = context.Patient;
                    _attachedExam = context.Exam;
                    // CopyPatientInfo sets only the fields it lists, in both directions, so
                    // anything else on the original is never changed by a save.
                    tempPatient = new PatientInfo(Guid.Empty);
                    CopyPatientInfo(tempPatient, _attachedPatient);

                    if (_attachedExam != null)
                    {
                        tempExam = new ExamInfo(tempPatient);
                        CopyExamInfo(tempExam, _attachedExam);
                    }
                }
                canEdit = context.CanEdit;
            }
            Patient = tempPatient;
            Exam = tempExam;
            // Patient closure is read from the original, exam closure from the copy (CopyExamInfo
            // carries IsClosed); both also need the record's SceneMode to match the window's. The
            // Patient != null check keeps _attachedPatient from being read when no copy was made.
            CanEditPatient = canEdit && Patient != null && !_attachedPatient.IsClosed && Patient.SceneMode == SceneMode;
            CanEditExam = canEdit && Exam != null && !Exam.IsClosed && Exam.Patient != null && Exam.Patient.SceneMode == SceneMode;
            CanShowExam = canEdit && Exam != null;
            SaveAndExit.IsVisible = Submit.IsVisible = CanEditPatient || CanEditExam;
        }

        /// <summary>
        /// 停用该VM，进入失活状态。
        /// </summary>
        public override void OnDeActive()
        {
            // After this a save finds no attached patient, so CheckCanSubmit returns false and
            // nothing is written.
            base.OnDeActive();
            _attachedPatient = null;
            _attachedExam = null;
            Exam = null;
            Patient = null;
        }

        #endregion

        #region Private 方法

        /// <summary>
        /// Copies demographic fields one by one: original to copy on load, copy to original on
        /// save. A PatientInfo field not listed here is not carried through the edit.
        /// </summary>
        private void CopyPatientInfo(PatientInfo target, PatientInfo source)
        {
            target.PatientId = source.PatientId;
            target.SecondId = source.SecondId;
            target.Age = source.Age;
            target.BirthDay = source.BirthDay;
            target.CreateTime = source.CreateTime;
            target.FamilyName = source.FamilyName;
            target.FirstName = source.FirstName;
            target.MiddleName = source.MiddleName;
            target.Gender = source.Gender;
            target.Species = source.Species;
            target.Breed = source.Breed;
            target.Owner = source.Owner;
            target.SceneMode = source.SceneMode;
        }

        /// <summary>
        /// Writes into the target's existing GeneralInfo, GYNInfo, OBInfo and URInfo objects rather
        /// than replacing them; used in both directions like CopyPatientInfo.
        /// </summary>
        private void CopyExamInfo(ExamInfo target, ExamInfo source)
        {
            target.ExamId = source.ExamId;
            target.ExamDate = source.ExamDate;
            target.IsClosed = source.IsClosed;
            target.PerformingPhysician = source.PerformingPhysician;
            target.Operator = source.Operator;
            target.ReferringPhysician = source.ReferringPhysician;
            target.Comment = source.Comment;
            target.GeneralInfo.Height = source.GeneralInfo.Height;
            target.GeneralInfo.Weight = source.GeneralInfo.Weight;
            target.GYNInfo.AB = source.GYNInfo.AB;
            target.GYNInfo.Ectopic = source.GYNInfo.Ectopic;
            target.GYNInfo.Gravida = source.GYNInfo.Gravida;
            target.GYNInfo.LMP = source.GYNInfo.LMP;
            target.GYNInfo.Para = source.GYNInfo.Para;
            using (target.OBInfo.LockOnClone())
            {
                target.OBInfo.AB = source.OBInfo.AB;
                target.OBInfo.Ectopic = source.OBInfo.Ectopic;
                target.OBInfo.Gravida = source.OBInfo.Gravida;
                target.OBInfo.LMP = source.OBInfo.LMP;
                target.OBInfo.Para = source.OBInfo.Para;
                target.OBInfo.BBT = source.OBInfo.BBT;
                target.OBInfo.FetusNumber = source.OBInfo.FetusNumber;
                target.OBInfo.GestationalAge = source.OBInfo.GestationalAge;
                target.OBInfo.GestationalAgeOrigin = source.OBInfo.GestationalAgeOrigin;
                target.OBInfo.EstimateDueDate = source.OBInfo.EstimateDueDate;
            }

            target.URInfo.PPSACoefficient = source.URInfo.PPSACoefficient;
            target.URInfo.PSA = source.URInfo.PSA;

        }
        private void CheckZoneVersion()
        {
            var sysManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (sysManager != null)
            {
                // Any value other than exactly "Chinese" makes IsNotChinese true; with no settings
                // service it is false.
                string lang = sysManager.Parameters["Language"].GetAsString();
                IsNotChinese = lang != "Chinese";
            }
            else
                IsNotChinese = false;
        }
        /// <summary>
        /// Validates and saves exactly as OnSubmit does, then runs the base submit handling; if
        /// validation fails neither step happens.
        /// </summary>
        private void OnExecuteSaveAndExit(object obj)
        {
            if (CheckCanSubmit())
            {
                SubmitChanges();
                base.OnSubmit(obj);
            }
        }

        /// <summary>
        /// The base handler is not called here, so the base submit handling runs only from
        /// Save-and-exit.
        /// </summary>
        protected override void OnSubmit(object obj)
        {
            if (CheckCanSubmit())
            {
                SubmitChanges();
            }
        }

        /// <summary>
        /// A closed original patient or exam is skipped while the other part is still saved, so an
        /// open exam of a closed patient is updated. The exam step sits inside the patient check,
        /// so it needs both patient objects as well.
        /// </summary>
        private void SubmitChanges()
        {
            if (_attachedPatient != null && Patient != null)
            {
                var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                if (!_attachedPatient.IsClosed)
                {
                    CopyPatientInfo(_attachedPatient, Patient);
                    patientManager.UpdatePatientInfo(_attachedPatient, true, "Commit");
                }
                if (Exam != null && _attachedExam != null && !_attachedExam.IsClosed)
                {
                    CopyExamInfo(_attachedExam, Exam);
                    patientManager.UpdateExamInfo(_attachedExam);
                    SetPreviousOperator(_attachedExam);
                }
            }
        }

        /// <summary>
        /// Returns false when nothing is attached, true when the ID is unchanged. Example: an ID
        /// edited from "P1" to "P2" while another patient already has "P2" triggers the prompt, and
        /// Cancel blocks the save.
        /// </summary>
        private bool CheckCanSubmit()
        {
            bool canSubmit = false;
            if (_attachedPatient != null && Patient != null)
            {
                if (_attachedPatient.PatientId != Patient.PatientId)
                {
                    canSubmit = CheckPatientId(Patient.PatientId);
                }
                else
                {
                    canSubmit = true;
                }
            }

            return canSubmit;
        }

        /// <summary>
        /// Returns true when no stored patient has the ID, or when the user answers the duplicate
        /// prompt with anything but Cancel.
        /// </summary>
        private bool CheckPatientId(string patientId)
        {
            bool result = true;

            using (PatientDbContext context = new PatientDbContext(true))
            {
                bool hasSamePatientId;
                using (new AuditTrial("Edit Patient:Query has same id patient."))
                {
                    hasSamePatientId = context.Patients.AsQueryable().Any(x => x.PatientId == patientId);
                }
                if (hasSamePatientId)
                {
                    var msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                    MessageBoxResultExtend result1 = msgBoxService.ShowMessageBox("Question", "PatientIdDuplicateWhetherContinue",
                        MessageBoxButtonEnum.OkCancel, true);
                    if (result1 == MessageBoxResultExtend.Cancel)
                    {
                        result = false;
                    }
                }

            }
            return result;
        }

        #endregion
    }


}
