/*
 * Builds the touch panel's fixed set of nine main-panel button commands. Each command pairs a
 * string id with a handler and is stored in a NamedList, which the typed properties and the string
 * indexer read by id. Handlers resolve their services from ServiceManager only when pressed;
 * IProbeService is also queried during construction. New patient, archive and end exam share one
 * guard that refuses to run while non-replayable clip images exist and storage is not
 * asynchronous. Availability is fixed once at construction from the SQL readiness flag and the
 * probe-application setting.
 */
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Services.SystemServices;


namespace Alsaren.Modules.TouchPanelModule
{
    /// <summary>
    ///     主面板操作命令集
    /// </summary>
    public class UniversalCommands : NotificationObject
    {
        #region Properties

        /// <summary>
        /// Reads the command stored under the id "Archive"; the property name and the id differ, so
        /// lookups by string must use the id.
        /// </summary>
        public ButtonCommand Archieve
        {
            get { return Items["Archive"]; }
        }

        public ButtonCommand BodyPattern
        {
            get { return Items["BodyPattern"]; }
        }

        public ButtonCommand Comments
        {
            get { return Items["Comments"]; }
        }

        public ButtonCommand EndExam
        {
            get { return Items["EndExam"]; }
        }

        public ButtonCommand Measure
        {
            get { return Items["Measure"]; }
        }

        public ButtonCommand NewPatient
        {
            get { return Items["NewPatient"]; }
        }

        /// <summary>
        /// Backed by the id "ProbApp", not by the property name.
        /// </summary>
        public ButtonCommand ProbAndApp
        {
            get { return Items["ProbApp"]; }
        }

        public ButtonCommand SysSetting
        {
            get { return Items["SysSetting"]; }
        }

        public ButtonCommand Report
        {
            get { return Items["Report"]; }
        }


        /// <summary>
        /// Filled once by GenerateUniversalCommands; the named properties and the indexer all look
        /// commands up here by their string id.
        /// </summary>
        internal Infrastructure.Collections.NamedList<ButtonCommand> Items { get; private set; }

        /// <summary>
        /// Generic lookup by command id, e.g. this["EndExam"] returns the same instance as the
        /// EndExam property.
        /// </summary>
        public ButtonCommand this[string commandId]
        {
            get { return Items[commandId]; }
        }

        #endregion

        #region Constructions

        public UniversalCommands(TouchPanelViewModels touchPanelVM = null)
        {
            GenerateUniversalCommands(touchPanelVM);
        }

        #endregion


        #region

        /// <summary>
        /// Creates every command, adds it to Items, then applies the availability rules. The ids
        /// passed to ButtonCommand are the keys the properties above rely on, so renaming one
        /// breaks the matching property.
        /// </summary>
        private void GenerateUniversalCommands(TouchPanelViewModels touchPanelVM = null)
        {
            Items = new Infrastructure.Collections.NamedList<ButtonCommand>();

            var newPatient = new ButtonCommand("NewPatient", OnNewPatientExecuted) {Icon = IconEnum.NewPatient};

            var archive = new ButtonCommand("Archive", OnArchieveExecuted) {Icon = IconEnum.Archive};
            var comments = new ButtonCommand("Comments", OnCommentsExecuted) {Icon = IconEnum.Comments};

            // Visibility is copied from the probe service when the panel is built; a later change
            // to ShowProbeApplication is not picked up here.
            var probApp = new ButtonCommand("ProbApp", OnProbAppExecuted)
            {
                Icon = IconEnum.ProbApp,
                IsVisible = ServiceManager.Instance.GetService<IProbeService>().ShowProbeApplication
            };

            var measure = new ButtonCommand("Measure", OnMeasureExecuted) {Icon = IconEnum.Measure};
            var sysSetting = new ButtonCommand("SysSetting", OnSysSettingExecuted) { Description = "SysSetting", Icon = IconEnum.SysSetting };
            var bodyPattern = new ButtonCommand("BodyPattern", OnBodyPatternExecuted) {Icon = IconEnum.BodyPattern};
            var endExam = new ButtonCommand("EndExam", OnEndExamExecuted) {Icon = IconEnum.EndExam};

            var report = new ButtonCommand("Report", OnReportExecuted) {Icon = IconEnum.Report};

            Items.Add(newPatient);
            Items.Add(archive);

            Items.Add(comments);
            Items.Add(probApp);

            Items.Add(measure);
            Items.Add(sysSetting);
            Items.Add(bodyPattern);

            Items.Add(endExam);

            Items.Add(report);

            // Without a ready SQL Server store, NewPatient, Archive, EndExam and Report are
            // disabled; nothing in this class enables them again.
            if (!ArchiveModule.ArchiveServiceImpl.IsSqlServerReady)
            {
                newPatient.IsEnabled =
                    archive.IsEnabled =
                    endExam.IsEnabled =
                    report.IsEnabled = false;
            }
            // Measure is hidden in every case, whatever the SQL state.
            measure.IsVisible = false;
        }

