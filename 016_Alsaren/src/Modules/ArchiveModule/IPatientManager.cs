using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// The patients of the archive database: the list the archive shows, loading, storing,
    /// ending and deleting patients and exams.
    /// </summary>
    public interface IPatientManager
    {
        event EventHandler EndExamDone;

        event EventHandler<ClipImageDeletedEventArgs> ImageDeleted;

        event EventHandler SortCriterionChanged;

        /// <summary>The patients the last load found, in the order of the sort criterion.</summary>
        ReadOnlyObservableCollection<PatientInfoProxy> Patients { get; }

        SortCriterion SortCriterion { get; set; }

        /// <summary>Loads the patients the filter takes (all when null) into Patients, then calls onLoaded.</summary>
        void LoadPatientProxies(Expression<Func<PatientInfo, bool>> filter, bool includeExamTables, Action onLoaded);

        /// <summary>
        /// Loads the patients the filter takes from the archive, or from the export database an
        /// import reads, into the collection given.
        /// </summary>
        void LoadPatientProxies(ICollection<PatientInfoProxy> patients, bool fromExportDatabase, Expression<Func<PatientInfo, bool>> filter, bool includeExamTables = false);

        /// <summary>Loads the patient with its exams (no scans), from the archive or the export database.</summary>
        PatientInfo BeginLoadPatientWithExamProfile(Guid patientKey, bool fromExportDatabase);

        /// <summary>Loads the patients of the keys; with exams, their exams, scans and images.</summary>
        List<PatientInfo> LoadPatientInfoes(IEnumerable<Guid> patientKeys, bool exams = true, bool includeDocuments = true, string documentTrait = null);

        /// <summary>Loads the scans and images of the exam into it.</summary>
        void LoadExamDetail(ExamInfo exam, bool reload, string imageRepository, CancellationTokenSource tokenSource);

        /// <summary>Stores the exam with its patient, scans and images.</summary>
        void SubmitChange(ExamInfo exam, bool newPatient = false);

        void UpdatePatientInfo(PatientInfo patient, bool writeAudit, string auditAction);

        void UpdateExamInfo(ExamInfo exam);

        /// <summary>Closes the exam and stores it; raises EndExamDone when asked.</summary>
        void EndExam(ExamInfo exam, bool raiseEndExamDone = true);

        /// <summary>Moves the exams of the source patient to the target patient and drops the source.</summary>
        void AttatchToTarget(PatientInfo source, PatientInfo target);

        void DeletePatients(IList<PatientInfoProxy> patients, Action onDeleted);

        void DeleteExam(ExamInfo exam, Action<string, PatientInfo> onDeleted);

        /// <summary>
        /// True when the running exam holds images taken before any patient was entered and they
        /// are kept for the patient now entered; asked of the user when askUser, and an exam not
        /// kept is ended when endExam.
        /// </summary>
        bool HandleUnsavedExam(bool askUser, bool endExam);

        /// <summary>Removes the clip image from the archive and raises ImageDeleted.</summary>
        void DeleteImage(ClipImage image);

        /// <summary>The demo patients of the archive (their ids start "Demo-" or "Demo_").</summary>
        IReadableList<PatientInfo> GetDemoPatients();

        /// <summary>
        /// Copies the clip image (its record and files) into a new scan of the demo patient's
        /// latest exam, or of a new exam when the patient has none, and stores it.
        /// </summary>
        void CopyActiveReplayVisualImage(ClipImage image, PatientInfo demoPatient);

        /// <summary>Opens the new-patient form (the touch panel's New patient).</summary>
        void ShowNewPatientUi();
    }
}
