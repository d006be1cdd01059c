/*
 * Drives the new-patient form: it prepares a patient and exam, checks the input against the stored
 * archive, and then saves or abandons the result. Update must run before the form is used; it
 * either adopts the running exam's unsaved patient, or submits the running exam and starts a blank
 * patient, and then fills a missing id from a daily auto-id counter. Saving goes through
 * OnExecuteSaveAndExit, which may ask about empty input or possible duplicates before
 * SubmitPatient stores the data and OnSubmit hands over to the base class. The counter is held in
 * _autoPatientId, loaded from a file by GetAutoPatientId and written back by OnCloseViewResponsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.Remote.View.ViewModels;
using Alsaren.Modules.RemoteDiagnosis;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using Alsaren.Models.Base;

namespace Alsaren.Modules.ArchiveModule.View.Patient
{
    public class NewPatientFormViewModel :PatientWindowVM
    {

        /// <summary>
        /// Listed before Cancel in InnerCommands, so the base Commands collection exposes it first.
        /// </summary>
        public ButtonCommand SaveAndExit
        {
            get;
            private set;
        }

        /// <summary>
        /// Auto generate patient id.
        /// </summary>
        private AutoPatientId _autoPatientId;

        /// <summary>
        /// Day-scoped counter: Date is a "yyyyMMdd" string and SerialNo is the next number to hand
        /// out for that day.
        /// </summary>
        private class AutoPatientId
        {
            public string Date { get; set; }
            public int SerialNo { get; set; }
        }

        /// <summary>
        /// True once _autoPatientId has been loaded for the current day; GetAutoPatientId clears it
        /// when the day changes so the file is read again.
        /// </summary>
        private bool _isAutoIdUpdated;
        /// <summary>
        /// True when the form edits the running exam's patient instead of a new one; SubmitPatient
        /// and OnSubmit branch on it.
        /// </summary>
        private bool _isPreviousDataAttatched;

        private const string AutoIdFileName = "AutoPatientId";
        /// <summary>
        /// Patient id of the running exam before the update.
        /// </summary>
        private string _previousPatientId;
        /// <summary>
        /// Lists the diagnosis packages that the user can select for a remote work order; it is
        /// only filled when EnableWorkOrder is set.
        /// </summary>
        public PatientPackagesPanelViewModel PatientPackages
        {
            get;
            private set;
        }
        /// <summary>
        /// Relabels the inherited Cancel as "Exit" and registers both buttons in display order.
        /// </summary>
        public NewPatientFormViewModel()
        {
            this.Cancel.Description = "Exit";
            this.SaveAndExit = new ButtonCommand("SaveExit", OnExecuteSaveAndExit) { Description = "SaveExit", IsEnabled = true, Icon = IconEnum.Save };
            InnerCommands.Add(SaveAndExit);
            InnerCommands.Add(this.Cancel);
            this.PatientPackages = new PatientPackagesPanelViewModel();
        }

		/// <summary>
        /// When Exit, quit current patient, create a new patient.
        /// </summary>
        /// <param name="obj"></param>
        protected override void OnCancel(object obj)
        {
            // Only the running patient needs replacing; a form that shows any other patient just
            // closes.
            var examService = ServiceManager.Instance.GetService<IRunningExam>();
            if(examService.CurrentPatient == Patient)
            {
                // The running patient is only replaced here when it was never saved. Swapping out
                // a saved patient here would detach real data, so that case only closes the form.
                if (!Patient.IsDefault) { base.OnCancel(obj); return; }
                // Keeps the same key and creation time but drops every entered field, so the
                // running exam continues under an empty default patient.
                examService.CurrentPatient = new PatientInfo(Patient.Pkey)
                {
                    CreateTime = this.Patient.CreateTime,
                    IsDefault = true,
                };
                // Deep-copies each exam, with its scans and clipboard images, onto the replacement
                // patient so that acquired images stay attached.
                foreach (ExamInfo exam in Patient.ExamInfos)
                {
                    var newExam = exam.Clone(examService.CurrentPatient);
                    newExam.IsDefault = true;
                    foreach (ScanInfo scan in exam.ScanInfos)
                    {
                        var newScan = scan.Clone(newExam);
                        foreach (var image in scan.ClipboardImages)
                        {
                            image.Clone(newScan);
                        }
                    }
                    // The running exam pointer must move to its clone, or it would still reference
                    // an exam of the discarded patient.
                    if (examService.CurrentExam == exam)
                    {
                        examService.CurrentExam = newExam;
                    }
                }
            }

            base.OnCancel(obj);
        }

        /// <summary>
        /// Update patient data.
        /// </summary>
        /// <param name="attatchExistingExam"></param>
        public void Update(bool attatchExistingExam)
        {
            if (ServiceManager.Instance == null) return;//Used for just in VS design time.

            // Package list is requested up front so it is ready before the user saves.
            if (this.EnableWorkOrder)
            {
                PatientPackages.RequestDiagnosisPackage();
            }

            // A caller can force attaching; otherwise HandleUnsavedExam decides whether the
            // running unsaved exam is kept.
            this._isPreviousDataAttatched = attatchExistingExam;

            var patientInfoManager = ServiceManager.Instance.GetService<IPatientManager>();
            if (!this._isPreviousDataAttatched)
            {
                this._isPreviousDataAttatched = patientInfoManager.HandleUnsavedExam(false, false);
            }

            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            // Remembered so OnSubmit can tell whether a patient was active before this form
            // replaced it.
            this._previousPatientId = runningExam.CurrentPatient == null ? string.Empty : runningExam.CurrentPatient.PatientId;

            if (this._isPreviousDataAttatched)
            {
                this.Patient = runningExam.CurrentPatient;
                // Species is taken from the application of the most recent scan; with no scans it
                // is left as it is.
                var lastScan = runningExam.CurrentExam.ScanInfos.LastOrDefault();
                if (lastScan != null)
                {
                    Patient.Species = lastScan.ApplicationInfo.GetSpecies();
                }
                this.Exam = runningExam.CurrentExam;
            }
            else
            {
                //Save current exam data.
                if (runningExam.CurrentExam != null)
                {
                    patientInfoManager.SubmitChange(runningExam.CurrentExam, false);
                }
                // Starts a fresh patient with a new key and an empty exam, after the previous exam
                // has been saved just above.
                this.Patient = new PatientInfo(Guid.NewGuid());
                this.Exam = new ExamInfo(this.Patient, null);
                IExtraRunningExam extraRunningExam = ServiceManager.Instance.GetService<IExtraRunningExam>();
                if (extraRunningExam != null)
                {
                    var parameter = extraRunningExam.GetParameter(ExtraPatientInfoKeyEnum.PatientId);
                    var parameterString = parameter as PatientParameterString;
                    if (parameterString != null)
                    {
                        // A patient id from the extra running exam is used only if it was scanned
                        // less than 3 seconds ago; an older value is ignored.
                        if (DateTime.Now < extraRunningExam.ScannedTime.AddSeconds(3))
                        {
                            this.Patient.PatientId = parameterString.Value;
                        }
                    }
                }
            }
            // Any path that leaves the id empty falls back to the next free auto id for today.
            if (string.IsNullOrEmpty(this.Patient.PatientId))
            {
                this.Patient.PatientId = this.GetAutoPatientId();
            }
            // Editing is allowed only for an open record whose scene mode matches this product's;
            // attached closed records stay read-only.
            this.CanEditPatient = this.Patient != null && !this.Patient.IsClosed && this.Patient.SceneMode == this.SceneMode;
            this.CanEditExam = this.Exam != null && !this.Exam.IsClosed && this.Exam.Patient != null && this.Exam.Patient.SceneMode == this.SceneMode ;
            this.CanShowExam = this.Exam != null;

            // Pre-fills physicians and operator with the values that were stored when the previous
            // form was saved.
            ReadPreviousOperator(this.Exam);
        }

        public override void OnActive()
        {

            base.OnActive();

        }
        public override void OnDeActive()
        {
            base.OnDeActive();
            // Leaving the form closes any pending work order request, whether or not a package was
            // chosen.
            IRemoteDiagnosisService remoteDiagnosis = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
            if (remoteDiagnosis != null)
            {
                remoteDiagnosis.CloseWorkOrderRequest();
            }
        }
       

        /// <summary>
        /// Patient.PatientId can't be null or empty string.
        /// </summary>
        private void SubmitPatient()
        {
            // When the saved id is the current auto id, the serial advances so the next auto id
            // differs; hand-typed ids leave the counter alone.
            if (this.Patient.PatientId == this.FormatAutoPatientId())
            {
                this._autoPatientId.SerialNo += 1;
            }
            // Clearing IsDefault marks both records as real data, which OnCancel then no longer
            // replaces.
            this.Patient.IsDefault = false;
            this.Exam.IsDefault = false;
            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            // Only an attached patient already exists in storage and needs an explicit update; a
            // new patient is stored through SubmitChange below.
            if (this._isPreviousDataAttatched)
            {
                patientManager.UpdatePatientInfo(this.Patient, false, "");
            }
            if (this.EnableWorkOrder)
            {

                // Only the package ids the user ticked go into the work order.
                List<string> packageIds = new List<string>(PatientPackages.DiagnosisPackages.Where(m => m.IsSelected).Select(x => x.Id));
                string dis = null;
                var remoteDiagnosis = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
                if (remoteDiagnosis != null)
                {
                    dis = remoteDiagnosis.CreateWorkOrder(packageIds, Patient);
                }
                if (!string.IsNullOrEmpty(dis))
                {
                    // The returned work order id is appended as an Info element under the
                    // ExtraInfo root of the exam's XML.
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(this.Exam.ExtraInfo)))
                    {
                        var doc = System.Xml.Linq.XDocument.Load(reader, System.Xml.Linq.LoadOptions.PreserveWhitespace);
                        var ele = doc.Element("ExtraInfo");
                        if (ele != null)
                        {
                            ele.Add(new System.Xml.Linq.XElement("Info", new System.Xml.Linq.XAttribute("name", "WorkOrderId"), new System.Xml.Linq.XAttribute("value", dis)));
                            // Only the ExtraInfo element is written back, not the whole parsed
                            // document.
                            Exam.ExtraInfo = ele.ToString();
                        }
                    }
                }
                else
                {
                    // A null or empty id from the service is logged, and the exam is still saved
                    // without a work order.
                    Logger.WriteLineError("Create work order failed");
                }
            }
            
            // Runs on every save path, with or without a work order.
            patientManager.SubmitChange(this.Exam, true);
        }

        private void OnExecuteSaveAndExit(object e)
        {
            // True when there is no patient or all five identity fields are empty.
            var isNewPatientEmpty = this.CheckSaveWithoutInput();
            if (isNewPatientEmpty)
            {
                var choice = ShowNoInputMessageBox();
                if (choice != null)
                {
                    // The "Back" choice and a dismissed box fall through and leave the form open.
                    if (choice.Value == "Exit")
                    {
                        this.Cancel.Execute(null);
                    }
                    else if (choice.Value == "NewPatient")
                    {
                        // An empty form gets an auto id before saving, so a stored patient always
                        // has an id.
                        this.Patient.PatientId = GetAutoPatientId();
                        SubmitPatient();
                        this.Submit.Execute(null);
                    }
                    //Back
                }
            }
            else
            {
                var saveNormal = true;
                // The duplicate check runs only when the id or a name part has been entered; a
                // form with only SecondId filled skips it.
                if (!string.IsNullOrEmpty(this.Patient.PatientId) || !string.IsNullOrEmpty(this.Patient.FamilyName) || !string.IsNullOrEmpty(this.Patient.MiddleName) || !string.IsNullOrEmpty(this.Patient.FirstName))
                {
                    using (var dbContext = new PatientDbContext(true))
                    {
                        bool anyMatched;
                        using (new AuditTrial(string.Format(@"New Patient:Query has same id patient when saving.")))
                        {
                            // One boolean query is enough to decide whether to ask; the matching
                            // rows are fetched later, and only if the user wants to see them.
                            anyMatched = dbContext.Patients.AsQueryable().Any(IsPatientMatchExpression());
                        }
                        if (anyMatched)
                        {
                            var choice = ShowPatientMayExistMessageBox();
                            // "Yes" opens the archive window filtered to the matches instead of
                            // saving; "No" keeps saveNormal true and saves anyway.
                            if (choice != null && choice.Value == "Yes")
                            {
                                saveNormal = false;
                                var uiMan = ServiceManager.Instance.GetService<IUiService>();
                                var archiveWindow = uiMan.CreateWindow("ArchiveWindow", Patient);
                                var archiveWindowHost = (ArchiveWindowHost)archiveWindow.ViewModel;
                                var matchPatientVM = archiveWindowHost.LocalArchivePanel.SearchPanelViewModel;
                                if (matchPatientVM != null)
                                {
                                    matchPatientVM.FindAllMatchedPatients(this.IsPatientMatchExpression());
                                }
                                uiMan.ShowUi(archiveWindow);
                            }
                            else if (choice == null || choice.Value == "Back")
                            {
                                // Dismissing the box counts as "Back": nothing is saved and the
                                // form stays open.
                                saveNormal = false;
                            }
                        }
                    }
                }
                if (saveNormal)
                {
                    SubmitPatient();
                    this.Submit.Execute(null);
                }
            }
            // Runs on every path, including Back and Exit, so the next form reuses whatever
            // operator fields are currently entered.
            SetPreviousOperator(Exam);
        }


        protected override void OnSubmit(object obj)
        {
            // True when a new patient replaces a running patient that had an id, so presets and
            // layout are reset around the handover.
            var isDisplayWait = !_isPreviousDataAttatched && !String.IsNullOrEmpty(_previousPatientId);
            if (isDisplayWait)
            {
                var probeService = ServiceManager.Instance.GetService<IProbeService>();
                // Presets are reset before the base submit, and the display goes back to a single
                // image after it.
                probeService.ResetApplicationPreset();
            }


            base.OnSubmit(obj);
            if (isDisplayWait)
            {
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                probeManager.ScanImage.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Single, ReferenceAreaEnum.None, false, false);
            }

        }

        private System.Linq.Expressions.Expression<Func<PatientInfo, bool>> IsPatientMatchExpression()
        {
            // With no name parts at all, only the id is compared; otherwise three null names would
            // match every nameless record.
            if (this.Patient.FamilyName == null && this.Patient.MiddleName == null && this.Patient.FirstName == null)
            {
                return (patient => patient.PatientId == this.Patient.PatientId);
            }

            // Matches on the same id, or on all three name parts being equal, where a null part
            // matches only a stored null; empty strings count as values here.
            return (patient => patient.PatientId == this.Patient.PatientId ||
                          (patient.FamilyName == this.Patient.FamilyName || (patient.FamilyName == null && this.Patient.FamilyName == null)) &&
                          (patient.MiddleName == this.Patient.MiddleName || (patient.MiddleName == null && this.Patient.MiddleName == null)) &&
                          (patient.FirstName == this.Patient.FirstName || (patient.FirstName == null && this.Patient.FirstName == null))) ;
        }

        public override void OnCloseViewResponsed()
        {
            base.OnCloseViewResponsed();
            // The counter is written only if this form generated or loaded an id.
            if (this._autoPatientId != null)
            {
                try
                {
                    string fileName = System.IO.Path.Combine(ServiceManager.UserDefinedPath, AutoIdFileName);
                    // FileMode.Create truncates the file, so it always holds a single
                    // "date,serial" line; WriteThrough pushes the write past the OS cache.
                    using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite, 1024 * 64, System.IO.FileOptions.WriteThrough))
                    {
                        using (var writer = new System.IO.StreamWriter(stream))
                        {
                            writer.WriteLine("{0},{1}", _autoPatientId.Date, _autoPatientId.SerialNo);

                        }
                    }

                }
                catch (Exception ex)
                {
                    // A failed write is logged only; the next form then reads an older serial, and
                    // the database check in GetAutoPatientId skips ids that are taken.
                    Logger.WriteLineError("Failed to save patient id, details:{0}.", ex);
                }
            }
        }

        private string GetAutoPatientId()
        {
            // A counter loaded on an earlier day is discarded so that the serial restarts for
            // today.
            if (this._isAutoIdUpdated && DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) != this._autoPatientId.Date)
            {
                this._isAutoIdUpdated = false;
            }
            if (!this._isAutoIdUpdated)
            {
                // Starts today at 0; the stored serial replaces it only if the file was written
                // today, so a file from another day gives serial 0.
                this._autoPatientId = new AutoPatientId
                {
                    Date = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
                    SerialNo = 0
                };
                //Read the last patient id, keep the serial no and increase it.
                var fileName = System.IO.Path.Combine(ServiceManager.UserDefinedPath, AutoIdFileName);
                if (System.IO.File.Exists(fileName))
                {
                    try
                    {
                        using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open))
                        {
                            using (var reader = new System.IO.StreamReader(stream))
                            {
                                string content = reader.ReadLine();
                                if (!string.IsNullOrWhiteSpace(content))
                                {
                                    var strs = content.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (strs.Length == 2)
                                    {
                                        var autoPatientId = new AutoPatientId
                                        {
                                            Date = strs[0],
                                            SerialNo = int.Parse(strs[1])
                                        };
                                        // Only a file line with exactly two fields whose date is
                                        // today is used; other content, or a parse error caught
                                        // below, leaves serial 0.
                                        if (autoPatientId.Date == this._autoPatientId.Date)
                                        {
                                            this._autoPatientId.SerialNo = autoPatientId.SerialNo;
                                        }
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("{0}", ex);
                    }

                }
            }
            // Marks the counter as loaded, so further calls today skip the file and count on from
            // memory.
            this._isAutoIdUpdated = true;
            var idCandicate = this.FormatAutoPatientId();
            List<string> idList = new List<string>();
            IQueryable<PatientInfo> allPatient;
            bool idOccupied;
            using (var dbContext = new PatientDbContext(true))
            {
                allPatient = dbContext.Patients.AsQueryable();
                // The list of existing ids is fetched only when the first candidate is already
                // taken.
                idOccupied = allPatient.Any(x => x.PatientId == idCandicate);
                if (idOccupied)
                {
                    // Fetches every stored id containing today's date string, with or without a
                    // prefix, to walk past the taken serials.
                    idList = allPatient.Where(x => x.PatientId.Contains(this._autoPatientId.Date))
                        .Select(x => x.PatientId).ToList();
                }
            }
            // Example: serial 3 with ids ending 003 and 004 in the list gives 005; each hit is
            // removed, so the list shrinks and the loop ends.
            while (idList.Count > 0)
            {
                var indexOf = idList.FindIndex(x => x == idCandicate);
                if (indexOf != -1)
                {
                    this._autoPatientId.SerialNo += 1;
                    idList.RemoveAt(indexOf);
                    idCandicate = this.FormatAutoPatientId();
                }
                else
                {
                    break;
                }
            }
            return idCandicate;
        }

        private string FormatAutoPatientId()
        {
            //"yyyyMMdd" + serialNo, with the optional prefix in front.
            if (this._autoPatientId == null)
            {
                return string.Empty;
            }
            // "####000" pads to at least three digits: serial 7 gives "007", and serial 1234 gives
            // "1234".
            var id = this._autoPatientId.Date + this._autoPatientId.SerialNo.ToString("####000", CultureInfo.InvariantCulture);
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // A configured prefix goes in front of the date, so the saved id, the comparison in
            // SubmitPatient and the database probe all use the same form.
            var prefix = systemSettingManager.Parameters["PatientIdPrefix"].GetAsString();
            if (!string.IsNullOrEmpty(prefix))
            {
                id = prefix + id;
            }
            return id;
        }

        private bool CheckSaveWithoutInput()
        {
            // A missing patient counts as empty input.
            var result = true;
            if(Patient != null)
            {
                result = string.IsNullOrEmpty(Patient.PatientId);
                result = result && String.IsNullOrEmpty(Patient.SecondId);
                result = result && string.IsNullOrEmpty(Patient.FamilyName);
                result = result && string.IsNullOrEmpty(Patient.FirstName);
                result = result && string.IsNullOrEmpty(Patient.MiddleName);
            }
            return result;
        }

        private static SelectionItem ShowNoInputMessageBox()
        {
            var ms = ServiceManager.Instance.GetService<IMessageBoxService>();
            // The item names "Exit", "NewPatient" and "Back" are the values that
            // OnExecuteSaveAndExit compares against.
            var items = new List<SelectionItem>()
                {
                    new SelectionItem("Exit"){Description = "ExitWithoutNewPatient"},
                    new SelectionItem("NewPatient"){Description = "NewPatientWithAutoId"},
                    new SelectionItem("Back"){Description = "GoBackNewPatient"}
                };
            var choice = new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel<SelectionItem>("MultiChoice") { Columns = 1, Rows = items.Count };
            choice.UpdateItems(items.ToArray());

            // Returns the chosen item; callers treat null as a dismissed box.
            var messageResult = ms.ShowMultiChoiceMessageBox("Warning", "NotInputInfo", choice, false);
            return messageResult;
        }

        private static SelectionItem ShowPatientMayExistMessageBox()
        {
            var ms = ServiceManager.Instance.GetService<IMessageBoxService>();
            // "Yes", "No" and "Back" are the values that OnExecuteSaveAndExit compares against.
            var items = new List<SelectionItem>()
                {
                    new SelectionItem("Yes"){Description = "ViewMatchedExists"},
                    new SelectionItem("No"){Description = "CreateNew"},
                    new SelectionItem("Back"){Description = "GoBackNewPatient"}
                };
            var choice = new Alsaren.Infrastructure.ViewModels.RedefineViewModels.ChoicesViewModel<SelectionItem>("MultiChoice") { Columns = 1, Rows = items.Count };
            choice.UpdateItems(items.ToArray());
            var messageResult = ms.ShowMultiChoiceMessageBox("Question", "PatientMayAlreadyExistWhileCreating", choice, false);
            return messageResult;
        }
    }
}
