/*
 * Connects the application to DICOM servers for storage, worklist queries, MPPS and printing,
 * using settings read from the system settings service. Every network operation wraps an SCU in a
 * DicomScuExecutor, adds it to one shared locked list while it runs, and removes it in a finally
 * block, so the task managers' Closing handlers and the upload switch can time out calls in
 * progress. Worklist and MPPS requests run as tasks on their own DicomTaskManager; worklist
 * studies stream back through events into an observable patient list that is changed on the main
 * dispatcher. PostInitialize must run after construction, because it fetches the live parameters
 * that StoreToScp, the request methods and print setup read. Separate test parameters start a
 * connection test when their enable flag turns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.Dicom.Print;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Dicom.Network.Scu;
using Alsaren.Models.Dicom.Network.Scu.MPPS;
using Alsaren.Models.Dicom.Network.Scu.Worklist;
using Alsaren.Models.Dicom.Network.SCU;
using Alsaren.Models.Dicom.Utilities;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.Dicom
{
    /// <summary>
    /// One executor list serves all four SCU kinds. Each cleanup path filters it by the type of the
    /// executor's DicomScu: the three task-manager Closing handlers for print, worklist and MPPS,
    /// and the EnableUpload setter for storage.
    /// </summary>
    public class DicomServiceImpl : IDicomService, IPostInitialize, IDicomPrintingManager
    {
        /// <summary>
        /// Each request method cancels all tasks of its manager before it queues a new one, so a
        /// new worklist or MPPS request always starts after the earlier ones of its kind are told
        /// to stop.
        /// </summary>
        private readonly DicomTaskManager _mppsTaskManager;
        private readonly DicomTaskManager _worklistTaskManager;

        /// <summary>
        /// Guards _executors. StoreToScp, TestScp, CreateMppsItem and AchieveWorkList add their
        /// executor before running and remove it in finally. Print code adds and removes its own
        /// executors through IDicomPrintingManager, so the list holds the operations a closing
        /// handler may need to time out.
        /// </summary>
        private readonly object _executorsLocker = new object();
        private readonly List<DicomScuExecutor> _executors = new List<DicomScuExecutor>();

        // The source of an exam item that is from worklist.
        private const string ExamSource = "Worklist";

        /// <summary>
        /// Created the first time DICOM print is enabled and then kept. Later setting changes
        /// reconfigure its PrintScu in place, and disabling print only unregisters it from the
        /// print service.
        /// </summary>
        private DicomPrinterProvider _printerProvider;
        /// <summary>
        /// Built in the constructor with this service. Its Enable flag follows the storage enable
        /// parameter and can also be set through EnableUpload.
        /// </summary>
        private DicomUploader _dicomUploader;

        /// <summary>
        /// Backing list for the read-only WorklistPatients view. The worklist task's changes go
        /// through UpdateWorklistPatients so they run on the main dispatcher. CloseWorklistRequest
        /// clears it directly on the calling thread.
        /// </summary>
        private CustomObservableCollection<PatientInfoProxy> _worklistPatients;
        public ReadOnlyObservableCollection<PatientInfoProxy> WorklistPatients { get; private set; }

        /// <summary>
        /// Set by a successful CreateMppsItem. CloseMppsRequest completes it and clears it only
        /// after Complete returns.
        /// </summary>
        private IMppsItem _mppsItem;

        #region System Interface Controll

        #region System Settings Parameters

        /// <summary>
        /// The live settings parameters below stay null until PostInitialize looks them up, so
        /// StoreToScp, RequestWorklist, RequestMpps and print handling depend on PostInitialize
        /// having run.
        /// </summary>
        private StringParameter _localTitleParameter;
        private StringParameter _localAddressParameter;
        private StringParameter _localPortParameter;

        private BoolParameter _enableStorageParameter;
        private StringParameter _storageScpTitleParameter;
        private StringParameter _storageScpAddressParameter;
        private StringParameter _storageScpPortParameter;

        private BoolParameter _enableWorklistParameter;
        private StringParameter _worklistScpTitleParameter;
        private StringParameter _worklistScpAddressParameter;
        private StringParameter _worklistScpPortParameter;
        /// <summary>
        /// When true, RequestWorklist sends the local AE title as the station AE filter. When
        /// false, it sends null.
        /// </summary>
        private BoolParameter _worklistSpecifyUserStation;
        private BoolParameter _worklistForceDateFormat;
        private StringParameter _worklistNameFormat;
        /// <summary>
        /// When true, the patient-name filter goes through ToSBC before the worklist query is sent.
        /// </summary>
        private BoolParameter _worklistPatientNameSbc;
        private BoolParameter _autoSuccessWhenEndOfSequence;

        private BoolParameter _enableMppsParameter;
        private StringParameter _mppsScpTitleParameter;
        private StringParameter _mppsScpAddressParameter;
        private StringParameter _mppsScpPortParameter;

        private BoolParameter _enablePrintParameter;
        private StringParameter _printScpTitleParameter;
        private StringParameter _printScpAddressParameter;
        private StringParameter _printScpPortParameter;

        #endregion

        #region Test System Settings Parameter

        /// <summary>
        /// The test parameters start with empty strings and false, and join the settings service
        /// only when PostInitialize adds them. TestWorklistScp, TestMppsScp, TestPrintScp and the
        /// non-manual TestStorageScp read them.
        /// </summary>
        private readonly StringParameter _localTitleTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMLocalTitleTest, string.Empty);
        private readonly StringParameter _localAddressTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMLocalAddressTest, string.Empty);
        private readonly StringParameter _localPortTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMLocalPortTest, string.Empty);

        private readonly BoolParameter _enableStorageTestParameter = RuntimeParameters.CreateBoolParameter(SysSettingParamKeys.DICOMEnableStorageTest, false);
        private readonly StringParameter _storageScpTitleTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMStorageSCPTitleTest, string.Empty);
        private readonly StringParameter _storageScpAddressTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMStorageSCPAddressTest, string.Empty);
        private readonly StringParameter _storageScpPortTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMStorageSCPPortTest, string.Empty);

        private readonly BoolParameter _enableWorklistTestParameter = RuntimeParameters.CreateBoolParameter(SysSettingParamKeys.DICOMEnableWorklistTest, false);
        private readonly StringParameter _worklistScpTitleTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMWorklistSCPTitleTest, string.Empty);
        private readonly StringParameter _worklistScpAddressTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMWorklistSCPAddressTest, string.Empty);
        private readonly StringParameter _worklistScpPortTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMWorklistSCPPortTest, string.Empty);

        private readonly BoolParameter _enableMppsTestParameter = RuntimeParameters.CreateBoolParameter(SysSettingParamKeys.DICOMEnableMppsTest, false);
        private readonly StringParameter _mppsScpTitleTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMMppsSCPTitleTest, string.Empty);
        private readonly StringParameter _mppsScpAddressTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMMppsSCPAddressTest, string.Empty);
        private readonly StringParameter _mppsScpPortTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMMppsSCPPortTest, string.Empty);

        private readonly BoolParameter _enablePrintTestParameter = RuntimeParameters.CreateBoolParameter(SysSettingParamKeys.DICOMEnablePrintTest, false);
        private readonly StringParameter _printScpTitleTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMPrintSCPTitleTest, string.Empty);
        private readonly StringParameter _printScpAddressTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMPrintSCPAddressTest, string.Empty);
        private readonly StringParameter _printScpPortTestParameter = RuntimeParameters.CreateStringParameter(SysSettingParamKeys.DICOMPrintSCPPortTest, string.Empty);

        #endregion

        public event EventHandler PrintEnableChanged;
        public event EventHandler StorageEnableChanged;
        public event EventHandler WorklistEnableChanged;
        public event EventHandler MppsEnableChanged;
        public event EventHandler RequestingWorklist;
        public event EventHandler<MppsEventArgs> MppsResponse;
        /// <summary>
        /// Raised once per worklist query from AchieveWorkList. A null exception in the args marks
        /// a query that finished, and an exception marks a connection, timeout or other failure.
        /// </summary>
        public event EventHandler<WorklistEventArgs> WorklistResponse;
        /// <summary>
        /// Raised with the matching PatientInfoProxy as the sender and empty args, not with this
        /// service as the sender.
        /// </summary>
        public event EventHandler CurrentPatientAchieved;

        public DicomTaskManager PrintTaskManager { get; private set; }

        /// <summary>
        /// Each enable flag is updated before its ...EnableChanged event fires, so handlers read
        /// the new value.
        /// </summary>
        public bool PrintEnable { get; private set; }

        public bool StorageEnable { get; private set; }

        public bool WorklistEnable { get; private set; }

        public bool MppsEnable { get; private set; }

        /// <summary>
        /// Reads and writes the uploader's Enable directly. Setting the same value does nothing.
        /// Turning it off also times out every storage executor in progress and removes it from the
        /// list. Turning it on has no other effect.
        /// </summary>
        public bool EnableUpload
        {
            get
            {
                return _dicomUploader.Enable;
            }
            set
            {
                if (_dicomUploader.Enable != value)
                {
                    _dicomUploader.Enable = value;

                    if (!value)
                    {
                        // try to close all the upload tasks.
                        var storageExecutors = _executors.Where((x) => x.DicomScu is DicomStorageScu).ToArray();
                        foreach (var storageExecutor in storageExecutors)
                        {
                            try
                            {
                                // If Timeout throws for one executor, the error is logged and the
                                // loop goes on. That executor is still removed afterwards.
                                storageExecutor.Timeout();
                            }
                            catch (Exception e)
                            {
                                Logger.WriteLineWarning("Error when StorageTaskManagerClosing: {0}", e.Message);
                            }

                            RemoveExecutor(storageExecutor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Timeouts in milliseconds, read once in the constructor and passed to
        /// DicomScuExecutor.ExecuteAction, so changing a resource value only affects instances
        /// built later.
        /// </summary>
        private int _scpTestTimeout;
        private int _scpStoreTimeout;
        private int _scpFindTimeout;
        private int _scpPrintTimeout;
        private int _scpMppsTimeout;

        #endregion

        public DicomServiceImpl()
        {
            // Runs before any SCU is created by the later calls of this service.
            DicomUtility.Initialize();

            // Each value comes from the DICOM resource section, and the literal is the fallback.
            // For example, SCPStoreTimeout falls back to 30 * 1000 * 60 = 1,800,000 ms.
            _scpTestTimeout = ResourceManager.GetValue("DICOM", "SCPTestTimeout", 10 * 1000); // 10 seconds
            _scpStoreTimeout = ResourceManager.GetValue("DICOM", "SCPStoreTimeout", 30 * 1000 * 60); // 30 minutes
            _scpFindTimeout = ResourceManager.GetValue("DICOM", "SCPFindTimeout", 30 * 1000); // 30 seconds
            // 15 * 1000 * 60 = 900,000 ms.
            _scpPrintTimeout = ResourceManager.GetValue("DICOM", "SCPPrintTimeout", 15 * 1000 * 60); // 15 minutes
            _scpMppsTimeout = ResourceManager.GetValue("DICOM", "SCPMppsTimeout", 20 * 1000); // 20 seconds

            // When a manager raises Closing, its handler times out and removes the executors of
            // the matching SCU type, so network calls in progress do not outlive the manager's
            // tasks.
            PrintTaskManager = new DicomTaskManager("DICOMPrint", ThreadPriority.Normal);
            PrintTaskManager.Closing += OnDicomPrintTaskManagerClosing;

            _worklistTaskManager = new DicomTaskManager("DICOMWorklist", ThreadPriority.Normal);
            _worklistTaskManager.Closing += OnWorklistTaskManagerClosing;

            _mppsTaskManager = new DicomTaskManager("DICOMMpps", ThreadPriority.Normal);
            _mppsTaskManager.Closing += OnMppsTaskManagerClosing;

            KeyActionSerilizeHelper.RegisterPrintConfigurationBuilder(new DicomPrintConfigurationBuilder(), true);

            // WorklistPatients wraps the same list, so consumers see every change but cannot add
            // or remove items themselves.
            _worklistPatients = new CustomObservableCollection<PatientInfoProxy>();
            WorklistPatients = _worklistPatients.AsReadOnly();

            // Storage settings drive the uploader's Enable once PostInitialize runs the storage
            // enable handler.
            _dicomUploader = new DicomUploader(this);
        }

        #region Executor controll

        /// <summary>
        /// Adds the executor without checking for duplicates. RemoveExecutor takes out one
        /// occurrence per call.
        /// </summary>
        private void AddExecutor(DicomScuExecutor executor)
        {
            lock (_executorsLocker)
            {
                _executors.Add(executor);
            }
        }

        private void RemoveExecutor(DicomScuExecutor executor)
        {
            lock (_executorsLocker)
            {
                // An executor that is no longer listed, for example one a closing handler already
                // removed, is skipped, so the finally blocks and closing handlers can both call
                // this for the same executor.
                if (_executors.Contains(executor))
                    _executors.Remove(executor);
            }
        }

        /// <summary>
        /// Returns an array snapshot filtered by SCU type T and taken under the lock, so callers
        /// can iterate it while RemoveExecutor or other threads change the list.
        /// </summary>
        private IEnumerable<DicomScuExecutor> GetExecutors<T>()
        {
            lock (_executorsLocker)
            {
                return _executors.Where((x) => x.DicomScu is T).ToArray();
            }
        }

        /// <summary>
        /// Times out and removes each print executor in progress. A Timeout failure is logged as a
        /// warning and does not stop the rest of the loop.
        /// </summary>
        private void OnDicomPrintTaskManagerClosing(object sender, EventArgs e)
        {
            var printExecutors = GetExecutors<DicomPrintScu>();
            foreach (var printExecutor in printExecutors)
            {
                try
                {
                    if (printExecutor != null)
                        printExecutor.Timeout();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineWarning("Error when DicomPrintTaskManagerClosing: {0}", ex.Message);
                }
                RemoveExecutor(printExecutor);
            }
        }

        /// <summary>
        /// Also called directly by CloseWorklistRequest with a null sender, before that method
        /// cancels the worklist tasks.
        /// </summary>
        private void OnWorklistTaskManagerClosing(object sender, EventArgs e)
        {
            var worklistExecutors = GetExecutors<DicomWorklistScu>();
            foreach (var worklistExecutor in worklistExecutors)
            {
                try
                {
                    if (worklistExecutor != null)
                    {
                        worklistExecutor.Timeout();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineWarning("Error when WorklistTaskManagerClosing: {0}", ex.Message);
                }

                RemoveExecutor(worklistExecutor);
            }
        }

        /// <summary>
        /// Same pattern as the other closing handlers, but Timeout failures are logged as errors.
        /// CloseMppsRequest calls it directly before cancelling tasks and completing the MPPS item.
        /// </summary>
        private void OnMppsTaskManagerClosing(object sender, EventArgs e)
        {
            var worklistExecutors = GetExecutors<DicomMppsScu>();
            foreach (var worklistExecutor in worklistExecutors)
            {
                try
                {
                    if (worklistExecutor != null)
                    {
                        worklistExecutor.Timeout();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Error when MppsTaskManagerClosing: {0}", ex.Message);
                }

                RemoveExecutor(worklistExecutor);
            }
        }

        #endregion

        #region Public Function

        #region Test System Interface Supports

        /// <summary>
        /// The manual check means testing removable storage device exported enviroment, which value from system setting
        /// </summary>
        public bool TestStorageScp(bool isManualCheck = false)
        {
            // Defaults stay in place for any value that cannot be read: empty titles and address,
            // and port 0.
            string localTitle = string.Empty, serverTitle = string.Empty, serverAdress = string.Empty;
            int port = 0;

            // The non-manual path reads the test parameters. The manual path looks up the live
            // storage settings by key, and uses each one only if it exists as a StringParameter.
            if (!isManualCheck)
            {
                localTitle = _localTitleTestParameter.Value;
                serverTitle = _storageScpTitleTestParameter.Value;
                serverAdress = _storageScpAddressTestParameter.Value;
                // TryParse leaves port at 0 for an empty or non-numeric string, so this method
                // does not throw on a bad port.
                int.TryParse(_storageScpPortTestParameter.Value, out port);
            }
            else
            {
                // If the settings service is missing, every value keeps its default and the test
                // still runs against them.
                var sysService = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (sysService != null)
                {
                    var pTitle = sysService.Parameters.TryGetItem("DICOMLocalTitle") as StringParameter;
                    if (pTitle != null)
                    {
                        localTitle = pTitle.Value;
                    }

                    var pSerTitle = sysService.Parameters.TryGetItem("DICOMStorageSCPTitle") as StringParameter;
                    if (pSerTitle != null)
                    {
                        serverTitle = pSerTitle.Value;
                    }

                    var pSerAddress = sysService.Parameters.TryGetItem("DICOMStorageSCPAddress") as StringParameter;
                    if (pSerAddress != null)
                    {
                        serverAdress = pSerAddress.Value;
                    }

                    var pPort = sysService.Parameters.TryGetItem("DICOMStorageSCPPort") as StringParameter;
                    if (pPort != null)
                    {
                        int.TryParse(pPort.Value, out port);
                    }
                }
            }

            // True only when the SCU's own test reports success within _scpTestTimeout.
            return TestScp<DicomStorageScu>("TestStorageSCP", serverAdress, port, localTitle, serverTitle);
        }

        public bool TestWorklistScp()
        {
            var localTitle = _localTitleTestParameter.Value;
            var serverTitle = _worklistScpTitleTestParameter.Value;
            var serverAddress = _worklistScpAddressTestParameter.Value;
            // Convert.ToInt32 throws FormatException on an empty or non-numeric port string. This
            // happens before TestScp's try block, so the exception leaves this method; the MPPS
            // and print tests behave the same way.
            var port = Convert.ToInt32(_worklistScpPortTestParameter.Value);

            return TestScp<DicomWorklistScu>("TestWorklsitSCP", serverAddress, port, localTitle, serverTitle);
        }

        public bool TestMppsScp()
        {
            var localTitle = _localTitleTestParameter.Value;
            var serverTitle = _mppsScpTitleTestParameter.Value;
            var serverAddress = _mppsScpAddressTestParameter.Value;
            var port = Convert.ToInt32(_mppsScpPortTestParameter.Value);

            return TestScp<DicomMppsScu>("TestMppsSCP", serverAddress, port, localTitle, serverTitle);
        }

        public bool TestPrintScp()
        {
            var localTitle = _localTitleTestParameter.Value;
            var serverTitle = _printScpTitleTestParameter.Value;
            var serverAddress = _printScpAddressTestParameter.Value;
            var port = Convert.ToInt32(_printScpPortTestParameter.Value);

            return TestScp<DicomPrintScu>("TestPrintSCP", serverAddress, port, localTitle, serverTitle);
        }

        #endregion

        /// <summary>
        /// Stores one file and blocks until ExecuteAction returns, waiting up to the store timeout.
        /// It returns true only when Store finished without throwing and ExecuteAction did not
        /// throw either.
        /// </summary>
        public bool StoreToScp(string fileName)
        {
            var result = false;

            var localTitle = _localTitleParameter.Value;
            var serverTitle = _storageScpTitleParameter.Value;
            var serverAdress = _storageScpAddressParameter.Value;
            // Unlike the worklist and MPPS tasks, which use TryParse, an empty or non-numeric port
            // here throws FormatException before the executor is created.
            var port = Convert.ToInt32(_storageScpPortParameter.Value);
            var storageScu = DicomScu.CreateScu<DicomStorageScu>();
            storageScu.ScpAet = serverTitle;
            storageScu.ScpHost = serverAdress;
            storageScu.ScpPort = port;
            storageScu.LocalAet = localTitle;

            // The lambda logs Store errors itself and leaves result false, so those errors never
            // reach ExecuteAction.
            var executor = new DicomScuExecutor(storageScu, "StoreToScp", () =>
            {
                try
                {
                    storageScu.Store(fileName);
                    result = true;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Store to SCP error:{0}", ex.Message);
                }
            });

            AddExecutor(executor);
            try
            {
                // If ExecuteAction throws, for example on timeout, result is forced to false even
                // if the lambda had already set it. The executor is removed in every case.
                executor.ExecuteAction(_scpStoreTimeout);
            }
            catch (Exception e)
            {
                result = false;
                Logger.WriteLineError(e.Message);
            }
            finally
            {
                RemoveExecutor(executor);
            }

            return result;
        }

        #endregion

        #region Event Function

        /// <summary>
        /// Each raiser copies the handler to a local before the null check, so a subscriber removed
        /// on another thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnPrintEnableChanged()
        {
            var handler = PrintEnableChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnStorageEnableChanged()
        {
            var handler = StorageEnableChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnWorklistEnableChanged()
        {
            var handler = WorklistEnableChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnMppsEnableChanged()
        {
            var handler = MppsEnableChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs once after construction. It registers the test parameters, fetches the live
        /// parameters, attaches the change handlers and calls each enable handler once, so the
        /// flags, events, uploader and print provider match the stored settings. A second call
        /// would subscribe every handler twice.
        /// </summary>
        public void PostInitialize()
        {
            var settingService = ServiceManager.Instance.GetService<ISystemSettingManager>();

            #region add test settings parameters & bindValueChanged delegate

            settingService.Parameters.Add(_localTitleTestParameter);
            settingService.Parameters.Add(_localAddressTestParameter);
            settingService.Parameters.Add(_localPortTestParameter);

            settingService.Parameters.Add(_enableStorageTestParameter);
            settingService.Parameters.Add(_storageScpTitleTestParameter);
            settingService.Parameters.Add(_storageScpAddressTestParameter);
            settingService.Parameters.Add(_storageScpPortTestParameter);

            settingService.Parameters.Add(_enableWorklistTestParameter);
            settingService.Parameters.Add(_worklistScpTitleTestParameter);
            settingService.Parameters.Add(_worklistScpAddressTestParameter);
            settingService.Parameters.Add(_worklistScpPortTestParameter);

            settingService.Parameters.Add(_enableMppsTestParameter);
            settingService.Parameters.Add(_mppsScpTitleTestParameter);
            settingService.Parameters.Add(_mppsScpAddressTestParameter);
            settingService.Parameters.Add(_mppsScpPortTestParameter);

            settingService.Parameters.Add(_enablePrintTestParameter);
            settingService.Parameters.Add(_printScpTitleTestParameter);
            settingService.Parameters.Add(_printScpAddressTestParameter);
            settingService.Parameters.Add(_printScpPortTestParameter);

            // Each test runs only when its enable flag becomes true, and it sets the flag back to
            // false when the test fails.
            _enableStorageTestParameter.ValueChanged += OnEnableStorageTestParameterValueChanged;
            _enableWorklistTestParameter.ValueChanged += OnEnableWorklistTestParameterValueChanged;
            _enableMppsTestParameter.ValueChanged += OnEnableMppsTestParameterValueChanged;
            _enablePrintTestParameter.ValueChanged += OnEnablePrintTestParameterValueChanged;

            #endregion

            // The live parameters are fetched with GetItem after the test parameters are added.
            // The handlers attached below read them on every change.
            _localTitleParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalTitle);
            _localAddressParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalAddress);
            _localPortParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMLocalPort);

            _enableStorageParameter = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnableStorage);
            _storageScpTitleParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMStorageSCPTitle);
            _storageScpAddressParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMStorageSCPAddress);
            _storageScpPortParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMStorageSCPPort);

            _enableWorklistParameter = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnableWorklist);
            _worklistScpTitleParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMWorklistSCPTitle);
            _worklistScpAddressParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMWorklistSCPAddress);
            _worklistScpPortParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMWorklistSCPPort);
            _worklistSpecifyUserStation = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.WorklistSpecifyUserStation);
            _worklistForceDateFormat = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.WorklistForceDateFormat);
            _worklistNameFormat = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.WorklistNameFormat);
            _worklistPatientNameSbc = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.WorklistPatientNameSBC);
            _autoSuccessWhenEndOfSequence = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.AutoSuccessWhenEndOfSequence);

            _enableMppsParameter = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnableMpps);
            _mppsScpTitleParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMMppsSCPTitle);
            _mppsScpAddressParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMMppsSCPAddress);
            _mppsScpPortParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMMppsSCPPort);

            _enablePrintParameter = settingService.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnablePrint);
            _printScpTitleParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMPrintSCPTitle);
            _printScpAddressParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMPrintSCPAddress);
            _printScpPortParameter = settingService.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMPrintSCPPort);

            _enableStorageParameter.ValueChanged += OnEnableStorageParameterValueChanged;
            // Calling the handler directly applies the stored value at start-up, so StorageEnable
            // and the uploader are correct without waiting for a change.
            OnEnableStorageParameterValueChanged(_enableStorageParameter, EventArgs.Empty);

            _enableWorklistParameter.ValueChanged += OnEnableWorklistParameterValueChanged;
            OnEnableWorklistParameterValueChanged(_enableWorklistParameter, EventArgs.Empty);

            _enableMppsParameter.ValueChanged += OnEnableMppsParameterValueChanged;
            OnEnableMppsParameterValueChanged(_enableMppsParameter, EventArgs.Empty);

            // All four print parameters share one handler. A change to any of enable, title,
            // address or port rebuilds the printer settings from all four current values.
            _enablePrintParameter.ValueChanged += OnPrintParameterValueChanged;
            _printScpTitleParameter.ValueChanged += OnPrintParameterValueChanged;
            _printScpAddressParameter.ValueChanged += OnPrintParameterValueChanged;
            _printScpPortParameter.ValueChanged += OnPrintParameterValueChanged;
            OnPrintParameterValueChanged(_enablePrintParameter, EventArgs.Empty);

            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();
            // The archive service's store request is answered synchronously by StoreToScp through
            // StoreDicomFilesToServer.
            archiveService.StoreFilesToDicomServer += StoreDicomFilesToServer;

            // Export to the DICOM server is allowed only when a storage test with the live
            // settings succeeds.
            archiveService.RegisterCanExportAndConvertChecker(ExportMedia.DcmServer, () => TestStorageScp(true));
        }

        private void OnEnableStorageParameterValueChanged(object sender, EventArgs eventArgs)
        {
            // The flag is set and the event raised before the uploader changes, so
            // StorageEnableChanged handlers reading EnableUpload still see the old value. This
            // path sets the uploader's Enable directly and does not time out storage executors the
            // way the EnableUpload setter does.
            StorageEnable = _enableStorageParameter.Value;
            OnStorageEnableChanged();
            _dicomUploader.Enable = StorageEnable;
        }

        private void OnEnableWorklistParameterValueChanged(object sender, EventArgs eventArgs)
        {
            WorklistEnable = _enableWorklistParameter.Value;
            OnWorklistEnableChanged();
        }

        private void OnEnableMppsParameterValueChanged(object sender, EventArgs eventArgs)
        {
            MppsEnable = _enableMppsParameter.Value;
            OnMppsEnableChanged();
        }

        /// <summary>
        /// Called for each change to any of the four print parameters and once from PostInitialize.
        /// It configures and registers the provider when print is on, and unregisters it when print
        /// is off.
        /// </summary>
        private void OnPrintParameterValueChanged(object sender, EventArgs e)
        {
            var printService = ServiceManager.Instance.GetService<IPrintService>();
            if (_enablePrintParameter.Value)
            {
                var localTitle = _localTitleParameter.Value;
                var serverTitle = _printScpTitleParameter.Value;
                var serverAddress = _printScpAddressParameter.Value;
                // An empty port string becomes 0. A non-empty, non-numeric string still makes
                // Convert.ToInt32 throw FormatException.
                var port = string.IsNullOrEmpty(_printScpPortParameter.Value) ? 0 : Convert.ToInt32(_printScpPortParameter.Value);

                DicomPrintScu printScu;
                // The SCU and provider are built only on the first enable, and PrintTimeout is set
                // only here. Later calls reuse _printerProvider.PrintScu.
                if (_printerProvider == null)
                {
                    printScu = DicomScu.CreateScu<DicomPrintScu>();
                    printScu.PrintTimeout = _scpPrintTimeout;

                    _printerProvider = new DicomPrinterProvider(printScu);
                }
                else
                {
                    printScu = _printerProvider.PrintScu;
                }
                // Connection settings are copied on every call, so the registered provider picks
                // up new values without being registered again.
                printScu.LocalAet = localTitle;
                printScu.ScpAet = serverTitle;
                printScu.ScpHost = serverAddress;
                printScu.ScpPort = port;

                #region Add Dicom Print Provider

                // Registers only when this provider is not already in PrinterProviders, so
                // repeated setting changes do not add it twice.
                if (printService.PrinterProviders.All((x) => x != _printerProvider))
                {
                    printService.RegisterProvider(_printerProvider, true);
                }

                #endregion
            }
            else
            {
                // Disabling keeps the provider instance, so enabling again reuses the same SCU and
                // provider.
                if (_printerProvider != null)
                {
                    printService.RegisterProvider(_printerProvider, false);
                }
            }
            // PrintEnable changes after the provider is registered or unregistered, so
            // PrintEnableChanged handlers see the provider state that matches the flag.
            PrintEnable = _enablePrintParameter.Value;
            OnPrintEnableChanged();
        }

        #region Private Method

        /// <summary>
        /// Builds an SCU of type T with the given endpoint and runs its connection test in an
        /// executor, waiting up to _scpTestTimeout (10,000 ms by default). Any exception, from the
        /// test itself or from ExecuteAction, gives false.
        /// </summary>
        private bool TestScp<T>(string testName, string host, int port, string localAeTitle, string serverAeTitle) where T : DicomScu
        {
            var result = false;

            var scu = DicomScu.CreateScu<T>();
            scu.ScpAet = serverAeTitle;
            scu.ScpHost = host;
            scu.ScpPort = port;
            scu.LocalAet = localAeTitle;

            // The captured result is written from the executor's action and read after
            // ExecuteAction returns.
            var executor = new DicomScuExecutor(scu, testName, () =>
            {
                try
                {
                    result = scu.TestScp();
                }
                catch (Exception e)
                {
                    Logger.WriteLineError(e.Message);
                    result = false;
                }
            });

            AddExecutor(executor);

            try
            {
                executor.ExecuteAction(_scpTestTimeout);
            }
            catch (Exception e)
            {
                Logger.WriteLineError(e.Message);
                result = false;
            }
            finally
            {
                RemoveExecutor(executor);
            }
            return result;
        }

        #region Store to Dicom Interface Services

        /// <summary>
        /// The request to store the files, which contain fileName, into scp.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StoreDicomFilesToServer(object sender, StoreFilesToDicomServerEventArgs e)
        {
            // The event args carry the result back to the archive service, so the raiser reads
            // e.Result after the event returns.
            e.Result = StoreToScp(e.FilePath);
        }

        #endregion

        #region Test Settings Event Method

        private void OnEnableStorageTestParameterValueChanged(object sender, EventArgs e)
        {
            if (_enableStorageTestParameter.Value)
            {
                RunStorageTest();
            }
        }

        /// <summary>
        /// Resetting the flag on failure cannot start another test, because the change handler acts
        /// only on a true value.
        /// </summary>
        private void RunStorageTest()
        {
            var result = TestStorageScp();

            if (!result)
            {
                _enableStorageTestParameter.Value = false;
            }
        }

        private void OnEnableWorklistTestParameterValueChanged(object sender, EventArgs e)
        {
            if (_enableWorklistTestParameter.Value)
            {
                RunWorklistTest();
            }
        }

        private void RunWorklistTest()
        {
            var result = TestWorklistScp();

            if (!result)
            {
                _enableWorklistTestParameter.Value = false;
            }
        }

        private void OnEnableMppsTestParameterValueChanged(object sender, EventArgs e)
        {
            if (_enableMppsTestParameter.Value)
            {
                RunMppsTest();
            }
        }

        private void RunMppsTest()
        {
            var result = TestMppsScp();

            if (!result)
            {
                _enableMppsTestParameter.Value = false;
            }
        }

        private void OnEnablePrintTestParameterValueChanged(object sender, EventArgs eventArgs)
        {
            if (_enablePrintTestParameter.Value)
            {
                RunPrintTest();
            }
        }

        private void RunPrintTest()
        {
            var result = TestPrintScp();

            if (!result)
            {
                _enablePrintTestParameter.Value = false;
            }
        }

        #endregion

        #endregion

        #endregion

        #region IDicomPrintingManager Members

        /// <summary>
        /// Lets print code register its executors, so the print task manager's Closing handler can
        /// time them out. A null executor is ignored.
        /// </summary>
        void IDicomPrintingManager.AddPrintExecutor(DicomScuExecutor executor)
        {
            if (executor != null)
            {
                this.AddExecutor(executor);
            }
        }

        void IDicomPrintingManager.RemovePrintExecutor(DicomScuExecutor executor)
        {
            if (executor != null)
            {
                this.RemoveExecutor(executor);
            }
        }

        #endregion

        #region IDicomService Members

        /// <summary>
        /// Closes any earlier MPPS request first, which includes completing its item, and then
        /// queues CreateMppsItem with the exam as the task's tag.
        /// </summary>
        public void RequestMpps(ExamInfo exam)
        {
            CloseMppsRequest();

            _mppsTaskManager.StartNewTaskProxy("RequestMpps", CreateMppsItem, null, exam);
        }

        /// <summary>
        /// The steps run in this order: time out the MPPS executors in progress, cancel the queued
        /// or running MPPS tasks, then complete the current item.
        /// </summary>
        public void CloseMppsRequest()
        {
            OnMppsTaskManagerClosing(null, EventArgs.Empty);
            _mppsTaskManager.CancelAllTasks();
            if (_mppsItem != null)
            {
                Exception exp = null;
                try
                {
                    // _mppsItem is cleared only after Complete returns, so if Complete throws the
                    // item stays set and the next close tries to complete it again.
                    _mppsItem.Complete();
                    _mppsItem = null;
                }
                catch (SocketException)
                {
                    exp = new DicomMppsConnectionException();
                }
                catch (TimeoutException)
                {
                    exp = new DicomMppsTimeoutException();
                }
                catch (Exception e)
                {
                    exp = new DicomMppsException(e.Message);
                }
                finally
                {
                    DisplayMppsException("CloseMppsRequest", exp);
                }
            }
        }

        /// <summary>
        /// Accepts an exam only if ExtraInfo parses to an ExtraInfo root with at least three Info
        /// children, and no Info named Source has an empty value. CreateExamExtrInfo writes this
        /// shape. Three Info nodes with no Source node at all still pass. Any parse error, or an
        /// Info node missing its name or value attribute, is caught, logged and gives false.
        /// </summary>
        private bool ExamChecked(ExamInfo exam)
        {
            if (!string.IsNullOrEmpty(exam.ExtraInfo))
            {
                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.LoadXml(exam.ExtraInfo);
                    XmlNode xNode = xDoc.SelectSingleNode("ExtraInfo");

                    if (xNode == null) return false;
                    XmlNodeList xList = xNode.SelectNodes("Info");
                    if (xList == null) return false;
                    if (xList.Count < 3) return false;

                    foreach (XmlNode node in xList)
                    {
                        if (node.Attributes != null && node.Attributes["name"].Value == "Source")
                        {
                            if (string.IsNullOrEmpty(node.Attributes["value"].Value))
                            {
                                // The source is not collected by worklist
                                return false;
                            }
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("MPPS - Parse Exam.ExtraInfo exception when do ExamChecked:{0}", ex);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Task body queued by RequestMpps. An exam that fails ExamChecked is skipped silently,
        /// with no status message.
        /// </summary>
        private void CreateMppsItem(UtilityService.TaskProxy taskProxy)
        {
            var exam = (ExamInfo)taskProxy.Tag;
            if (!ExamChecked(exam))
                return;

            var serverAddress = _mppsScpAddressParameter.Value;
            var port = 0;
            // A missing or non-numeric port leaves 0 instead of throwing.
            int.TryParse(_mppsScpPortParameter.GetAsString(), out port);
            var localTitle = _localTitleParameter.Value;
            var serverTitle = _mppsScpTitleParameter.Value;

            var scu = DicomScu.CreateScu<DicomMppsScu>();
            scu.ScpHost = serverAddress;
            scu.ScpPort = port;
            scu.LocalAet = localTitle;
            scu.ScpAet = serverTitle;

            Exception exception = null;

            // The action writes the shared _mppsItem field, and CloseMppsRequest later completes
            // it.
            var exector = new DicomScuExecutor(scu, "CreateMppsItem", () =>
            {
                try
                {
                    _mppsItem = scu.CreateMppsItem(exam);
                }
                catch (SocketException)
                {
                    exception = new DicomMppsConnectionException();
                }
                catch (Exception e)
                {
                    exception = new DicomMppsException(e.Message);
                }
            });
            AddExecutor(exector);
            try
            {
                // On a TimeoutException, Abort stops the SCU's connection before the timeout error
                // is recorded. The finally block then removes the executor and reports whichever
                // exception was set, or nothing on success.
                exector.ExecuteAction(_scpMppsTimeout);
            }
            catch (TimeoutException)
            {
                scu.Abort();
                exception = new DicomMppsTimeoutException();
            }
            catch (Exception e)
            {
                exception = new DicomMppsException(e.Message);
            }
            finally
            {
                RemoveExecutor(exector);
                DisplayMppsException("CreateMppsItem", exception);
            }
        }

        /// <summary>
        /// Does nothing for a null exception. Otherwise it logs the raw message, chooses a
        /// translated text by exception type, force-logs that text and shows it in the status
        /// display if that service exists.
        /// </summary>
        private void DisplayMppsException(string behavior, Exception exception)
        {
            if (exception != null)
            {
                Logger.WriteLineError("MPPS - {0} Exception: {1}", behavior, exception.Message);

                string errorMessage;
                if (exception is DicomMppsConnectionException)
                {
                    errorMessage = TranslateHelper.Translate("DICOMMpps.ConnectionError", true, false);
                }
                else if (exception is DicomMppsTimeoutException)
                {
                    errorMessage = TranslateHelper.Translate("DICOMMpps.TimeoutError", true, false);
                }
                else
                {
                    errorMessage = TranslateHelper.Translate("DICOMMpps.SendRequestFailed", true, false);
                }
                Logger.ForceWriteLine(errorMessage);

                var statusInfo = ServiceManager.Instance.GetService<IStatusInfoDisplay>();

                if (statusInfo != null)
                {
                    statusInfo.StatusText = errorMessage;
                }
            }
        }

        /// <summary>
        /// The station name is always sent as null, and the station AE is the local title only when
        /// the specify-user-station setting is on. Modality defaults to "US".
        /// </summary>
        public void RequestWorklist(DateTime dateTimeMin, DateTime dateTimeMax, string patientId = null, string patientName = null, string modality = "US")
        {
            // Closing first stops the earlier query's executor, cancels its tasks and empties the
            // patient list before the new task is queued.
            CloseWorklistRequest();

            var stationName = (string)null;
            var stationAe = _worklistSpecifyUserStation.Value ? _localTitleParameter.Value : null;
            _worklistTaskManager.StartNewTaskProxy("RequestWorklist", AchieveWorkList, null,
                                                   new WorklistTaskContext()
                                                   {
                                                       DateTimeMin = dateTimeMin,
                                                       DateTimeMax = dateTimeMax,
                                                       PatientId = patientId,
                                                       PatientName = patientName,
                                                       StationAe = stationAe,
                                                       StationName = stationName,
                                                       Modality = modality,
                                                   });
        }

        /// <summary>
        /// Clears the list on the calling thread rather than through UpdateWorklistPatients.
        /// </summary>
        public void CloseWorklistRequest()
        {
            OnWorklistTaskManagerClosing(null, EventArgs.Empty);
            _worklistTaskManager.CancelAllTasks();
            ClearWorklist();
        }

        /// <summary>
        /// Raised from the thread that runs AchieveWorkList, without going through the main
        /// dispatcher.
        /// </summary>
        private void OnWoklistResponse(WorklistEventArgs args)
        {
            var handler = WorklistResponse;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Converts to full-width characters: a space becomes U+3000, and every other character
        /// below 127 is shifted up by 65248. For example, 'A' (65) becomes 65313, which is U+FF21.
        /// Characters at 127 or above are left unchanged.
        /// </summary>
        private string ToSBC(string input)
        {
            char[] c = input.ToCharArray();

            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == ' ')
                {
                    c[i] = '\u3000';
                }
                else if (c[i] < 127)
                {
                    c[i] = (char)(c[i] + 65248);
                }
            }
            return new string(c);
        }

        protected virtual void OnRequestingWorklist()
        {
            var handler = RequestingWorklist;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Task body queued by RequestWorklist. It raises RequestingWorklist, shows a loading
        /// status, clears the list on the dispatcher, runs the query with _scpFindTimeout, and
        /// reports the outcome through WorklistResponse.
        /// </summary>
        private void AchieveWorkList(UtilityService.TaskProxy taskProxy)
        {
            OnRequestingWorklist();

            var statusInfo = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
            if (statusInfo != null)
            {
                statusInfo.StatusText = TranslateHelper.Translate("DICOMWorklist.LoadPatients", true, false);
            }

            var taskContext = (WorklistTaskContext)taskProxy.Tag;
            var serverAddress = _worklistScpAddressParameter.Value;
            var port = 0;
            int.TryParse(_worklistScpPortParameter.GetAsString(), out port);
            var localTitle = _localTitleParameter.Value;
            var serverTitle = _worklistScpTitleParameter.Value;
            // Server settings and the SBC option are read when the task runs, not when
            // RequestWorklist was called.
            var patientNameSBC = _worklistPatientNameSbc.Value;

            var scu = DicomScu.CreateScu<DicomWorklistScu>();
            scu.ScpHost = serverAddress;
            scu.ScpPort = port;
            scu.LocalAet = localTitle;
            scu.ScpAet = serverTitle;

            // The handler binds this task's proxy, so each study callback can check whether this
            // particular request was cancelled. It is unsubscribed in finally, so later studies
            // from the SCU are no longer delivered here.
            var handler = new StudyAchieveHandler(taskProxy, OnStudyAchieved);

            scu.StudyAchieved += handler.OnStudyAchieved;
            var executor = new DicomScuExecutor(scu, "AchieveWorkList", () =>
            {
                // Convert PatientName to SBC
                string pName = taskContext.PatientName;
                // The name filter is converted only when the SBC setting is on and a name was
                // given. Null or empty names go through unchanged.
                if (patientNameSBC && !string.IsNullOrEmpty(pName))
                {
                    var oldName = pName;
                    pName = ToSBC(pName);

                    Logger.WriteLineInfo("Convert patient name {0} to {1}", oldName, pName);
                }

                try
                {
                    scu.SendWorkListRequest(taskContext.DateTimeMin, taskContext.DateTimeMax, taskContext.PatientId, pName, taskContext.StationAe, taskContext.StationName, taskContext.Modality, _worklistForceDateFormat.Value, _autoSuccessWhenEndOfSequence.Value);
                    // Reaching this line means the query returned without throwing, so success is
                    // reported with a null exception.
                    OnWoklistResponse(new WorklistEventArgs(null));
                }
                catch (SocketException)
                {
                    OnWoklistResponse(new WorklistEventArgs(new DicomWorklistConnectionException()));
                }
                catch (Exception e)
                {
                    OnWoklistResponse(new WorklistEventArgs(new DicomWorklistException(e.Message)));
                }
            });
            AddExecutor(executor);

            try
            {
                // The list is emptied on the dispatcher before the query starts, so studies from
                // this request are not mixed with earlier results.
                UpdateWorklistPatients(ClearWorklist);
                executor.ExecuteAction(_scpFindTimeout);
            }
            catch (TimeoutException)
            {
                // On a TimeoutException, the SCU is aborted and a timeout exception is reported in
                // place of the null-exception success event.
                scu.Abort();
                OnWoklistResponse(new WorklistEventArgs(new DicomWorklistTimeoutException()));
            }
            catch (Exception e)
            {
                OnWoklistResponse(new WorklistEventArgs(new DicomWorklistException(e.Message)));
            }
            finally
            {
                scu.StudyAchieved -= handler.OnStudyAchieved;
                RemoveExecutor(executor);
            }
        }

        /// <summary>
        /// Adds each received study to the list. If a patient with the same PatientId is already
        /// listed, the study is merged into that patient as an exam. Otherwise a new patient is
        /// built and added. For example, two studies for ID 123 give one patient with two exams. If
        /// the task is cancelled or missing, the list is left unchanged.
        /// </summary>
        private void OnStudyAchieved(UtilityService.TaskProxy taskProxy, StudyArgs args)
        {
            if (args != null && args.Study != null)
            {
                var patientProxy = _worklistPatients.FirstOrDefault(x => x.Patient.PatientId == args.Study.Patient.PatientId);
                if (patientProxy != null && taskProxy != null && !taskProxy.CancellTokenSource.IsCancellationRequested)
                {
                    this.UpdateWorklistPatients(() =>
                    {
                        PatientInfo patientInfo = patientProxy.Patient;
                        TransferWorkListStudyToExamInfo(args.Study, ref patientInfo);
                    });
                }
                else
                {
                    // This branch also runs for a listed patient when the task is cancelled. The
                    // patient is then built but never added.
                    PatientInfo patient = TransferWorkListPatientToPatientInfo(args.Study.Patient);
                    PatientInfoProxy proxy = new PatientInfoProxy(patient.Pkey, 0) { Patient = patient };
                    if (taskProxy != null && !taskProxy.CancellTokenSource.IsCancellationRequested)
                    {
                        this.UpdateWorklistPatients(() =>
                        {
                            _worklistPatients.Add(proxy);
                            // Only newly added patients are checked against the running exam.
                            // Studies merged into an existing patient never raise
                            // CurrentPatientAchieved.
                            if (MatchedCurrentPatient(patient))
                            {
                                OnCurrentPatientAchieved(proxy);
                            }
                        });
                    }
                }
            }
        }

        private void OnCurrentPatientAchieved(PatientInfoProxy patientInfoProxy)
        {
            var handler = this.CurrentPatientAchieved;
            if (handler != null)
            {
                handler(patientInfoProxy, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True when the running exam's patient has the same PatientId and shares at least one
        /// ExamId with this patient's Worklist-sourced exams. For example, a worklist patient with
        /// exam S1 matches a current patient whose exams include S1. Without a current patient it
        /// returns false.
        /// </summary>
        private bool MatchedCurrentPatient(PatientInfo patientInfo)
        {
            var runningPatient = ServiceManager.Instance.GetService<IRunningExam>();
            var currentPatient = runningPatient.CurrentPatient;
            if (currentPatient != null)
            {
                if (patientInfo.PatientId == currentPatient.PatientId)
                {
                    var workListExams = patientInfo.ExamInfos.Where(x => x.Source == ExamSource).ToList();
                    return workListExams.Any(exam => currentPatient.ExamInfos.FirstOrDefault(x => x.ExamId == exam.ExamId) != null);
                }
            }

            return false;
        }

        private void ClearWorklist()
        {
            _worklistPatients.Clear();
        }

        /// <summary>
        /// Runs the action inline on the main dispatcher thread, and otherwise calls Invoke, which
        /// blocks until the dispatcher has run it. Worklist callbacks therefore wait for the UI
        /// thread.
        /// </summary>
        private void UpdateWorklistPatients(Action action)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                ServiceManager.MainDispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Builds a new PatientInfo with a fresh Guid key, fills in the name according to the
        /// configured format, and converts every study of the worklist patient into an exam.
        /// </summary>
        private PatientInfo TransferWorkListPatientToPatientInfo(Patient wlPatient)
        {
            PatientInfo patient = new PatientInfo(Guid.NewGuid()) { PatientId = wlPatient.PatientId, BirthDay = wlPatient.PatientBirthDate };
            ParseNameText(patient, wlPatient.PatientName, _worklistNameFormat.Value);

            // Only the exact strings "M" and "F" set a gender. Any other value, including lower
            // case or null, leaves Gender at its default.
            if (string.CompareOrdinal("M", wlPatient.PatientSex) == 0)
            {
                patient.Gender = GenderType.Male;
            }
            else if (string.CompareOrdinal("F", wlPatient.PatientSex) == 0)
            {
                patient.Gender = GenderType.Female;
            }

            if (wlPatient.Studys.Count > 0)
            {
                foreach (var wlStudy in wlPatient.Studys)
                {
                    TransferWorkListStudyToExamInfo(wlStudy, ref patient);
                }
            }

            // LastDate is cleared for patients that come from the worklist.
            patient.LastDate = null;

            return patient;
        }

        /// <summary>
        /// Splits a DICOM-style person name on '^'. The format string picks the part order. With
        /// "FamilyName^FirstName", "Doe^John^Q" gives Family=Doe, First=John, Middle=Q. With any
        /// other format the family name comes last: First=Doe, Middle=John, Family=Q. Parts after the
        /// third are ignored. A null or empty name leaves every name field untouched.
        /// </summary>
        private void ParseNameText(PatientInfo patient, string fullName, string format)
        {
            if (!String.IsNullOrEmpty(fullName))
            {
                var arr = fullName.Split('^');
                if (arr.Length == 1)
                {
                    // A single part is the first component: FamilyName when the format is
                    // FamilyName-first, and FirstName otherwise.
                    if (format == "FamilyName^FirstName")
                    {
                        patient.FamilyName = fullName;
                    }
                    else
                    {
                        patient.FirstName = fullName;
                    }
                }
                else if (arr.Length == 2)
                {
                    if (format == "FamilyName^FirstName")
                    {
                        patient.FamilyName = arr[0];
                        patient.FirstName = arr[1];
                    }
                    else
                    {
                        patient.FamilyName = arr[1];
                        patient.FirstName = arr[0];
                    }
                }
                else if (arr.Length >= 3)
                {
                    if (format == "FamilyName^FirstName")
                    {
                        patient.FamilyName = arr[0];
                        patient.FirstName = arr[1];
                        patient.MiddleName = arr[2];
                    }
                    else
                    {
                        patient.FamilyName = arr[2];
                        patient.MiddleName = arr[1];
                        patient.FirstName = arr[0];
                    }
                }
            }
        }

        /// <summary>
        /// Builds an XML document with the root ExtraInfo and three Info children, named StudyID,
        /// AccessionNumber and Source, each with a value attribute. Source is always "Worklist",
        /// which is the shape ExamChecked requires before MPPS runs.
        /// </summary>
        private string CreateExamExtrInfo(Study study)
        {
            XmlDocument doc = new XmlDocument();

            XmlElement xEle = doc.CreateElement("ExtraInfo");
            XmlElement xNode = doc.CreateElement("Info");
            XmlAttribute xAttr = doc.CreateAttribute("name"); xAttr.Value = "StudyID";
            xNode.Attributes.Append(xAttr);
            xAttr = doc.CreateAttribute("value"); xAttr.Value = study.StudyID;
            xNode.Attributes.Append(xAttr);
            // This briefly makes xNode the document root. The later xEle.AppendChild moves it,
            // because XmlNode.AppendChild first removes a node from its current position, so the
            // document ends with ExtraInfo as its only root.
            doc.AppendChild(xNode);
            XmlElement xNodeAccession = doc.CreateElement("Info");
            xAttr = doc.CreateAttribute("name"); xAttr.Value = "AccessionNumber";
            xNodeAccession.Attributes.Append(xAttr);
            xAttr = doc.CreateAttribute("value"); xAttr.Value = study.AccessionNumber;
            xNodeAccession.Attributes.Append(xAttr);

            XmlElement xNodeSource = doc.CreateElement("Info");
            xAttr = doc.CreateAttribute("name"); xAttr.Value = "Source";
            xNodeSource.Attributes.Append(xAttr);
            xAttr = doc.CreateAttribute("value"); xAttr.Value = ExamSource;
            xNodeSource.Attributes.Append(xAttr);

            xEle.AppendChild(xNode);
            xEle.AppendChild(xNodeAccession);
            xEle.AppendChild(xNodeSource);
            doc.AppendChild(xEle);

            return doc.InnerXml;
        }

        /// <summary>
        /// Matches an exam by ExamId equal to the StudyInstanceId. If none matches, a new Worklist
        /// exam is built with this patient and the generated ExtraInfo. If one matches, only its
        /// description is updated. patientInfo is never reassigned.
        /// </summary>
        private void TransferWorkListStudyToExamInfo(Study study, ref PatientInfo patientInfo)
        {
            var examInfo = patientInfo.ExamInfos.FirstOrDefault(x => x.ExamId == study.StudyInstanceId);
            if (examInfo == null)
            {
                examInfo = new ExamInfo(patientInfo, study.StudyDescription) { ExamId = study.StudyInstanceId, Source = ExamSource, ExtraInfo = CreateExamExtrInfo(study) };
                // A study date of default(DateTime) has 0 ticks, so the exam date falls back to
                // the current UTC time.
                if (study.StudyDateTime.Ticks > 0) examInfo.ExamDate = study.StudyDateTime;
                else examInfo.ExamDate = DateTime.UtcNow;
            }
            else
            {
                examInfo.Description = study.StudyDescription;
            }
        }

        /// <summary>
        /// Adapts the SCU's StudyAchieved event to a callback that also receives the task proxy of
        /// the request that started the query.
        /// </summary>
        private class StudyAchieveHandler
        {
            private UtilityService.TaskProxy _taskProxy;
            private Action<UtilityService.TaskProxy, StudyArgs> _executer;

            public StudyAchieveHandler(UtilityService.TaskProxy taskProxy, Action<UtilityService.TaskProxy, StudyArgs> executeStudyAchieved)
            {
                _taskProxy = taskProxy;
                _executer = executeStudyAchieved;
            }

            public void OnStudyAchieved(object sender, StudyArgs args)
            {
                _executer(_taskProxy, args);
            }
        }

        /// <summary>
        /// Carries the request arguments to AchieveWorkList as the task's tag, so the task uses the
        /// values given when the request was made.
        /// </summary>
        private class WorklistTaskContext
        {
            public DateTime DateTimeMin { get; set; }

            public DateTime DateTimeMax { get; set; }

            public string PatientId { get; set; }

            public string PatientName { get; set; }

            public string StationAe { get; set; }

            public string StationName { get; set; }

            public string Modality { get; set; }
        }

        #endregion
    }
}