        private void OnNewPatientExecuted(object parameters)
        {
            // When storage is not asynchronous, any clip image with CanReplay false blocks the
            // action. The translated WaitForClipImageFinish text is shown if a status display
            // service exists, and the method returns without opening the new-patient UI.
            if (ServiceManager.IsAsyncStorageSupport == false)
            {
                var svc = ServiceManager.Instance.GetService<Modules.ClipboardModule.IClipboardService>();
                if (svc.ClipImages.Any(x => !x.CanReplay))
                {
                    var ci = ServiceManager.Instance.GetService<Infrastructure.Interfaces.IStatusInfoDisplay>();
                    if (ci != null)
                        ci.StatusText = Infrastructure.Utilities.TranslateHelper.Translate("WaitForClipImageFinish");
                    return;
                }
            }
            var tmpSvc = ServiceManager.Instance.GetService<ArchiveModule.IPatientManager>();
            tmpSvc.ShowNewPatientUi();
        }

        private void OnArchieveExecuted(object parameters)
        {
            // Same clip-image guard as OnNewPatientExecuted; on a block the archive window is not
            // opened.
            if (ServiceManager.IsAsyncStorageSupport == false)
            {
                var svc = ServiceManager.Instance.GetService<Modules.ClipboardModule.IClipboardService>();
                if (svc.ClipImages.Any(x => !x.CanReplay))
                {
                    var ci = ServiceManager.Instance.GetService<Infrastructure.Interfaces.IStatusInfoDisplay>();
                    if (ci != null)
                        ci.StatusText = Infrastructure.Utilities.TranslateHelper.Translate("WaitForClipImageFinish");
                    return;
                }
            }
            var tmpSvc1 = ServiceManager.Instance.GetService<ArchiveModule.IArchiveService>();
            // Opens the view named "ArchiveWindow" with no arguments.
            tmpSvc1.ShowView("ArchiveWindow", null);
        }

        private void OnCommentsExecuted(object parameters)
        {
            var commentMngr = ServiceManager.Instance.GetService<CommentModule.ICommentManager>();

            commentMngr.DoComment();
        }

        private void OnProbAppExecuted(object parameters)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeService>();

            probeManager.ChooseProbeAndApp();
        }

        private void OnMeasureExecuted(object parameters)
        {
            var measureMngr =
                ServiceManager.Instance.GetService<MeasureModule.IMeasureService>();

            // Measurement is started only by raising this flag on the measure service.
            measureMngr.IsMeasureRunning = true;
        }

        private void OnSysSettingExecuted(object parameters)
        {
            //Freeze us when we are entering system setting at present;
            ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.Freezed = true;
            var service = ServiceManager.Instance.GetService<ISystemSettingManager>();

            service.ShowSystemSettingWindow();
        }

        private void OnBodyPatternExecuted(object parameters)
        {
            var service = ServiceManager.Instance.GetService<BodyPatternModule.IBodyPatternService>();
            // Same pattern as Measure: the body-pattern service's IsRunning flag is set to true.
            service.IsRunning = true;
        }
        private void OnEndExamExecuted(object parameters)
        {
            // Same clip-image guard as the other exam commands; when it blocks, the exam is left
            // open.
            if (ServiceManager.IsAsyncStorageSupport == false)
            {
                var clipboaadArchive = ServiceManager.Instance.GetService<Modules.ClipboardModule.IClipboardService>();
                if (clipboaadArchive.ClipImages.Any(x => !x.CanReplay))
                {
                    var ci = ServiceManager.Instance.GetService<Infrastructure.Interfaces.IStatusInfoDisplay>();
                    if (ci != null)
                        ci.StatusText = Infrastructure.Utilities.TranslateHelper.Translate("WaitForClipImageFinish");
                    return;
                }
            }
            var runningExam =
                ServiceManager.Instance.GetService<ExamInfoModule.IRunningExam>();

            var imgMgr =
                ServiceManager.Instance.GetService<ArchiveModule.IPatientManager>();

            // With a current exam, the patient manager ends that exam; with none, only the running
            // exam's current patient is cleared.
            if (runningExam.CurrentExam != null)
            {
                imgMgr.EndExam(runningExam.CurrentExam);
            }
            else
            {
                runningExam.CurrentPatient = null;
            }
        }

        private void OnReportExecuted(object obj)
        {
            var runningExam =
                ServiceManager.Instance.GetService<ExamInfoModule.IRunningExam>();


            // The report needs an exam, so with no IRunningExam service or no current exam the
            // command does nothing and the live image is left unfrozen.
            if (runningExam != null && runningExam.CurrentExam != null)
            {
                //Freeze us when entering report UI;
                ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.Freezed = true;

                var service = ServiceManager.Instance.GetService<ArchiveModule.IArchiveService>();
                // The report window receives the current exam wrapped in ShowReportArgs.
                service.ShowView("ReportWindow", new ArchiveModule.CustomEventArgs.ShowReportArgs(runningExam.CurrentExam));
            }
        }

        #endregion
    }
}
