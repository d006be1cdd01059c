using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Alsaren.DataManager.Threads;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam.ReadId;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;
using Alsaren.vCloud.Common.EntityInterfaces;
using Alsaren.vCloud.SDK;
using Alsaren.vCloud.SDK.Lorvizo.Entities;
using Alsaren.vCloud.SDK.Lorvizo.SDKResults;
using Alsaren.vCloud.SDK.Lorvizo.Terminal;
using Dicom.Imaging;

using System.Windows.Media.Imaging;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.vCloud.Initializer.Windows;
using PatientInfo = Alsaren.Modules.ExamInfoModule.PatientInfo;


namespace Alsaren.Modules.RemoteDiagnosis
{
    /// <summary>
    /// Implements the remote diagnosis service; the constructor prepares the SDK and collections,
    /// and PostInitialize resolves the other services and applies the saved settings.
    /// </summary>
    public class RdService : IRemoteDiagnosisService, IPostInitialize
    {
        /// <summary>
        /// Runtime test parameters, added to the system settings in PostInitialize and read by Test
        /// when isManualCheck is false; the port is stored as text and parsed later, so non-numeric
        /// text yields port 0.
        /// </summary>
        private readonly StringParameter _hostTestParameter = RuntimeParameters.CreateStringParameter("RdHostTest", string.Empty);
        private readonly StringParameter _portTestParameter = RuntimeParameters.CreateStringParameter("RdPortTest", string.Empty);
        private readonly StringParameter _accountTestParameter = RuntimeParameters.CreateStringParameter("RdAccountTest", string.Empty);
        private readonly StringParameter _passwordTestParameter = RuntimeParameters.CreateStringParameter("RdPasswordTest", string.Empty);
        /// <summary>
        /// Setting this parameter to true runs a connection test, and a failed test writes it back
        /// to false.
        /// </summary>
        private readonly BoolParameter _enableTestParameter = RuntimeParameters.CreateBoolParameter("RdEnableTest", false);
        /// <summary>
        /// Stop sets this to end the upload loop; the loop also waits on it as its one-second poll
        /// interval and its five-second back-off, so a Stop cuts either wait short.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);
        /// <summary>
        /// The upload thread sets this when its loop exits, and Stop waits up to two seconds for it
        /// before aborting the thread.
        /// </summary>
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Tracks each queued .rd path through Waiting, Uploading, Done and Fail, and FailAll marks
        /// every pending path as failed at once.
        /// </summary>
        private readonly RdUploadStatusManager _uploadStatusManager = new RdUploadStatusManager();
        /// <summary>
        /// Holds one RdUploader per exam id, so later files of the same exam reuse the uploader and
        /// its terminal record instead of creating new ones.
        /// </summary>
        private readonly RdUploaderManager _uploaderManager = new RdUploaderManager();
        /// <summary>
        /// Nesting count of live SetConnectionLocker objects; while it is above zero, parameter
        /// changes do not reconnect, and the dispose that brings it back to zero runs
        /// UpdateConnection once.
        /// </summary>
        private int _setConnectionLockLevel;
        /// <summary>
        /// Connection values last applied by SetConnection; CreateTerminal reads them each time it
        /// has to reconnect.
        /// </summary>
        private string _host;
        private int _port;
        private string _account;
        private string _password;
        /// <summary>
        /// Resolved in PostInitialize and null before it, so Test(true) and UpdateConnection depend
        /// on PostInitialize having run.
        /// </summary>
        private ISystemSettingManager _systemSettingService;
        /// <summary>
        /// Only checked for null, to decide whether empty credentials get the fixed fallback values
        /// in UpdateConnection.
        /// </summary>
        private ILicenseManager _productManager;
        private bool _enable;
        /// <summary>
        /// Kept in step with IRunningExam; ExecuteWorkOrder refuses to start while it is null, and
        /// its thread reads the work order id from this exam's ExtraInfo.
        /// </summary>
        private ExamInfo _currentExam;
        /// <summary>
        /// Shared session used by the upload loop and by InitializeSdk; whoever finds it null or
        /// disconnected creates a new one, and ReleaseTerminal disposes it and sets it to null.
        /// </summary>
        private SDKTerminal _terminal;
        private Thread _uploadThread;
        /// <summary>
        /// The setter acts only on a real change. Turning on enables the status manager and then
        /// starts the thread; turning off stops the thread first, so the FailAll inside Stop is
        /// issued before the manager is disabled.
        /// </summary>
        public bool Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                if (_enable != value)
                {
                    _enable = value;
                    if (_enable)
                    {
                        _uploadStatusManager.Enable = true;
                        Start();
                    }
                    else
                    {
                        Stop();
                        _uploadStatusManager.Enable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Queue root, taken from the PathManager/UploadRepository resource with the given
        /// fallback, plus a RemoteDiagnosis subfolder.
        /// </summary>
        private static readonly string UploadFolder = Path.Combine(
            ResourceManager.GetValue<string>("PathManager", "UploadRepository", @"d:\UploadRepository"), "RemoteDiagnosis");
        /// <summary>
        /// SaveToUploadingFolder writes into per-day subfolders here, and RdUpload lists only those
        /// subfolders and only their top level, so a .rd file placed directly in this folder is
        /// never picked up.
        /// </summary>
        private static readonly string UploadingFolder = Path.Combine(UploadFolder, "Uploading");

        #region UploadRd
        /// <summary>
        /// Calls Stop first, so at most one upload thread runs and any old terminal is dropped;
        /// both events are reset afterwards because Stop leaves them set.
        /// </summary>
        private void Start()
        {
            Stop();
            _waitEvent.Reset();
            _stopEvent.Reset();
            // Starts RdUpload on a new thread at lowest priority and keeps the handle so Stop can
            // wait for it or abort it.
            _uploadThread = ThreadManager.Create("RdUploadThread", RdUpload, null, ThreadPriority.Lowest);
        }

        /// <summary>
        /// Disables the uploaders and releases the terminal, signals the loop, then waits up to
        /// 2000 ms for the thread to confirm its exit and aborts it on timeout. With no thread
        /// running, it skips the wait and only resets state and fails pending statuses.
        /// </summary>
        private void Stop()
        {
            _uploaderManager.DisableAllUploaders();
            ReleaseTerminal();
            // The loop checks this event between passes, so a pass that is already running
            // finishes or fails before the thread notices the signal.
            _waitEvent.Set();
            if (_uploadThread != null)
            {
                // Because the signal is only seen between passes, a long upload can outlast the
                // two seconds, and then the thread is aborted.
                if (!_stopEvent.WaitOne(2000))
                {
                    try
                    {
                        _uploadThread.Abort();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Error when stop upload thread: {0}", ex.Message);
                    }
                }
            }
            // The handle is cleared and the event set on every path, so a following Start sees no
            // running thread.
            _uploadThread = null;
            _stopEvent.Set();

            Logger.ForceWriteLine("Releasing UploadBuffer by stop...");
            // Files that were Waiting or Uploading are shown as failed; the queued files on disk
            // are not touched here.
            _uploadStatusManager.FailAll();
        }

        /// <summary>
        /// Upload thread body. Every second until Stop signals, it walks each day folder, lists its
        /// .rd files oldest first, marks them Waiting, makes sure a connected terminal exists, then
        /// uploads each file with its sidecars. An exception anywhere in a pass fails every pending
        /// status, and the loop tries again on the next tick. It returns 0 after signalling
        /// _stopEvent.
        /// </summary>
        private uint RdUpload(object obj)
        {
            // WaitOne returns false on a 1000 ms timeout, which runs a pass, and true once Stop
            // sets the event, which ends the loop.
            while (!_waitEvent.WaitOne(1000))
            {
                try
                {
                    // Creating the folder on demand keeps GetDirectories from throwing on the
                    // first pass or after the folder is removed.
                    if (!Directory.Exists(UploadingFolder))
                    {
                        Directory.CreateDirectory(UploadingFolder);
                    }
                    var dirs = Directory.GetDirectories(UploadingFolder);
                    foreach (var dir in dirs)
                    {
                        var dirInfo = new DirectoryInfo(dir);
                        // Sorting by creation time uploads, for example, a file created at 10:00
                        // before one created at 10:05 within the same day folder; the folders
                        // themselves are taken in the order GetDirectories returns them.
                        var files = dirInfo.GetFiles("*.rd", SearchOption.TopDirectoryOnly)
                            .OrderBy(x => x.CreationTime).Select(x => x.FullName).ToArray();
                        // An empty day folder is skipped before any connection attempt, so an idle
                        // queue never opens a session.
                        if (files.Length == 0)
                        {
                            continue;
                        }

                        //Show processing status as soon as possible
                        foreach (var srcFile in files)
                        {
                            // Every file in the folder is shown as Waiting before the connection
                            // attempt, which can take a while.
                            _uploadStatusManager.Waiting(srcFile);
                        }

                        // A terminal is only rebuilt when missing or disconnected; the stale one
                        // is disposed first so its session is not left open.
                        if (_terminal == null || !_terminal.Connected)
                        {
                            ReleaseTerminal();
                            _terminal = CreateTerminal();
                        }
                        // If connecting failed, all uploaders are disabled, all pending statuses
                        // are failed, and the thread pauses up to five seconds (less if Stop
                        // signals). The continue then moves to the next day folder, which tries to
                        // connect again.
                        if (_terminal == null || !_terminal.Connected)
                        {
                            //app may still upload file even disable upload thread
                            //so we need mark uploading(waiting) files as failed
                            _uploaderManager.DisableAllUploaders();
                            _uploadStatusManager.FailAll();
                            _waitEvent.WaitOne(5000);
                            continue;
                        }

                        foreach (var srcFile in files)
                        {
                            // The sidecar names are the .rd path plus .xml and .png, matching what
                            // SaveToUploadingFolder writes.
                            var infoFile = srcFile + ".xml";
                            var thumbnail = srcFile + ".png";
                            // A file missing either sidecar is marked failed and skipped but stays
                            // in the folder; SaveToUploadingFolder writes no .xml when the clip
                            // image has no ScanInfo, so such files always land here.
                            if (!File.Exists(srcFile) || !File.Exists(infoFile) || !File.Exists(thumbnail))
                            {
                                Logger.WriteLineError("Missing rd related files.");
                                _uploadStatusManager.Fail(srcFile);
                                continue;
                            }

                            RdUploader uploader = null;
                            // A null result means the info file could not be read into an
                            // UploadInfo, and the file is failed rather than uploaded without
                            // metadata.
                            var uploadInfo = RdUploadInfoUtility.Load(infoFile);
                            if (uploadInfo == null)
                            {
                                Logger.WriteLineError("Can not get uploadInfo from file.");
                                _uploadStatusManager.Fail(srcFile);
                                continue;
                            }

                            // An empty exam id leaves uploader null, which the check below turns
                            // into a failure.
                            if (!string.IsNullOrEmpty(uploadInfo.ExamId))
                            {
                                uploader = _uploaderManager.GetUploader(uploadInfo.ExamId);
                                if (uploader == null)
                                {
                                    // Fetches the record named by the stored TerminalRecordId or
                                    // creates a new one; its id is written back to the .xml so
                                    // later passes fetch it instead of creating another.
                                    var terminalRecord = GetOrCreateTerminalRecord(uploadInfo);
                                    if (terminalRecord != null)
                                    {
                                        uploadInfo.TerminalRecordId = terminalRecord.Id;
                                        RdUploadInfoUtility.Save(uploadInfo, infoFile);
                                        // Registering the uploader lets the remaining files of the
                                        // same exam, in this pass and later ones, reuse it and its
                                        // record.
                                        uploader = new RdUploader(uploadInfo.ExamId, terminalRecord.Id);
                                        _uploaderManager.AddUploader(uploader);
                                    }
                                    else
                                    {
                                        Logger.WriteLineError("Get TerminalRecord error");
                                    }
                                }
                            }

                            if (uploader == null)
                            {
                                Logger.WriteLineError("Can not get uploader.");
                                _uploadStatusManager.Fail(srcFile);
                                continue;
                            }

                            // The file shows as Uploading before any network work starts.
                            _uploadStatusManager.Uploading(srcFile);
                            // Assigned on every file because _terminal may have been replaced
                            // since this uploader was created.
                            uploader.Terminal = _terminal;

                            // An uploader without a record gets one from its terminal and the id
                            // is saved to the .xml. This step is outside the inner try, so an
                            // exception here reaches the outer catch, which fails every pending
                            // file and ends the pass.
                            if (uploader.TerminalRecord == null)
                            {
                                var record = CreateRecordInfo(uploadInfo);
                                var terminalRecord = uploader.Terminal.CreateTerminalRecord(record);
                                uploadInfo.TerminalRecordId = terminalRecord.Id;
                                RdUploadInfoUtility.Save(uploadInfo, infoFile);
                                uploader.SetTerminalRecord(terminalRecord);
                            }

                            // The finally only logs; an exception from Upload still propagates to
                            // the outer catch and fails the whole pass.
                            try
                            {
                                // Uploads the thumbnail and the .rd file, passed as a Uri, with
                                // the application, patient and cine flag from the info file; the
                                // boolean result picks Done or Fail.
                                if (uploader.Upload(thumbnail, new Uri(srcFile), uploadInfo.Application,
                                    uploadInfo.PatientInfo, uploadInfo.Movie))
                                {
                                    Logger.ForceWriteLine("Releasing UploadBuffer by upload success...");
                                    Logger.ForceWriteLine("Upload Success.");
                                    _uploadStatusManager.Done(srcFile);

                                    //更新剪贴板上传状态
                                    var clipboardService =
                                        ServiceManager.Instance.GetService<IClipboardService>();
                                    // The clip image is found by the ClipImageId saved in the info
                                    // file; Invoke runs the state change on the main dispatcher
                                    // thread and blocks this thread until it has run.
                                    if (clipboardService != null)
                                    {
                                        var clipImage = clipboardService.ClipImages.FirstOrDefault(x => x.ImageId == uploadInfo.ClipImageId);
                                        if (clipImage != null)
                                        {
                                            ServiceManager.MainDispatcher.Invoke(new Action(() =>
                                            {
                                                clipImage.State = ClipImageState.Uploaded;
                                                clipImage.StateDescription = TranslateHelper.Translate("UploadOk");
                                            }));
                                        }
                                    }
                                }
                                else
                                {
                                    Logger.ForceWriteLine("Releasing UploadBuffer by upload fail...");
                                    Logger.WriteLineError("Upload fail.");
                                    _uploadStatusManager.Fail(srcFile);
                                }
                            }
                            finally
                            {
                                Logger.ForceWriteLine("Releasing UploadBuffer by finally...");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any error in a pass is logged and every pending status is failed; the while
                    // loop still continues after the next one-second wait.
                    Logger.WriteLineError("Rd Upload Thread error: {0}", ex);
                    _uploadStatusManager.FailAll();
                }
            }
            // Lets Stop see that the loop exited by itself, so it does not need to abort the
            // thread.
            _stopEvent.Set();
            return 0;
        }
        #endregion

        /// <summary>
        /// Checks that a login works on a throwaway terminal, which is always disposed. By default
        /// it uses the runtime test parameters; with isManualCheck it uses the saved RdHost,
        /// RdPort, RdAccount and RdPassword settings. A successful login is logged off again at
        /// once, and any failure, including a rejected login, is logged and returns false.
        /// </summary>
        public bool Test(bool isManualCheck = false)
        {
            var terminal = new SDKTerminal();
            try
            {
                var host = string.Empty;
                var account = string.Empty;
                var passowrd = string.Empty;
                var port = 0;
                if (!isManualCheck)
                {
                    host = _hostTestParameter.Value;
                    account = _accountTestParameter.Value;
                    passowrd = _passwordTestParameter.Value;
                    // TryParse leaves port at 0 when the text is empty or not a number, and that 0
                    // is passed to Connect.
                    Int32.TryParse(_portTestParameter.Value, out port);
                }
                else
                {
                    // TryGetItem with an as cast leaves the default empty value whenever a setting
                    // is missing or has another parameter type.
                    var tmpHost = _systemSettingService.Parameters.TryGetItem("RdHost") as StringParameter;
                    if (tmpHost != null)
                    {
                        host = tmpHost.Value;
                    }
                    var tmpAccount = _systemSettingService.Parameters.TryGetItem("RdAccount") as StringParameter;
                    if (tmpAccount != null)
                    {
                        account = tmpAccount.Value;
                    }
                    var tmpPasswd = _systemSettingService.Parameters.TryGetItem("RdPassword") as StringParameter;
                    if (tmpPasswd != null)
                    {
                        passowrd = tmpPasswd.Value;
                    }
                    var tmpPort = _systemSettingService.Parameters.TryGetItem("RdPort") as StringParameter;
                    if (tmpPort != null)
                    {
                        Int32.TryParse(tmpPort.Value, out port);
                    }
                }
                Logger.ForceWriteLine("Terminal connect to {0}:{1}", host, port);
                terminal.Connect(host, port);
                var loginResult = terminal.Login(account, passowrd);
                // When the account already has a session, it is logged off and the login is tried
                // once more; any other result goes straight to the success check.
                if (loginResult == SDKLoginResult.Fail_MultiLogin)
                {
                    loginResult = terminal.LogOff(account, passowrd);
                    if (loginResult == SDKLoginResult.LogOffSuccess)
                    {
                        loginResult = terminal.Login(account, passowrd);
                    }
                }
                if (loginResult == SDKLoginResult.LoginSuccess)
                {
                    terminal.LogOff(account, passowrd);
                }
                else
                {
                    // Throwing sends a rejected login through the same logging catch as connection
                    // errors, so both return false.
                    throw new InvalidOperationException("Login failed.");
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Error when test Rd:{0}", ex);
            }
            finally
            {
                // Dispose runs on success as well, so the test never leaves a terminal behind.
                terminal.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Compares all four values; only a difference stores them and calls Start, which drops the
        /// terminal and restarts the upload thread. Calling it again with identical values keeps
        /// the running thread. It does not change Enable, so Start runs here even while the service
        /// is disabled.
        /// </summary>
        public void SetConnection(string host, int port, string account, string password)
        {
            var needReconnect = (_host != host || _port != port || _account != account)
                || _password != password;
            if (needReconnect)
            {
                _host = host;
                _port = port;
                _account = account;
                _password = password;
                Start();
            }
        }

        /// <summary>
        /// Returns a token that defers reconnection: settings edited inside a using block reconnect
        /// once when the token is disposed, and nested tokens wait for the outermost one.
        /// </summary>
        public IDisposable LockConnectionChange()
        {
            return new SetConnectionLocker(this);
        }

        #region SetConnection
        /// <summary>
        /// Disposable token behind LockConnectionChange; the constructor raises the service's lock
        /// level and Dispose lowers it again.
        /// </summary>
        private class SetConnectionLocker : IDisposable
        {
            private readonly RdService _remoteDiagnosisService;
            public SetConnectionLocker(RdService remoteDiagnosisService)
            {
                _remoteDiagnosisService = remoteDiagnosisService;
                _remoteDiagnosisService._setConnectionLockLevel++;
            }

            public void Dispose()
            {
                // Reaching zero runs UpdateConnection whether or not any parameter actually
                // changed while the lock was held.
                _remoteDiagnosisService._setConnectionLockLevel--;
                if (_remoteDiagnosisService._setConnectionLockLevel == 0)
                {
                    _remoteDiagnosisService.UpdateConnection();
                }
            }
        }
        #endregion

        #region ParameterTest
        /// <summary>
        /// The sender must be the IRunningExam; PostInitialize calls this directly with the service
        /// as sender to pick up the exam that is already open.
        /// </summary>
        private void OnCurrentExamChanged(object sender, EventArgs eventArgs)
        {
            var runningExam = (IRunningExam)sender;
            _currentExam = runningExam.CurrentExam;
        }

        /// <summary>
        /// Only a change to true runs the test; the write back to false on failure does not run it
        /// again.
        /// </summary>
        private void OnEnableTestParameterValueChanged(object sender, EventArgs e)
        {
            if (_enableTestParameter.Value)
            {
                RunTest();
            }
        }

        /// <summary>
        /// Writing false makes a failed test visible in the setting itself.
        /// </summary>
        private void RunTest()
        {
            var success = Test();
            if (!success)
            {
                _enableTestParameter.Value = false;
            }
        }
        #endregion

        #region SystemSetting

        /// <summary>
        /// Changes made while a SetConnectionLocker is alive are ignored here and picked up when
        /// the last locker is disposed.
        /// </summary>
        private void OnRdParameterValueChanged(object sender, EventArgs eventArgs)
        {
            if (_setConnectionLockLevel == 0)
            {
                UpdateConnection();
            }
        }

        /// <summary>
        /// Applies the saved settings. With RdEnable on, it reads the four connection parameters,
        /// fills empty credentials, parses the port, calls SetConnection and sets Enable; any
        /// exception turns Enable off. With RdEnable off, it only turns Enable off. Either way it
        /// then recomputes WorkOrderEnable.
        /// </summary>
        private void UpdateConnection()
        {
            var enableParameter = _systemSettingService.Parameters.GetItem<BoolParameter>("RdEnable");
            if (enableParameter.Value)
            {
                try
                {
                    var hostParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdHost");
                    var portParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdPort");
                    var accountParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdAccount");
                    var passwordParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdPassword");
                    //Fit with old productor.
                    var account = accountParameter.Value;
                    var password = passwordParameter.Value;
                    // An empty account or password is replaced by a fixed literal, but only when a
                    // license manager was resolved.
                    if (string.IsNullOrEmpty(account) && _productManager != null
                        )
                    {
                        account = "test";
                    }
                    if (string.IsNullOrEmpty(password) && _productManager != null
                        )
                    {
                        password = "test";
                    }
                    int port;
                    // A port that is not a number becomes 0 instead of throwing.
                    int.TryParse(portParameter.Value, out port);

                    SetConnection(hostParameter.Value, port, account, password);
                    // On the first enable, SetConnection has already started a thread, and this
                    // setter calls Start again, whose Stop ends that first thread; when Enable was
                    // already true, the setter does nothing and SetConnection's Start alone
                    // applies the new values.
                    Enable = true;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Enable RdService error:{0}", ex);
                    Enable = false;
                }

                // Enable can only be false here when the catch ran, and writing that back keeps
                // the RdEnable setting in line with the service state.
                if (Enable == false)
                {
                    enableParameter.Value = Enable;
                }
            }
            else
            {
                Enable = false;
            }

            // The work order feature needs both its own setting and an enabled service; the change
            // event is raised each time, even when the value is unchanged.
            if (_enableWorkOrderParameter != null)
            {
                WorkOrderEnable = _enableWorkOrderParameter.Value && Enable;
                OnWorkOrderEnableChanged();
            }
        }
        #endregion

        #region ImageSaver
        /// <summary>
        /// Builds the queue file name as the patient name, passed through GetValidPatientName, in
        /// square brackets, then a hyphen and a new GUID in N format upper-cased: 32 hex characters
        /// with no hyphens. A missing clip image, scan info, exam or patient gives an empty name,
        /// and the GUID keeps names for the same patient distinct.
        /// </summary>
        private string GetDestFilePathWithoutExtension(string folderPath, IClipImageSource clipImage)
        {
            string patientName = string.Empty;
            if (clipImage != null && clipImage.ScanInfo != null && clipImage.ScanInfo.Exam != null)
            {
                var patientInfo = clipImage.ScanInfo.Exam.Patient;
                if (patientInfo != null)
                {
                    patientName = patientInfo.FullName;
                }
            }

            var uuid = Guid.NewGuid().ToString("N").ToUpper();
            return Path.Combine(folderPath, string.Format("[{0}]-{1}", PatientUtilities.GetValidPatientName(patientName), uuid));
        }
        #endregion

        #region Terminal

        /// <summary>
        /// Uses the same login sequence as Test, with the stored connection fields. Returns the
        /// logged-in terminal, or null after disposing it when Connect throws or the login ends in
        /// anything other than LoginSuccess.
        /// </summary>
        private SDKTerminal CreateTerminal()
        {
            SDKTerminal terminal = null;
            try
            {
                terminal = new SDKTerminal();
                terminal.Connect(_host, _port);
                var loginResult = terminal.Login(_account, _password);
                if (loginResult == SDKLoginResult.Fail_MultiLogin)
                {
                    loginResult = terminal.LogOff(_account, _password);

                    if (loginResult == SDKLoginResult.LogOffSuccess)
                    {
                        loginResult = terminal.Login(_account, _password);
                    }
                }
                if (loginResult == SDKLoginResult.LoginSuccess)
                {
                    return terminal;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Create terminal error:{0}", ex);
            }
            if (terminal != null)
            {
                terminal.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Dispose errors are logged and swallowed, and the field is nulled either way, so the next
        /// user of _terminal reconnects.
        /// </summary>
        private void ReleaseTerminal()
        {
            try
            {
                if (_terminal != null)
                {
                    _terminal.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Disconnect terminal error:{0}", ex);
            }
            _terminal = null;
            Logger.ForceWriteLine("Terminal released.");
        }

        /// <summary>
        /// Maps the info file's patient, exam, work order and accession data onto a new record
        /// stamped with the local time; the local named maiden holds FirstName.
        /// </summary>
        private RecordInfo CreateRecordInfo(UploadInfo uploadInfo)
        {
            string patientId = uploadInfo.PatientInfo.PatientId;
            string maiden = uploadInfo.PatientInfo.FirstName;
            string lastName = uploadInfo.PatientInfo.LastName;
            string examId = uploadInfo.ExamId;
            string workOrderId = uploadInfo.WorkOrderId;
            string accessionNumber = uploadInfo.AccessionNumber;
            var birthday = uploadInfo.PatientInfo.Birthday;
            // The bool? casts give three cases: IsMale true maps to Male, false to Female, and
            // null to NotSpecified.
            var gender = (bool?)uploadInfo.PatientInfo.IsMale == true ? vCloud.Common.EntityInterfaces.GenderType.Male :
                (bool?)uploadInfo.PatientInfo.IsMale == false ? vCloud.Common.EntityInterfaces.GenderType.Female :
                vCloud.Common.EntityInterfaces.GenderType.NotSpecified;
            Logger.ForceWriteLine("Create TerminalRecord for exam:{0} by uploadInfo", uploadInfo.ExamId);
            var result = new RecordInfo
            {
                PatientId = patientId,
                FirstName = maiden,
                LastName = lastName,
                ExamId = examId,
                WorkOrderId = workOrderId,
                Birthday = birthday,
                Gender = gender,
                AccessionNumber = accessionNumber,
                CreateTime = DateTime.Now,
            };
            return result;
        }

        /// <summary>
        /// Returns null when there is no terminal or the SDK call throws. An empty TerminalRecordId
        /// creates a new record, and any other value fetches the existing one.
        /// </summary>
        private ISDKTerminalRecord GetOrCreateTerminalRecord(UploadInfo uploadInfo)
        {
            try
            {
                if (_terminal != null)
                {
                    if (string.IsNullOrEmpty(uploadInfo.TerminalRecordId))
                    {
                        Logger.ForceWriteLine("No terminal record id, Creating TerminalRecord.");
                        var record = CreateRecordInfo(uploadInfo);
                        return _terminal.CreateTerminalRecord(record);
                    }
                    Logger.ForceWriteLine("Getting TerminalRecord.");
                    return _terminal.GetTerminalRecord(uploadInfo.TerminalRecordId);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("GetOrCreate terminalrecord error:{0}", ex);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Queues one image: it writes a PNG preview, an .xml info file and a copy of the image
        /// under today's day folder. The copy is written to a .temp name and then renamed to .rd,
        /// and the upload loop lists only *.rd, so it never sees a file that is still being copied.
        /// </summary>
        private void SaveToUploadingFolder(string filePath, IClipImageSource clipImage)
        {
            // The day folder name is four-digit year, two-digit month and two-digit day in local
            // time, so each day gets one subfolder.
            var nowDateFolder = Path.Combine(UploadingFolder, DateTime.Now.ToString(@"yyyyMMdd"));
            if (!Directory.Exists(nowDateFolder))
            {
                Directory.CreateDirectory(nowDateFolder);
            }

            string previewFile = filePath + ".preview";
            var fileNameWithoutExtension = GetDestFilePathWithoutExtension(nowDateFolder, clipImage);

            string rdFilePath = fileNameWithoutExtension + ".rd";
            string rdTempFilePath = fileNameWithoutExtension + ".temp";
            string destPreview = rdFilePath + ".png";
            string destInfoFile = rdFilePath + ".xml";

            // A .preview file next to the source is reused; without one, the DICOM image is
            // rendered to PNG here.
            if (!File.Exists(previewFile))
            {
                try
                {
                    // Only frame index 0 is rendered, so a cine gets the first frame as its
                    // thumbnail.
                    var image = new DicomImage(filePath);
                    var frameCount = 0;
                    var imageSource = (BitmapSource)image.RenderImageSource(frameCount);
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(imageSource));
                    using (var stream = new FileStream(destPreview, FileMode.Create, FileAccess.ReadWrite))
                    {
                        encoder.Save(stream);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Open dicom file by RdService failed:{0}", ex);
                    // Rethrowing ends the save before the image is copied, so OnImageFilesCreated
                    // leaves saved false and keeps the source file.
                    throw;
                }
            }
            else
            {
                // File.Copy without overwrite is fine here because the target name carries a fresh
                // GUID.
                File.Copy(previewFile, destPreview);
            }

            // Without ScanInfo no .xml is written, and the upload loop will later fail that file
            // for the missing sidecar.
            if (clipImage.ScanInfo != null)
            {
                var appInfo = clipImage.ScanInfo.ApplicationInfo;
                // This writes the probe name onto the scan's own ApplicationInfo object before it
                // is stored in the info file.
                appInfo.ProbeName = clipImage.ScanInfo.ProbeName;
                // The exam is cast with as, so an exam that is not an ExamInfo reaches UploadInfo
                // as null.
                var uploadInfo = new UploadInfo(clipImage.ScanInfo.Exam as ExamInfo, appInfo, clipImage.ImageId, clipImage.IsCine);
                RdUploadInfoUtility.Save(uploadInfo, destInfoFile);
            }

            // The source may be read-only, so the temporary copy's attributes are reset before the
            // rename.
            File.Copy(filePath, rdTempFilePath);
            File.SetAttributes(rdTempFilePath, FileAttributes.Normal);
            // The rename is the step that makes the file visible to the upload loop, so it comes
            // last, after the preview and the info file.
            File.Move(rdTempFilePath, rdFilePath);
        }

        /// <summary>
        /// Handles only images whose destination is remote diagnosis. An empty path is logged and
        /// skipped, and save errors are logged and swallowed, so the caller never sees them.
        /// </summary>
        private void OnImageFilesCreated(object sender, ImageFilesCreatedEventArgs e)
        {
            var result = e.StoreDestination == StoreDestinationEnum.RemoteDiagnosis;
            if (result)
            {
                string savedFilePath = e.FilePath;
                if (string.IsNullOrEmpty(savedFilePath))
                {
                    Logger.WriteLineError("OnImageFilesCreated file path is empty!");
                    return;
                }
                var saved = false;
                try
                {
                    try
                    {
                        SaveToUploadingFolder(savedFilePath, e.ClipImage);
                        saved = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("OnImageFilesCreated error: {0}", ex);
                    }
                }
                finally
                {
                    // The saved file is deleted only once it has been queued, unless the user
                    // asked to keep it.
                    if (saved && !e.KeepInLocalMachine)
                    {
                        try
                        {
                            // Clearing attributes first lets Delete remove a read-only file; a
                            // delete error is only logged.
                            File.SetAttributes(savedFilePath, FileAttributes.Normal);
                            File.Delete(savedFilePath);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Delete file error :{0}", ex);
                        }
                    }
                }
            }
        }

        #region field
        /// <summary>
        /// Background threads fill these private collections through the main dispatcher, and
        /// callers see only the read-only wrappers built over them.
        /// </summary>
        private readonly CustomObservableCollection<PatientInfoProxy> _workOrderPatients;
        public ReadOnlyObservableCollection<PatientInfoProxy> WorkOrderPatients { get; private set; }
        private readonly CustomObservableCollection<DiagnosisPackageProxy> _diagnosisPackages;
        public ReadOnlyObservableCollection<DiagnosisPackageProxy> DiagnosisPackages { get; private set; }
        private readonly CustomObservableCollection<DiagnosisPackageProxy> _workOrderDiagnosisPackages;
        public ReadOnlyObservableCollection<DiagnosisPackageProxy> WorkOrderDiagnosisPackages { get; private set; }
        #endregion

        /// <summary>
        /// Hooks the SDK's static ConnectionDenied event, builds the collections and initializes
        /// the SDK with a Cache folder under the application directory; no other service is
        /// resolved here.
        /// </summary>
        public RdService()
        {
            _setConnectionLockLevel = 0;
            SDKClient.ConnectionDenied += OnConnectionDenied;

            _workOrderPatients = new CustomObservableCollection<PatientInfoProxy>();
            WorkOrderPatients = _workOrderPatients.AsReadOnly();
            _diagnosisPackages = new CustomObservableCollection<DiagnosisPackageProxy>();
            DiagnosisPackages = _diagnosisPackages.AsReadOnly();
            _workOrderDiagnosisPackages = new CustomObservableCollection<DiagnosisPackageProxy>();
            WorkOrderDiagnosisPackages = _workOrderDiagnosisPackages.AsReadOnly();

            var cacheDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache");
            vCloud.SDK.Lorvizo.Terminal.Windows.SDKInitializer.Initialize();
            Initializer.InitializeIo(cacheDirectory);
            Initializer.InitializeNetwork();
            Initializer.InitializeLog();
            Initializer.InitializeXmlEngine();
        }

        /// <summary>
        /// On a denied connection, uploaders are disabled and the terminal dropped, so the upload
        /// loop reconnects on its next pass with a non-empty day folder.
        /// </summary>
        private void OnConnectionDenied(object sender, EventArgs eventArgs)
        {
            _uploaderManager.DisableAllUploaders();
            ReleaseTerminal();
        }

        /// <summary>
        /// Wiring order matters: the license manager is resolved before UpdateConnection can use
        /// it, the current exam is taken before any work order runs, and _enableWorkOrderParameter
        /// is read before the first OnRdParameterValueChanged so that call can already compute
        /// WorkOrderEnable.
        /// </summary>
        public void PostInitialize()
        {
            _productManager = ServiceManager.Instance.GetService<ILicenseManager>();
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            runningExam.CurrentExamChanged += OnCurrentExamChanged;
            OnCurrentExamChanged(runningExam, EventArgs.Empty);

            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            clipboardService.ImageFilesCreated += OnImageFilesCreated;

            _systemSettingService = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // The test parameters are added here so the settings service knows them and Test can
            // read them.
            _systemSettingService.Parameters.Add(_enableTestParameter);
            _systemSettingService.Parameters.Add(_hostTestParameter);
            _systemSettingService.Parameters.Add(_portTestParameter);
            _systemSettingService.Parameters.Add(_accountTestParameter);
            _systemSettingService.Parameters.Add(_passwordTestParameter);

            _enableTestParameter.ValueChanged += OnEnableTestParameterValueChanged;

            var enableParameter = _systemSettingService.Parameters.GetItem<BoolParameter>("RdEnable");
            var hostParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdHost");
            var portParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdPort");
            var accountParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdAccount");
            var passwordParameter = _systemSettingService.Parameters.GetItem<StringParameter>("RdPassword");
            _enableWorkOrderParameter = _systemSettingService.Parameters.TryGetItem("RdEnableWorkOrder") as BoolParameter;

            enableParameter.ValueChanged += OnRdParameterValueChanged;
            hostParameter.ValueChanged += OnRdParameterValueChanged;
            portParameter.ValueChanged += OnRdParameterValueChanged;
            accountParameter.ValueChanged += OnRdParameterValueChanged;
            passwordParameter.ValueChanged += OnRdParameterValueChanged;

            // Calling the handler once, with the lock level still 0, applies the saved settings at
            // startup.
            OnRdParameterValueChanged(enableParameter, EventArgs.Empty);

            if (_enableWorkOrderParameter != null)
            {
                _enableWorkOrderParameter.ValueChanged += OnEnableWorkOrderParameterValueChanged;
                // Runs the handler once so WorkOrderEnable reflects the saved value immediately.
                OnEnableWorkOrderParameterValueChanged(this, EventArgs.Empty);
            }

            // The work order request hook is attached only when the registered service is a
            // ReadIdExtraRunningExamImp; otherwise OnGetOrCreateWorkOrderRequested never runs.
            var service = ServiceManager.Instance.GetService<IReadIdExtraRunningExam>() as ReadIdExtraRunningExamImp;
            if (service != null)
                service.GetOrCreateWorkOrderRequested += OnGetOrCreateWorkOrderRequested;
        }

        #region RemoteDiagnosis

        public bool WorkOrderEnable { get; private set; }
        public event EventHandler WorkOrderEnableChanged;
        
        /// <summary>
        /// Builds a filter for scheduled orders from the Virtual and Local sources within the date
        /// range, optionally narrowed by patient id or name. It stops any earlier request, clears
        /// both collections, resets the event and starts the request thread; setup errors are only
        /// logged.
        /// </summary>
        public void RequestWorkOrders(DateTime startDateTime, DateTime endDateTime, string patientId = null, string patientName = null)
        {
            try
            {
                var filter = new WorkOrderFilter
                {
                    StartDateTime = startDateTime,
                    EndDateTime = endDateTime,
                    PatientIdentityCardId = patientId,
                    PatientName = patientName
                };
                filter.AddWorkOrderState(WorkOrderState.Scheduled);
                filter.AddWorkOrderSource(WorkOrderSource.Virtual);
                filter.AddWorkOrderSource(WorkOrderSource.Local);

                // StopRequestWorkOrder also disposes the SDK helpers, so the new thread's
                // InitializeSdk creates fresh ones.
                StopRequestWorkOrder();
                _workOrderPatients.Clear();
                _workOrderDiagnosisPackages.Clear();
                _stopRequestWorkOrderEvent.Reset();
                _requestWorkOrderThread = ThreadManager.Create("RdRequestWorkOrder", RequestWorkOrderThread, filter,
                    ThreadPriority.Lowest);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("RequestWorkOrders exception:{0}", ex);
            }
        }

        /// <summary>
        /// Hand-off fields: the public CreateWorkOrder stores its arguments here for the private
        /// callback that the message box runs.
        /// </summary>
        private IEnumerable<string> _packageIds;
        private PatientInfo _patientInfo;

        /// <summary>
        /// Shows an action message box that runs the private CreateWorkOrder, then returns whatever
        /// _workOrderId holds once ShowActionMessageBox returns; a null or empty id is logged and
        /// returned unchanged.
        /// </summary>
        public string CreateWorkOrder(IEnumerable<string> packageIds, PatientInfo patientInfo)
        {
            _packageIds = packageIds;
            _patientInfo = patientInfo;
            IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            messageBoxService.ShowActionMessageBox(new RemoteActionMessageBoxController(CreateWorkOrder));
            if (string.IsNullOrEmpty(_workOrderId))
            {
                Logger.WriteLineError("Get or Create work order failed");
            }
            return _workOrderId;
        }

        /// <summary>
        /// Returns true when the execute thread was started, not when the update succeeded; the
        /// outcome only appears as status text.
        /// </summary>
        public bool ExecuteWorkOrder()
        {
            if (_currentExam != null)
            {
                StopExecuteWorkOrder();
                _stopExecuteWorkOrderEvent.Reset();
                _executeWorkOrderThread = ThreadManager.Create("RdExecuteWorkOrder", ExecuteWorkOrderThread, null,
                    ThreadPriority.Lowest);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the three request threads, each of which also disposes the SDK helpers; a running
        /// execute thread is left alone.
        /// </summary>
        public void CloseWorkOrderRequest()
        {
            StopRequestWorkOrder();
            StopRequestWorkOrderDiagnosisPackage();
            StopRequestDiagnosisPackages();
        }

        /// <summary>
        /// Same pattern as RequestWorkOrders: stop the old thread, clear its collection, reset its
        /// event and start a new thread.
        /// </summary>
        public void RequestDiagnosisPackages()
        {
            try
            {
                StopRequestDiagnosisPackages();
                _diagnosisPackages.Clear();
                _stopRequestDiagnosisPackagesEvent.Reset();
                _requestDiagnosisPackagesThread = ThreadManager.Create("RdRequestDiagnosisPackages", RequestDiagnosisPackagesThread, null,
                    ThreadPriority.Lowest);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("RequestDiagnosisPackages exception:{0}", ex);
            }
        }

        /// <summary>
        /// The work order id is passed as the thread argument, and the thread turns it back into a
        /// string.
        /// </summary>
        public void RequestWorkOrderDiagnosisPackages(string workOrderId)
        {
            try
            {
                StopRequestWorkOrderDiagnosisPackage();
                _workOrderDiagnosisPackages.Clear();
                _stopRequestWorkOrderDiagnosisPackagesEvent.Reset();
                _requestWorkOrderDiagnosisPackagesThread = ThreadManager.Create("RdRequestWorkOrderDiagnosisPackage", RequestWorkOrderDiagnosisPackagesThread, workOrderId,
                    ThreadPriority.Lowest);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("RequestWorkOrderDiagnosisPackages exception:{0}", ex);
            }
        }

        private void OnEnableWorkOrderParameterValueChanged(object sender, EventArgs e)
        {
            if (_enableWorkOrderParameter != null)
            {
                WorkOrderEnable = _enableWorkOrderParameter.Value && Enable;
                OnWorkOrderEnableChanged();
            }
        }

        /// <summary>
        /// Copying the handler to a local first means a handler removed after the check cannot make
        /// the call fail.
        /// </summary>
        private void OnWorkOrderEnableChanged()
        {
            var handler = WorkOrderEnableChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps the patient from the event into _patient, runs GetOrCreateWorkOrder through an
        /// action message box, and hands back a work order id only when one was obtained; a null
        /// PatientInfo is ignored.
        /// </summary>
        private void OnGetOrCreateWorkOrderRequested(object sender, PatientInfoEventArgs e)
        {
            if (e.PatientInfo == null) return;
            _patient = new Patient
            {
                Birthday = e.PatientInfo.BirthDay,
                IdentityCardId = e.PatientInfo.PatientId,
                FirstName = e.PatientInfo.FirstName,
                LastName = e.PatientInfo.FamilyName,
                GenderType = e.PatientInfo.IsMale == null ? vCloud.Common.EntityInterfaces.GenderType.NotSpecified :
                e.PatientInfo.IsMale == true ? vCloud.Common.EntityInterfaces.GenderType.Male : vCloud.Common.EntityInterfaces.GenderType.Female,
            };
            IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            messageBoxService.ShowActionMessageBox(new RemoteActionMessageBoxController(GetOrCreateWorkOrder));
            if (!string.IsNullOrEmpty(_workOrderId))
            {
                e.WorkOrderId = _workOrderId;
            }
            else
            {
                Logger.WriteLineError("Get or Create work order failed");
            }
        }

        /// <summary>
        /// Makes sure a connected terminal and both SDK helpers exist. Without a connected terminal
        /// it creates a terminal and helpers, showing progress in the status text. With one, it
        /// only creates whichever helper is missing. It returns false only when connecting failed.
        /// </summary>
        private bool InitializeSdk()
        {
            if (_terminal == null || (_terminal != null && !_terminal.Connected))
            {
                UpdateStatusText("ConnectingServer");
                _terminal = CreateTerminal();
                if (_terminal != null && _terminal.Connected)
                {
                    _sdkTerminalWorkOrder = _terminal.CreateTerminalWorkOrder();
                    _sdkTerminalDiagnosisPackage = _terminal.CreateTerminalDiagnosisPackage();
                    UpdateStatusText("ConnectingServerSuccessful");
                }
                if (_terminal == null || !_terminal.Connected)
                {
                    UpdateStatusText("ConnectServerFailed");
                    return false;
                }
            }
            else
            {
                if (_sdkTerminalWorkOrder == null)
                {
                    _sdkTerminalWorkOrder = _terminal.CreateTerminalWorkOrder();
                }
                if (_sdkTerminalDiagnosisPackage == null)
                {
                    _sdkTerminalDiagnosisPackage = _terminal.CreateTerminalDiagnosisPackage();
                }
            }
            return true;
        }

        /// <summary>
        /// Resets _workOrderId first, so any failure leaves it null for the caller; both catch
        /// blocks release the helpers and the shared terminal, log and show the same failure text.
        /// </summary>
        private void GetOrCreateWorkOrder()
        {
            try
            {
                _workOrderId = null;
                if (!InitializeSdk())
                {
                    return;
                }
                UpdateStatusText("GettingOrCreatingWorkOrder");
                if (_sdkTerminalWorkOrder == null)
                {
                    throw new SdkNullException("_sdkTerminalWorkOrder is null");
                }
                _workOrderId = _sdkTerminalWorkOrder.GetOrCreateWorkOrderId(_patient);
                if(string.IsNullOrEmpty(_workOrderId))
                    UpdateStatusText("GetOrCreateWorkOrderFailed");
                else
                    UpdateStatusText("GetOrCreateWorkOrderSuccessful");
            }
            catch (SdkNullException ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("GetOrCreateWorkOrder exception: {0}", ex);
                UpdateStatusText("CreateWorkOrderFailed");
            }
            catch (Exception ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("GetOrCreateWorkOrder exception: {0}", ex);
                UpdateStatusText("CreateWorkOrderFailed");
            }
        }

        /// <summary>
        /// Builds the SDK patient from _patientInfo and creates a work order for _packageIds
        /// stamped with UTC now; the returned id is stored whether or not it is empty, and the
        /// status text reflects which.
        /// </summary>
        private void CreateWorkOrder()
        {
            try
            {
                _workOrderId = null;
                if (!InitializeSdk())
                {
                    return;
                }
                UpdateStatusText("CreatingWorkOrder");
                var patient = new Patient
                {
                    Birthday = _patientInfo.BirthDay,
                    IdentityCardId = _patientInfo.PatientId,
                    FirstName = _patientInfo.FirstName,
                    LastName = _patientInfo.FamilyName,
                    GenderType = (bool?)_patientInfo.IsMale == null ? vCloud.Common.EntityInterfaces.GenderType.NotSpecified :
                    (bool?)_patientInfo.IsMale == true ? vCloud.Common.EntityInterfaces.GenderType.Male : vCloud.Common.EntityInterfaces.GenderType.Female,
                };
                if (_sdkTerminalWorkOrder == null)
                {
                    throw new SdkNullException("_sdkTerminalWorkOrder is null");
                }
                var result = _sdkTerminalWorkOrder.CreateWorkOrder(null, null, null, _packageIds, DateTime.UtcNow, patient);
                if(string.IsNullOrEmpty(result.WorkOrderId))
                    UpdateStatusText("CreateWorkOrderFailed");
                else
                    UpdateStatusText("CreateWorkOrderSuccessful");
                _workOrderId = result.WorkOrderId;
            }
            catch (SdkNullException ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("CreateWorkOrder exception: {0}", ex);
                UpdateStatusText("CreateWorkOrderFailed");
            }
            catch (Exception ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("CreateWorkOrder exception: {0}", ex);
                UpdateStatusText("CreateWorkOrderFailed");
            }
        }

        /// <summary>
        /// Request thread body: fetches scheduled work orders for the filter, clears both lists on
        /// the UI thread, and posts one PatientInfoProxy per order. It returns 1 when done, even
        /// when no order was found, and 0 on failure or abort; the finally always signals the stop
        /// event.
        /// </summary>
        private uint RequestWorkOrderThread(object args)
        {
            int totalCount;
            DateTime receiveTime;
            try
            {
                if (!InitializeSdk())
                {
                    return 0;
                }

                UpdateStatusText("RequestingWorkOrder");
                var filter = args as WorkOrderFilter;
                if (_sdkTerminalWorkOrder == null)
                {
                    throw new SdkNullException("_sdkTerminalWorkOrder is null");
                }
                var workOrders = _sdkTerminalWorkOrder.GetWorkOrders(0, 10000, out totalCount, filter, out receiveTime);
                // An existing array is reused as is, so the result is enumerated only once.
                var orders = workOrders as vCloud.Common.EntityInterfaces.IWorkOrder[] ?? workOrders.ToArray();
                // The clear and the later adds are posted at the same Background priority, and the
                // dispatcher runs equal-priority items in posting order, so the clear always runs
                // before the adds.
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                     new Action(() =>
                     {
                         _workOrderPatients.Clear();
                         _workOrderDiagnosisPackages.Clear();
                     }));

                // An empty result shows NoWorkOrders and returns 1; the finally still signals the
                // event.
                if (!orders.ToList().Any())
                {
                    UpdateStatusText("NoWorkOrders");
                    return 1;
                }
                foreach (var workOrder in orders)
                {
                    // Gender mapping back from the SDK: NotSpecified gives null, Male gives true,
                    // and any other value gives false.
                    var patientInfo = new PatientInfo(Guid.NewGuid())
                    {
                        PatientId = workOrder.Patient.IdentityCardId,
                        BirthDay = workOrder.Patient.Birthday,
                        FirstName = workOrder.Patient.FirstName,
                        FamilyName = workOrder.Patient.LastName,
                        IsMale = workOrder.Patient.GenderType == vCloud.Common.EntityInterfaces.GenderType.NotSpecified ? (bool?)null :
                            workOrder.Patient.GenderType == vCloud.Common.EntityInterfaces.GenderType.Male ? true : false,
                    };
                    // The work order id is stored in the exam's ExtraInfo XML, which
                    // ExecuteWorkOrderThread later reads from the running exam.
                    var examInfo = new ExamInfo(patientInfo)
                    {
                        Source = workOrder.Source.ToString(),
                        ExamDate = DateTime.UtcNow,
                    };
                    //save workOrderId
                    examInfo.ExtraInfo = RdUploadInfoUtility.AddWorkOrderIdToXml(examInfo.ExtraInfo, workOrder.Id);
                    // Package names are joined with hyphens, so packages named A and B are shown
                    // as A-B.
                    var diagnosisPackageNames = workOrder.WorkOrderDiagnosisPackages.Select(m => m.DiagnosisPackage.Name).ToList();

                    var patientInfoProxy = new PatientInfoProxy(Guid.NewGuid(), 0)
                    {
                        Patient = patientInfo,
                        AppointDateTime = workOrder.AppointmentTime,
                        DiagnosisPackages = string.Join("-", diagnosisPackageNames),
                        WorkOrderId = workOrder.Id,
                    };
                    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action(() => _workOrderPatients.Add(patientInfoProxy)));
                }

                UpdateStatusText("RequestWorkOrderSuccessful");
            }
            catch (SdkNullException ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("RequestWorkOrderThread exception: {0}", ex);
                UpdateStatusText("RequestWorkOrderFailed");
                return 0;
            }
            catch (ThreadAbortException)
            {
                // The runtime raises ThreadAbortException again at the end of this catch, so the
                // return value goes unused; the SDK is not released and the finally still signals
                // the event.
                Logger.WriteLineError("Thread RequestWorkOrder is aborted");
                return 0;
            }
            catch (Exception ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("RequestWorkOrderThread exception: {0}", ex);
                UpdateStatusText("RequestWorkOrderFailed");
                return 0;
            }
            finally
            {
                _stopRequestWorkOrderEvent.Set();
            }
            return 1;
        }

        /// <summary>
        /// Execute thread body: reads the WorkOrderId from the current exam and asks the server to
        /// mark that order as Executing. With no id it does nothing and returns 1; otherwise it
        /// shows status text for Fail, SUCCESS and TERMINAL_NOT_MATCH and returns the result value
        /// cast to uint.
        /// </summary>
        private uint ExecuteWorkOrderThread(object args)
        {
            try
            {
                if (!InitializeSdk())
                {
                    return 0;
                }

                UpdateStatusText("ExecutingWorkOrder");
                var workOrderId = RdUploadInfoUtility.GetAtrributeValue(_currentExam.ExtraInfo, "WorkOrderId");
                if (!string.IsNullOrEmpty(workOrderId))
                {
                    if (_sdkTerminalWorkOrder == null)
                    {
                        throw new SdkNullException("_sdkTerminalWorkOrder is null");
                    }
                    var workOrderStatus = _sdkTerminalWorkOrder.UpdateWorkOrderState(workOrderId, vCloud.Common.EntityInterfaces.WorkOrderState.Executing);
                    if (workOrderStatus == vCloud.Common.EntityInterfaces.UpdateWorkOrderStateResult.Fail)
                    {
                        UpdateStatusText("ExecuteWorkOrderFailed");
                    }
                    else if (workOrderStatus == vCloud.Common.EntityInterfaces.UpdateWorkOrderStateResult.SUCCESS)
                    {
                        UpdateStatusText("ExecuteWorkOrderSuccessful");
                    }
                    else if (workOrderStatus == vCloud.Common.EntityInterfaces.UpdateWorkOrderStateResult.TERMINAL_NOT_MATCH)
                    {
                        UpdateStatusText("WorkOrderTerminalChanged");
                    }
                    // Other result values show no status text but are still returned as the
                    // thread's exit value.
                    return (uint)workOrderStatus;
                }
            }
            catch (SdkNullException ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("ExecuteWorkOrderThread exception:{0}", ex);
                UpdateStatusText("ExecuteWorkOrderFailed");
                return 0;
            }
            catch (ThreadAbortException)
            {
                Logger.WriteLineError("Thread ExecuteWorkOrder is aborted");
                return 0;
            }
            catch (Exception ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("ExecuteWorkOrderThread exception:{0}", ex);
                UpdateStatusText("ExecuteWorkOrderFailed");
                return 0;
            }
            finally
            {
                _stopExecuteWorkOrderEvent.Set();
            }
            return 1;
        }

        /// <summary>
        /// Fetches diagnosis packages with null filters and the arguments 0 and 1000, clears the
        /// list on the UI thread and posts one proxy per package; TotalCount 0 shows
        /// NoDiagnosisPackages and returns 1.
        /// </summary>
        private uint RequestDiagnosisPackagesThread(object args)
        {
            try
            {
                if (!InitializeSdk())
                {
                    return 0;
                }
                UpdateStatusText("RequestingDiagnosisPackages");
                if (_sdkTerminalDiagnosisPackage == null)
                {
                    throw new SdkNullException("_sdkTerminalDiagnosisPackage is null");
                }
                var packages = _sdkTerminalDiagnosisPackage.GetDiagnosisPackagesByOrganizationId(null, null, 0, 1000);
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                     new Action(() => _diagnosisPackages.Clear()));

                if (packages.TotalCount == 0)
                {
                    UpdateStatusText("NoDiagnosisPackages");
                    return 1;
                }

                // Each proxy carries the package id, its name and the names of its diagnosis
                // items.
                foreach (var item in packages.Entities)
                {
                    var diagnosisPackage = new DiagnosisPackageProxy
                                               {
                                                   ID = item.Id,
                                                   Name = item.Name,
                                                   DiagnosisItems = item.DiagnosisPackageDiagnosisItems.Select(x => x.DiagnosisItem.Name).ToList()
                                               };
                    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action(() => _diagnosisPackages.Add(diagnosisPackage)));

                }
                UpdateStatusText("RequestDiagnosisPackagesSuccessful");
            }
            catch (SdkNullException ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("RequestDiagnosisPackagesThread exception: {0}", ex);
                UpdateStatusText("RequestDiagnosisPackagesFailed");
                return 0;
            }
            catch (ThreadAbortException)
            {
                Logger.WriteLineError("Thread RequestDiagnosisPackages is aborted");
                return 0;
            }
            catch (Exception ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("RequestDiagnosisPackagesThread exception: {0}", ex);
                UpdateStatusText("RequestDiagnosisPackagesFailed");
                return 0;
            }
            finally
            {
                _stopRequestDiagnosisPackagesEvent.Set();
            }
            return 1;
        }

        /// <summary>
        /// Loads one work order's details and fills the work order package list. A null argument
        /// makes ToString throw, which reaches the general catch and releases the SDK.
        /// </summary>
        private uint RequestWorkOrderDiagnosisPackagesThread(object args)
        {
            try
            {
                if (!InitializeSdk())
                {
                    return 0;
                }
                UpdateStatusText("RequestingDiagnosisPackages");
                var workOrderId = args.ToString();
                if (_sdkTerminalWorkOrder == null)
                {
                    throw new SdkNullException("_sdkTerminalWorkOrder is null");
                }
                var workOrder = _sdkTerminalWorkOrder.GetWorkOrderDetail(workOrderId);

                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() => _workOrderDiagnosisPackages.Clear()));
                // A work order without packages shows NoDiagnosisPackages and returns 1, after the
                // clear has already been posted.
                if (workOrder.WorkOrderDiagnosisPackages.Count == 0)
                {
                    UpdateStatusText("NoDiagnosisPackages");
                    return 1;
                }
                foreach (var item in workOrder.WorkOrderDiagnosisPackages)
                {
                    var diagnosisPackage = new DiagnosisPackageProxy
                    {
                        ID = item.DiagnosisPackage.Id,
                        Name = item.DiagnosisPackage.Name,
                        DiagnosisItems = item.DiagnosisPackage.DiagnosisPackageDiagnosisItems.Select(x => x.DiagnosisItem.Name).ToList()
                    };
                    ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action(() => _workOrderDiagnosisPackages.Add(diagnosisPackage)));
                }
                UpdateStatusText("RequestDiagnosisPackagesSuccessful");
            }
            catch (SdkNullException ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("RequestWorkOrderDiagnosisPackagesThread exception: {0}", ex);
                UpdateStatusText("RequestDiagnosisPackagesFailed");
                return 0;
            }
            catch (ThreadAbortException)
            {
                Logger.WriteLineError("Thread RequestWorkOrderDiagnosisPackages is aborted");
                return 0;
            }
            catch (Exception ex)
            {
                ReleaseSdk();
                Logger.WriteLineError("RequestWorkOrderDiagnosisPackagesThread exception: {0}", ex);
                UpdateStatusText("RequestDiagnosisPackagesFailed");
                return 0;
            }
            finally
            {
                _stopRequestWorkOrderDiagnosisPackagesEvent.Set();
            }
            return 1;
        }

        /// <summary>
        /// Translates the key and sets it as the status text; without a status display service the
        /// update is dropped. The background threads call this directly.
        /// </summary>
        private void UpdateStatusText(string text)
        {
            var statusInfoDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
            if (statusInfoDisplay != null)
            {
                statusInfoDisplay.StatusText = TranslateHelper.Translate(text);
            }
        }

        /// <summary>
        /// Raised when an SDK helper is still null after InitializeSdk; it is caught and handled
        /// exactly like any other exception.
        /// </summary>
        private class SdkNullException : Exception
        {
            public SdkNullException(string message)
                : base(message)
            {

            }
        }

        #endregion

        #region sdk methods

        /// <summary>
        /// Disposes the helpers and nulls the fields, so InitializeSdk on a connected terminal
        /// recreates them. ReleaseSdk nulls them as well and drops the terminal.
        /// </summary>
        private void DisposeSdk()
        {
            if (_sdkTerminalWorkOrder != null)
            {
                _sdkTerminalWorkOrder.Dispose();
                _sdkTerminalWorkOrder = null;
            }
            if (_sdkTerminalDiagnosisPackage != null)
            {
                _sdkTerminalDiagnosisPackage.Dispose();
                _sdkTerminalDiagnosisPackage = null;
            }
        }

        /// <summary>
        /// Disposes both helpers and then the shared terminal, so the next InitializeSdk
        /// reconnects; because the terminal is shared, the upload loop also reconnects on its next
        /// pass with files to send.
        /// </summary>
        private void ReleaseSdk()
        {
            if (_sdkTerminalWorkOrder != null)
            {
                _sdkTerminalWorkOrder.Dispose();
                _sdkTerminalWorkOrder = null;
            }

            if (_sdkTerminalDiagnosisPackage != null)
            {
                _sdkTerminalDiagnosisPackage.Dispose();
                _sdkTerminalDiagnosisPackage = null;
            }

            ReleaseTerminal();
        }

        /// <summary>
        /// Disposes the helpers, waits up to 1000 ms for the running request to signal its event,
        /// and aborts it if it does not. The event is left set and the handle cleared;
        /// RequestWorkOrders resets the event before starting the next thread.
        /// </summary>
        private void StopRequestWorkOrder()
        {
            DisposeSdk();
            if (_requestWorkOrderThread != null)
            {
                if (!_stopRequestWorkOrderEvent.WaitOne(1000))
                {
                    try
                    {
                        _requestWorkOrderThread.Abort();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Error when stop request work orders thread: {0}", ex);
                    }
                }
            }
            _stopRequestWorkOrderEvent.Set();
            _requestWorkOrderThread = null;
        }

        /// <summary>
        /// Same stop sequence as StopRequestWorkOrder, with a 2000 ms wait.
        /// </summary>
        private void StopRequestWorkOrderDiagnosisPackage()
        {
            DisposeSdk();
            if (_requestWorkOrderDiagnosisPackagesThread != null)
            {
                if (!_stopRequestWorkOrderDiagnosisPackagesEvent.WaitOne(2000))
                {
                    try
                    {
                        _requestWorkOrderDiagnosisPackagesThread.Abort();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Error when stop request work order diagnosis package thread: {0}", ex);
                    }
                }
            }
            _stopRequestWorkOrderDiagnosisPackagesEvent.Set();
            _requestWorkOrderDiagnosisPackagesThread = null;
        }

        /// <summary>
        /// Same stop sequence for the package request thread, with a 2000 ms wait.
        /// </summary>
        private void StopRequestDiagnosisPackages()
        {
            DisposeSdk();
            if (_requestDiagnosisPackagesThread != null)
            {
                if (!_stopRequestDiagnosisPackagesEvent.WaitOne(2000))
                {
                    try
                    {
                        _requestDiagnosisPackagesThread.Abort();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Error when stop request diagnosis package thread: {0}", ex);
                    }
                }
            }
            _stopRequestDiagnosisPackagesEvent.Set();
            _requestDiagnosisPackagesThread = null;
        }

        /// <summary>
        /// Same stop sequence for the execute thread, with a 2000 ms wait.
        /// </summary>
        private void StopExecuteWorkOrder()
        {
            DisposeSdk();
            if (_executeWorkOrderThread != null)
            {
                if (!_stopExecuteWorkOrderEvent.WaitOne(2000))
                {
                    try
                    {
                        _executeWorkOrderThread.Abort();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Error when stop execute work order thread: {0}", ex);
                    }
                }
            }
            _stopExecuteWorkOrderEvent.Set();
            _executeWorkOrderThread = null;
        }

        /// <summary>
        /// Handles of the work-order threads, kept so the matching Stop method can wait for or
        /// abort them.
        /// </summary>
        private Thread _requestWorkOrderThread;
        private Thread _executeWorkOrderThread;
        private Thread _requestDiagnosisPackagesThread;
        private Thread _requestWorkOrderDiagnosisPackagesThread;
        /// <summary>
        /// Each event starts unset, is reset just before its thread starts and is set by that
        /// thread's finally and by the matching Stop method.
        /// </summary>
        private ManualResetEvent _stopRequestWorkOrderEvent = new ManualResetEvent(false);
        private ManualResetEvent _stopExecuteWorkOrderEvent = new ManualResetEvent(false);
        private ManualResetEvent _stopRequestDiagnosisPackagesEvent = new ManualResetEvent(false);
        private ManualResetEvent _stopRequestWorkOrderDiagnosisPackagesEvent = new ManualResetEvent(false);

        /// <summary>
        /// Patient that OnGetOrCreateWorkOrderRequested prepares for the GetOrCreateWorkOrder
        /// callback.
        /// </summary>
        private IPatient _patient;
        /// <summary>
        /// Result slot shared by both work-order callbacks; each sets it to null before trying, so
        /// the caller can tell failure by a null or empty value.
        /// </summary>
        private string _workOrderId = "";
        /// <summary>
        /// Helpers created from _terminal by InitializeSdk and disposed by DisposeSdk or
        /// ReleaseSdk.
        /// </summary>
        private ISDKTerminalWorkOrder _sdkTerminalWorkOrder;
        private ISDKTerminalDiagnosisPackage _sdkTerminalDiagnosisPackage;

        #endregion

        /// <summary>
        /// Optional setting; when it is absent, WorkOrderEnable is never assigned and stays false.
        /// </summary>
        private BoolParameter _enableWorkOrderParameter;
    }
}
