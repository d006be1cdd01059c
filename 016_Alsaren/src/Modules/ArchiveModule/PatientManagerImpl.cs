/*
 * Implements the patient operations on the archive database, opening a new PatientDbContext for
 * each call: read-only contexts for loads, tracking ones for writes. Loads fill a proxy collection
 * with only each patient's key and image size, ordered by an expression tree built from the
 * current SortCriterion. Writes mark the exam, its patient, scans and images as added or modified
 * by asking the database whether each key exists, then save; deletes rely on the cascades the
 * context configures from patient to exam to scan to image. Several operations also update the
 * in-memory objects and raise events after the database work succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Services.MessageService;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// Written from its callers: the patient manager over the archive database (PatientDbContext).
    /// Each call opens its own context; Patients holds the proxies of the last load, ordered by the
    /// sort criterion (a PatientInfo property named by the archive's column headers).
    /// </summary>
    public class PatientManagerImpl : IPatientManager
    {
        /// <summary>
        /// Backing list of Patients; only LoadPatientProxies and DeletePatients change it.
        /// </summary>
        private readonly ObservableCollection<PatientInfoProxy> _patients = new ObservableCollection<PatientInfoProxy>();
        /// <summary>
        /// Order passes SortField to Expression.Property, so the name must be a PatientInfo
        /// property or every load throws.
        /// </summary>
        private SortCriterion _sortCriterion = new SortCriterion("LastDate", false);

        public PatientManagerImpl()
        {
            Patients = _patients.AsReadOnly();
        }

        public event EventHandler EndExamDone;

        public event EventHandler<ClipImageDeletedEventArgs> ImageDeleted;

        public event EventHandler SortCriterionChanged;

        public ReadOnlyObservableCollection<PatientInfoProxy> Patients { get; private set; }

        public SortCriterion SortCriterion
        {
            get { return _sortCriterion; }
            // Raises the event even when the value is unchanged; the new order applies only on the
            // next load.
            set
            {
                _sortCriterion = value;
                var handler = SortCriterionChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public void LoadPatientProxies(Expression<Func<PatientInfo, bool>> filter, bool includeExamTables, Action onLoaded)
        {
            // The no-collection overload always loads from the archive into the archive's own
            // list.
            LoadPatientProxies(_patients, false, filter, includeExamTables);
            if (onLoaded != null)
            {
                onLoaded();
            }
        }

        public void LoadPatientProxies(ICollection<PatientInfoProxy> target, bool fromExportDatabase, Expression<Func<PatientInfo, bool>> filter, bool includeExamTables = false)
        {
            List<PatientInfoProxy> proxies;
            using (new AuditTrial("PatientManager.LoadPatientProxies"))
            using (var db = Open(fromExportDatabase))
            {
                IQueryable<PatientInfo> patients = db.Patients;
                if (filter != null)
                {
                    patients = patients.Where(filter);
                }
                // The first ToList runs the query reading only the key and image size; the proxies
                // are built afterwards in memory, as Entity Framework cannot translate a
                // constructor call with arguments.
                proxies = Order(patients).Select(x => new { x.Pkey, x.ImageSize }).ToList()
                    .Select(x => new PatientInfoProxy(x.Pkey, x.ImageSize)).ToList();
            }
            // The target is cleared only after the query succeeds, so a failed load leaves its old
            // content.
            target.Clear();
            foreach (var proxy in proxies)
            {
                target.Add(proxy);
            }
        }

        public PatientInfo BeginLoadPatientWithExamProfile(Guid patientKey, bool fromExportDatabase)
        {
            using (var db = Open(fromExportDatabase))
            {
                IQueryable<PatientInfo> patients = db.Patients.Include(x => x.ExamEntities);
                // Only the exams are loaded, not their scans; a proxy in the archive list with the
                // same key gets the patient, and the proxy is left alone when no patient is found.
                var patient = patients.FirstOrDefault(x => x.Pkey == patientKey);
                var proxy = _patients.FirstOrDefault(x => x.PatientPrimaryKey == patientKey);
                if (proxy != null && patient != null)
                {
                    proxy.Patient = patient;
                }
                return patient;
            }
        }

        public List<PatientInfo> LoadPatientInfoes(IEnumerable<Guid> patientKeys, bool exams = true, bool includeDocuments = true, string documentTrait = null)
        {
            var keys = patientKeys.ToList();
            using (var db = new PatientDbContext(true))
            {
                // One Include path loads exams, their scans and their images together.
                IQueryable<PatientInfo> patients = exams ? db.Patients.Include(x => x.ExamEntities.Select(e => e.ScanEntities.Select(s => s.ImageEntities))) : db.Patients;
                var result = patients.Where(x => keys.Contains(x.Pkey)).ToList();
                // With includeDocuments true the where clause is always false and nothing is
                // removed; ToList copies each image list so removing from the scan does not
                // disturb the loop.
                foreach (var image in from patient in result
                                      from exam in patient.ExamInfos
                                      from scan in exam.ScanInfos
                                      from clipImage in scan.ClipboardImages.ToList()
                                      where !includeDocuments && clipImage.ImageType == ReportDocumentImageType.Instance.Id
                                      select clipImage)
                {
                    image.Scan.ImageEntities.Remove(image);
                }
                return result;
            }
        }

        public void LoadExamDetail(ExamInfo exam, bool reload, string imageRepository, CancellationTokenSource tokenSource)
        {
            // An exam that already has scans is not loaded again unless reload is set.
            if (exam == null || (!reload && exam.ScanInfos.Count > 0))
            {
                return;
            }
            using (var db = new PatientDbContext(true))
            {
                var scans = db.Scans.Include(x => x.ImageEntities).Where(x => x.Exam.ExamId == exam.ExamId).ToList();
                foreach (var scan in scans)
                {
                    // Cancellation is checked between scans; scans handled before it stay
                    // attached.
                    if (tokenSource != null && tokenSource.IsCancellationRequested)
                    {
                        return;
                    }
                    // Scans whose id the exam already holds are skipped, even on reload, so
                    // existing scan objects are never replaced.
                    if (!exam.ScanInfos.Any(x => x.ScanId == scan.ScanId))
                    {
                        scan.Exam = exam;
                    }
                }
            }
        }

        public void SubmitChange(ExamInfo exam, bool newPatient = false)
        {
            using (new AuditTrial("PatientManager.SubmitChange"))
            using (var db = new PatientDbContext(false))
            {
                var patient = exam.Patient;
                // The patient is added or updated depending on whether its key exists, before
                // Store marks the exam and its contents.
                db.Entry(patient).State = db.Patients.Any(x => x.Pkey == patient.Pkey) ? EntityState.Modified : EntityState.Added;
                Store(db, exam);
                db.SaveChanges();
            }
        }

        public void UpdatePatientInfo(PatientInfo patient, bool writeAudit, string auditAction)
        {
            if (writeAudit)
            {
                Logger.WriteLineInfo("Patient {0}: {1}", patient.Pkey, auditAction);
            }
            using (var db = new PatientDbContext(false))
            {
                // Modified makes the save write every mapped column of the patient.
                db.Entry(patient).State = EntityState.Modified;
                db.SaveChanges();
            }
        }

        public void UpdateExamInfo(ExamInfo exam)
        {
            using (var db = new PatientDbContext(false))
            {
                // Attaching the patient as Unchanged first means the save updates only the exam's
                // row.
                db.Entry(exam.Patient).State = EntityState.Unchanged;
                db.Entry(exam).State = EntityState.Modified;
                db.SaveChanges();
            }
        }

        public void EndExam(ExamInfo exam, bool raiseEndExamDone = true)
        {
            // The exam is closed and detached from the running exam before it is saved, so the
            // stored exam is closed.
            exam.IsClosed = true;
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            if (runningExam != null && runningExam.CurrentExam == exam)
            {
                runningExam.CurrentExam = null;
            }
            SubmitChange(exam);
            if (raiseEndExamDone)
            {
                var handler = EndExamDone;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public void AttatchToTarget(PatientInfo source, PatientInfo target)
        {
            // Runs over a copy, since DeleteExam is called on the same patient inside the loop.
            foreach (var exam in source.ExamInfos.ToList())
            {
                // Each exam is saved under the target; SubmitChange adds the target when it is not
                // yet stored.
                exam.Patient = target;
                source.DeleteExam(exam);
                SubmitChange(exam);
            }
            using (var db = new PatientDbContext(false))
            {
                // The source is removed only after all its exams have been saved under the target,
                // so its cascade has no exams left to delete.
                var stored = db.Patients.Find(source.Pkey);
                if (stored != null)
                {
                    db.Patients.Remove(stored);
                    db.SaveChanges();
                }
            }
        }

        public void DeletePatients(IList<PatientInfoProxy> patients, Action onDeleted)
        {
            var keys = patients.Select(x => x.PatientPrimaryKey).ToList();
            using (new AuditTrial("PatientManager.DeletePatients"))
            using (var db = new PatientDbContext(false))
            {
                // Removing a patient cascades to its exams, scans and images; keys with no stored
                // patient are skipped.
                foreach (var patient in db.Patients.Where(x => keys.Contains(x.Pkey)).ToList())
                {
                    db.Patients.Remove(patient);
                }
                db.SaveChanges();
            }
            // Proxies that are not in the archive list are ignored by Remove.
            foreach (var proxy in patients)
            {
                _patients.Remove(proxy);
            }
            if (onDeleted != null)
            {
                onDeleted();
            }
        }

        public void DeleteExam(ExamInfo exam, Action<string, PatientInfo> onDeleted)
        {
            var patient = exam.Patient;
            using (var db = new PatientDbContext(false))
            {
                // Removing the exam cascades to its scans and images; the in-memory patient drops
                // the exam even when none was stored.
                var stored = db.Exams.Find(exam.ExamId);
                if (stored != null)
                {
                    db.Exams.Remove(stored);
                    db.SaveChanges();
                }
            }
            patient.DeleteExam(exam);
            if (onDeleted != null)
            {
                onDeleted(exam.ExamId, patient);
            }
        }

        public bool HandleUnsavedExam(bool askUser, bool endExam)
        {
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            var exam = runningExam != null ? runningExam.CurrentExam : null;
            // Unsaved means an open running exam of the default patient with at least one scan.
            var unsaved = exam != null && !exam.IsClosed && exam.Patient != null && exam.Patient.IsDefault && exam.ScanInfos.Count > 0;
            if (!unsaved)
            {
                return false;
            }
            // Without askUser the images are kept without a question. Example: askUser and endExam
            // true and the user answers No: the exam is ended without EndExamDone and false is
            // returned.
            var keep = !askUser || ServiceManager.Instance.GetService<IMessageBoxService>()
                .ShowMessageBox("NewPatient", "KeepUnsavedImages", MessageBoxButtonEnum.YesNo, true) == MessageBoxResultExtend.Yes;
            if (!keep && endExam)
            {
                EndExam(exam, false);
            }
            return keep;
        }

        /// <summary>
        /// Removes the clip image from its scan and from the archive, and tells the archive windows.
        /// </summary>
        public void DeleteImage(ClipImage image)
        {
            using (var db = new PatientDbContext(false))
            {
                // ImageDeleted is raised even when the image was not stored.
                var stored = db.Images.Find(image.ImageId);
                if (stored != null)
                {
                    db.Images.Remove(stored);
                    db.SaveChanges();
                }
            }
            var handler = ImageDeleted;
            if (handler != null) handler(this, new ClipImageDeletedEventArgs(image));
        }

        public IReadableList<PatientInfo> GetDemoPatients()
        {
            using (var db = new PatientDbContext(true))
            {
                // StartsWith runs in SQL; IsDemoPatient is then checked on the loaded patients in
                // memory.
                return new NotificationList<PatientInfo>(db.Patients.Where(x => x.PatientId.StartsWith("Demo")).ToList()
                    .Where(x => x.IsDemoPatient));
            }
        }

        public void CopyActiveReplayVisualImage(ClipImage image, PatientInfo demoPatient)
        {
            ExamInfo exam;
            using (var db = new PatientDbContext(true))
            {
                // The demo patient's newest exam by ExamDate; a new exam of the patient when it
                // has none.
                exam = db.Exams.Include(x => x.Patient).Where(x => x.Patient.Pkey == demoPatient.Pkey)
                    .OrderByDescending(x => x.ExamDate).FirstOrDefault();
            }
            if (exam == null)
            {
                exam = new ExamInfo(demoPatient);
            }
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            // The copy gets a new scan in that exam with fresh ids and the current UTC time, so it
            // never shares keys with the source.
            var scan = image.Scan.Clone(exam);
            scan.ScanId = runningExam.GenerateUid();
            scan.ScanDate = DateTime.UtcNow;
            var copy = image.Clone(scan);
            copy.ImageId = runningExam.GenerateUid();
            var source = image.GetImageFilePathPattern();
            var target = copy.GetImageFilePathPattern();
            var sourceFolder = Path.GetDirectoryName(source);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // Copies every file named after the image pattern plus an extension, keeping the
            // extension. Example: pattern ...\a\img and file ...\a\img.jpg give target + ".jpg";
            // existing files are overwritten.
            foreach (var file in Directory.GetFiles(sourceFolder, Path.GetFileName(source) + ".*"))
            {
                File.Copy(file, target + file.Substring(source.Length), true);
            }
            // Saves the exam with its patient, the new scan and the copied image.
            SubmitChange(exam);
        }

        public void ShowNewPatientUi()
        {
            ServiceManager.Instance.GetService<IArchiveService>().ShowView("NewPatientForm", null);
        }

        private static PatientDbContext Open(bool exportDatabase)
        {
            // Both databases are opened read-only here; only loads use this.
            return exportDatabase ? PatientDbContext.ForExportDatabase(true) : new PatientDbContext(true);
        }

        /// <summary>
        /// Marks the exam, its scans and images added or modified as the database holds them.
        /// </summary>
        internal static void Store(PatientDbContext db, ExamInfo exam)
        {
            // One existence query per entity, so saving an exam with 3 scans of 10 images each
            // costs 34 queries.
            db.Entry(exam).State = db.Exams.Any(x => x.ExamId == exam.ExamId) ? EntityState.Modified : EntityState.Added;
            foreach (var scan in exam.ScanInfos)
            {
                db.Entry(scan).State = db.Scans.Any(x => x.ScanId == scan.ScanId) ? EntityState.Modified : EntityState.Added;
                foreach (var image in scan.ClipboardImages)
                {
                    db.Entry(image).State = db.Images.Any(x => x.ImageId == image.ImageId) ? EntityState.Modified : EntityState.Added;
                }
            }
        }

        private IQueryable<PatientInfo> Order(IQueryable<PatientInfo> patients)
        {
            // Builds x => x.SortField and calls Queryable.OrderBy or OrderByDescending with the
            // property's type as key type. Example: SortField LastDate, not ascending, gives
            // patients.OrderByDescending(x => x.LastDate), run in SQL.
            var parameter = Expression.Parameter(typeof(PatientInfo), "x");
            var property = Expression.Property(parameter, _sortCriterion.SortField);
            var keySelector = Expression.Lambda(property, parameter);
            var method = _sortCriterion.IsAscending ? "OrderBy" : "OrderByDescending";
            var call = Expression.Call(typeof(Queryable), method, new[] { typeof(PatientInfo), property.Type }, patients.Expression, Expression.Quote(keySelector));
            return patients.Provider.CreateQuery<PatientInfo>(call);
        }
    }
}
