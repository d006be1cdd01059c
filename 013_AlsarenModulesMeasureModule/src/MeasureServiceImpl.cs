/*
 * Implements the measurement service as a state machine over MeasurementStatus values, driven by
 * freeze and unfreeze, clip image display, sequence undo and the public running and pause calls,
 * with every transition routed through ForceChangeState. It follows the active visual's probe to
 * pick a working MeasureApplication, then keeps a cached chain of measure mode, folder and top
 * item in step with the scan's active mode through event subscriptions. Mouse events from the
 * render service are passed to the current item's Execute. Each feature it produces is added to
 * the nested MeasuredResults tree (fetus, folder, feature), to a creation-order list and to the
 * sequence manager. Results are written to and read from an XML file stored beside each clip
 * image. PostInitialize must run before most members are used, because it fetches every service
 * reference, and MeasurementSettings mirrors system parameters into typed values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Mode.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Modules.SequenceModule;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.MeasureModule
{
    /// <summary>
    /// Owns the measurement state and the result tree for the running exam. The constructor only
    /// builds local objects; all service references are null until PostInitialize runs, and Dispose
    /// does nothing unless PostInitialize has set all six of them.
    /// </summary>
    public class MeasureServiceImpl : IMeasureService, IPostInitialize
    {
        /// <summary>
        /// Created in the constructor, initialized in InitializeResultManager and uninitialized in
        /// UnInitializeResultManager, so its lifetime follows the result manager's.
        /// </summary>
        private readonly AutoMeasureProvider _autoMeasureProvider;
        /// <summary>
        /// Key under which the results serializer is registered with the image file operator.
        /// OnClipImageDisplayed passes the same key to GetAuxiliaryFilePath, so the file written on
        /// save is the one read back on display.
        /// </summary>
        private const string ClipImageMeasureFileIdentity = ".measurement.xml";
        private IClipboardService _clipboardService;

        /// <summary>
        /// _currentMode, _currentFolder and _currentItem cache the working application's chain and
        /// carry the event subscriptions; each change handler compares the new value with its
        /// cache, moves the subscription, then calls the next handler down.
        /// </summary>
        private MeasureFolder _currentFolder;
        private ITopItem _currentItem;
        private MeasureMode _currentMode;
        /// <summary>
        /// Set once to GetDefaultPath; GetPath uses it whenever no getter has been registered
        /// through RegisterPathGetter.
        /// </summary>
        private readonly Func<bool, string> _defaultPathGetter;
        /// <summary>
        /// Paused while scan modes are being associated, so that CalculateMeasureValueAutomatically
        /// does not copy values into the current item during that step.
        /// </summary>
        private readonly ProcessingBreaker _downloadCurrentItemValueBreak;
        /// <summary>
        /// Timestamp of the frame shown when frame changing began; OnCurrentFrameChanged compares
        /// each new frame against it so that geometry is cleared only when the timestamp actually
        /// differs.
        /// </summary>
        private double _lastFrameTime;
        private Func<bool, string> _pathGetter;

        /// <summary>
        /// The preset-mode parameter whose ValueChanged rebuilds the application list; stays null
        /// if the system settings have no such BoolParameter.
        /// </summary>
        private BoolParameter _presetModeParam;
        private IProbeManager _probeManager;
        private IRenderService _renderService;
        private IRunningExam _runningExam;

        private ISequenceManager _sequenceManager;
        /// <summary>
        /// Current measurement state; only ForceChangeState assigns it after construction, and the
        /// constructor sets it to Idle before MeasurementSettings reads IsMeasureRunning.
        /// </summary>
        private BaseState _state;
        private ISystemSettingManager _systemSettingManager;
        private MeasureApplication _workingApplication;

        /// <summary>
        /// Starts true in the constructor; the IsMeasureResultVisible setter raises
        /// VisibilityChanged only when the value really changes.
        /// </summary>
        private bool _isMeasureResultVisible;
        

        /// <summary>
        /// Result tree for the running exam; created before the obstetric provider and EFW, which
        /// both receive it in the constructor.
        /// </summary>
        private readonly MeasuredResults _measuredResults;
        /// <summary>
        /// Paused by the IsMeasureRunning setter while it changes state; if IsChangingFrame is set
        /// during that window, it leaves the state as it is and only updates its frame
        /// subscription.
        /// </summary>
        readonly ProcessingBreaker _updateCusorstateBreaker;

        /// <summary>
        /// Top item kept in view across an unfreeze when the state becomes Retain; cleared when
        /// Running starts from Idle, and compared by NeedRetain.
        /// </summary>
        private ITopItem _retainItem;

        private readonly MeasurementSettings _measurementSettings;

        #region autoApplication
        /// <summary>
        /// Visual whose probe, working-mode, active-mode and pre-release events are currently
        /// subscribed; OnActiveVisualChanged swaps it and moves all five subscriptions together.
        /// </summary>
        private IVisual _activeVisual;
        /// <summary>
        /// Every add or remove goes through OnApplicationsChanged, which forwards to
        /// ApplicationsChanged; bulk rebuilds run inside LockOnCollectionChanged.
        /// </summary>
        private readonly NotificationList<MeasureApplication> _applications;

        /// <summary>
        /// Created in PostInitialize with the probe manager; it decides whether applications are
        /// cached and loads or saves each application's meta data.
        /// </summary>
        private MeasureAppMetas _measureAppMetas;
        /// <summary>
        /// Non-null while a probe change is in progress; both working-mode handlers return early
        /// while it exists, so modes are not associated against a visual that is half switched.
        /// </summary>
        private WorkingModesChangeBreaker _workingModesChangeBreaker;

        public event EventHandler<CollectionChangedArgs<MeasureApplication>> ApplicationsChanged;
        #endregion

        public event EventHandler CurrentItemChanged;

        public event EventHandler<NotifyEventArgs<BaseState>> StateChanged;
        public event EventHandler<CollectionChangedArgs<FetusNode>> ResultsChanged;

      
        public event EventHandler DepthChanged;
        public event EventHandler WorkingAppplicationChanged;

        public event EventHandler IsMeasureRunningChanged;

        public event EventHandler VisibilityChanged;

        /// <summary>
        /// Order matters here: the state is set to Idle before MeasurementSettings is built,
        /// because its constructor calls back into IsMeasureRunning, and the results exist before
        /// the obstetric provider and EFW that receive them. MeasurementSettings also asks
        /// ServiceManager for the system setting and render services at this point, so both must
        /// already be registered.
        /// </summary>
        public MeasureServiceImpl()
        {
            Persistence.MeasureSerializeTypes.Register();
            _updateCusorstateBreaker = new ProcessingBreaker();
            _applications = new NotificationList<MeasureApplication>(OnApplicationsChanged);
            _measuredResults = new MeasuredResults(this, FetusNodesChangedHandler);
            _state = MeasurementStatus.Idle;
            _autoMeasureProvider = new AutoMeasureProvider();
            _downloadCurrentItemValueBreak = new ProcessingBreaker();
            _defaultPathGetter = GetDefaultPath;
            _measurementSettings = new MeasurementSettings(this);
            var obstetricDataProvider = new OBGraphs.ObstetricDataProvider(this, _measuredResults);
            ObstetricDataProvider = obstetricDataProvider;
            obstetricDataProvider.EFW = new Primitives.EFW.EFW(this, _measuredResults);
            FlowVelocityProfile = new FlowVelocityProfile();
            _isMeasureResultVisible = true;
        }

        /// <summary>
        /// Switches between ChangingFrame and Running. Setting true from Running enters
        /// ChangingFrame; setting false leaves it for Running, which ForceChangeState filters by
        /// the old state.
        /// </summary>
        public bool IsChangingFrame
        {
            get { return State == MeasurementStatus.ChangingFrame; }
            set
            {
                var oldValue = IsChangingFrame;
                if (oldValue != value)
                {
                    var setState = value ? MeasurementStatus.ChangingFrame : MeasurementStatus.Running;
                    // While the IsMeasureRunning setter holds this breaker, the requested frame
                    // state is dropped and only the subscription below follows the current state.
                    if (!_updateCusorstateBreaker.Paused)
                    {
                        ForceChangeState(setState);
                    }
                }

                // The hook follows the resulting State rather than the requested value, so if the
                // state change was filtered or blocked, the cine player subscription still matches
                // the real state. This needs _probeManager from PostInitialize.
                var cinePlayer = _probeManager.ScanImage.ActiveVisual.CinePlayer;
                if (cinePlayer != null)
                {
                    if (State == MeasurementStatus.ChangingFrame)
                    {
                        cinePlayer.CurrentFrameChanged += OnCurrentFrameChanged;
                        _lastFrameTime = cinePlayer.CurrentFrame.Timestamp;
                    }
                    else
                    {
                        cinePlayer.CurrentFrameChanged -= OnCurrentFrameChanged;
                    }
                }

            }
        }

        /// <summary>
        /// Setting true asks for Running and setting false asks for Idle; both go through
        /// ForceChangeState, so Idle can still end as ViewResult when results survive the clear.
        /// </summary>
        public bool IsMeasureRunning
        {
            get { return State == MeasurementStatus.Running; }
            set
            {
                var oldValue = IsMeasureRunning;
                if (oldValue != value)
                {
                    if (value)
                    {
                        // Measuring is refused when the replayed images come from more than one
                        // patient: the status bar shows the translated text and the state does not
                        // change.
                        var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                        var multiPatients = scanImage.AreReplayImagesFromMultiPatients();
                        if (multiPatients)
                        {
                            ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText =
                                "KeyNotAvailable".Translate();
                            return;
                        }
                    }
                    
                    // The breaker blocks IsChangingFrame state changes made from handlers of
                    // events raised during this transition.
                    using(_updateCusorstateBreaker.PauseProcessing())
                    {
                        var setState = value ? MeasurementStatus.Running : MeasurementStatus.Idle;
                        ForceChangeState(setState);
                    }
                }
            }
        }

        /// <summary>
        ///     isShowMeasureUI
        /// </summary>
        public bool IsShowMeasureUI
        {
            get
            {
                // True in Running, PauseWithUI and ChangingFrame; ForceChangeState opens the
                // measure window when this goes from false to true.
                return (State == MeasurementStatus.Running || State == MeasurementStatus.PauseWithUI) || State == MeasurementStatus.ChangingFrame;
            }
        }

        public bool IsShowResults
        {
            get
            {
                // False only for Idle and the two retain states among the states this class sets,
                // so results stay listed while paused or only viewing them.
                return State == MeasurementStatus.Running || State == MeasurementStatus.Pause || State == MeasurementStatus.PauseWithClipImage ||
                       State == MeasurementStatus.PauseWithUI || State == MeasurementStatus.ViewResult || State == MeasurementStatus.ChangingFrame;
            }
        }

        public BaseState State
        {
            get { return _state; }
        }

        public INamedList<FetusNode> Results
        {
            get { return _measuredResults; }
        }

        public IAutoMeasureProvider AutoMeasureProvider
        {
            get {return _autoMeasureProvider; }
        }

        /// <summary>
        /// Created in the constructor and kept for the service's lifetime; Deserialize copies
        /// loaded profile lines into it and RemoveFeature drops the line of each removed feature.
        /// </summary>
        public FlowVelocityProfile FlowVelocityProfile { get; private set; } 

        public ScanNode ResultsInCurrentScan{get;private set;} 

        /// <summary>
        /// part of IPostInitialize,shouldn't be called by ohter place
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            //Initialize services
            _runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            // The services are fetched before anything else because every later step reads them.
            // The metas need the probe manager, and MeasuredResults.Initialize throws if the
            // sequence manager is null.
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            _clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _renderService = ServiceManager.Instance.GetService<IRenderService>();
            _sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
            // Must be created before InitializeAppManager, which reads IsCacheMeasureApplication
            // from it.
            _measureAppMetas = new MeasureAppMetas(this, _probeManager);
            // Hooks the sequence manager's adorner-delete request so that measured features are
            // never deleted through the generic path.
            _measuredResults.Initialize(_sequenceManager);
            ((OBGraphs.ObstetricDataProvider)ObstetricDataProvider).Initialize(_runningExam);
            // Settings initialization subscribes to the running exam, the active visual and clip
            // image display, so it needs the services fetched above.
            InitializeSettingManager();
            // Subscribes to the active visual and loads the working application for it at once,
            // which sets up the mode, folder and item chain before any mouse input arrives.
            InitializeAppManager();

            // Also clears results for the exam that is already current and registers the clip
            // image serializer.
            InitializeResultManager();
            InitializeItemOperationManager();
            
            // Virtual so a subclass can choose how, or whether, live unfreezing is observed.
            SubscribeLiveVisualUnFreezing();
            // From here on the image file operator asks SaveMeasureLine whether each adorner is
            // written into a saved clip image.
            _clipboardService.ImageFileOperator.RegisterAdornerSerializationFilter(SaveMeasureLine);
        }

        

        /// <summary>
        /// The guard makes Dispose a no-op when PostInitialize never ran, and also on a second
        /// call, because the references are nulled at the end. Managers are torn down in reverse
        /// order of initialization.
        /// </summary>
        public void Dispose()
        {
            if (_probeManager == null
                || _runningExam == null
                || _clipboardService == null
                || _systemSettingManager == null
                || _sequenceManager == null
                || _renderService == null
                )
            {
                return;
            }
            if (_clipboardService != null && _clipboardService.ImageFileOperator != null)
            {
                _clipboardService.ImageFileOperator.UnRegisterAdornerSerializationFilter(SaveMeasureLine);
            }

            // The live visual may already be gone at shutdown, so the handler is removed only if
            // it still exists.
            if (_probeManager != null && _probeManager.ScanImage.LiveVisual != null)
            {
                _probeManager.ScanImage.LiveVisual.UnFreezing -= OnLiveVisualUnFreezing;
            }
           
            // Item operation, results, app and settings are undone before the service references
            // are cleared, because each of these steps still uses them.
            UnInitializeItemOperationManager();
            UnInitializeResultManager();
            UnInitializeAppManager();
            UnInitializeSettingManager();
            _measuredResults.UnInitialize();
            
            _measureAppMetas = null;
            _sequenceManager = null;
            _renderService = null;
            _systemSettingManager = null;
            _clipboardService = null;
            _probeManager = null;
            _runningExam = null;
        }

        /// <summary>
        /// Default subscription to the live visual's UnFreezing event; it assumes the probe manager
        /// and its live visual exist.
        /// </summary>
        protected virtual void SubscribeLiveVisualUnFreezing()
        {
            _probeManager.ScanImage.LiveVisual.UnFreezing += OnLiveVisualUnFreezing;
        }

        /// <summary>
        /// Adorner filter for saved clip images: for a GeometryFeature it returns the
        /// HoldMeasureLine setting, and for any other adorner it returns null, giving no answer.
        /// </summary>
        private bool? SaveMeasureLine(IAdorner adorner)
        {
            var geometryFeature = adorner as GeometryFeature;
            if (geometryFeature != null)
            {
                return _measurementSettings.IsSaveMeasureAdornerToClipBoard;
            }
            return null;
        }

        #region initialize and dispose

        /// <summary>
        /// Subscribes and then calls OnCurrentExamChanged once, so results left from before
        /// start-up are cleared for the exam that is current now.
        /// </summary>
        private void InitializeResultManager()
        {
            if (_runningExam != null)
            {
                _runningExam.CurrentExamChanged += OnCurrentExamChanged;
                OnCurrentExamChanged(_runningExam, EventArgs.Empty);
            }

            if (_sequenceManager != null)
            {
                _sequenceManager.DeleteLastEntryRequest += SequenceManagerOnDeleteLastEntryRequest;
                _sequenceManager.ClearEntries += SequenceManagerOnClearEntries;
            }

            // Lifetime of the auto measure provider is tied to the result manager;
            // UnInitializeResultManager undoes this.
            _autoMeasureProvider.Initialize();

            if (_renderService != null)
            {
                _renderService.ReplayedAdornersCleared += OnReplayedAdornersCleared;
            }


            // When a clip image is saved, MeasuredResults.Serialize writes the result tree to the
            // file named by this key; OnClipImageDisplayed reads the same file back.
            _clipboardService.ImageFileOperator.RegisterAuxiliaryDataSerializer(ClipImageMeasureFileIdentity, _measuredResults.Serialize);
            _clipboardService.ClipImageDisplayed += OnClipImageDisplayed;
        }

        /// <summary>
        /// Mirrors InitializeResultManager with a null check on each service, so it can run even
        /// after a partial start.
        /// </summary>
        private void UnInitializeResultManager()
        {

            if (_runningExam != null)
            {
                _runningExam.CurrentExamChanged -= OnCurrentExamChanged;
            }
            if (_sequenceManager != null)
            {
                _sequenceManager.DeleteLastEntryRequest -= SequenceManagerOnDeleteLastEntryRequest;
                _sequenceManager.ClearEntries -= SequenceManagerOnClearEntries;
            }
            if (_autoMeasureProvider != null)
            {
                _autoMeasureProvider.UnInitialize();
            }
            if (_renderService != null)
            {
                _renderService.ReplayedAdornersCleared -= OnReplayedAdornersCleared;
            }
            if (_clipboardService != null)
            {
                _clipboardService.ClipImageDisplayed -= OnClipImageDisplayed;
            }
        }

        /// <summary>
        /// The force-clear transaction makes ClearAll remove replayed features too, and the current
        /// item is reset so that the next click starts a new measurement instead of continuing one
        /// whose entries were cleared.
        /// </summary>
        private void SequenceManagerOnClearEntries(object sender, EventArgs e)
        {
            using (_measuredResults.CreateForceClearAllTranscation())
            {
                _measuredResults.ClearAll();
            }
            ITopItem topItem = GetMeasureCurrentItem();
            if (topItem != null)
            {
                topItem.Initialize(null);
            }
            // Renumbers whatever remains in the tree, for example EFW dependent features that
            // ClearAll kept with their geometry detached.
            _measuredResults.UpdateIndex();
        }

        /// <summary>
        /// Handles undo of the last sequence entry for measured features. When a current item
        /// exists, the default removal is cancelled and the feature is taken back here, one step
        /// within a running measurement or as a whole root feature otherwise.
        /// </summary>
        private void SequenceManagerOnDeleteLastEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
        {
            var measuredFeature = e.Instance as MeasuredFeature;
            if (measuredFeature != null)
            {
                if (measuredFeature.Creator != null)
                {
                    var measuredFeatureCreator = measuredFeature.Creator.Root as TopItem;
                    var currentItem = GetMeasureCurrentItem();
                    // With no current item the request is left uncancelled, so the sequence
                    // manager removes the entry in its own way.
                    if (currentItem == null)
                        return;
                    e.Cancel = true;

                    // Climbs to the root feature, since the tree and the item's AssociatedItem
                    // hold root features while the entry may be a child.
                    var temp = (IMeasuredFeature)measuredFeature;
                    while (temp.Parent != null)
                    {
                        temp = temp.Parent;
                    }

                    // One-step undo applies only when the item is still running, created this
                    // feature, currently holds it as its associated feature, and has at least one
                    // selected sub-item to undo.
                    if (currentItem.State == ItemStates.Running &&
                        currentItem == measuredFeatureCreator &&
                        (object)currentItem.AssociatedItem.Feature == (object)temp &&
                        measuredFeatureCreator.SortedSelectedItems.Count > 0)
                    {
                        // Takes the most recently selected sub-item, which is the last one in
                        // SortedSelectedItems.
                        var idx = measuredFeatureCreator.SortedSelectedItems.Count - 1;
                        var item = measuredFeatureCreator.SortedSelectedItems[idx];
                        //Remove will change state.
                        measuredFeatureCreator.SelectItem(item);
                        measuredFeatureCreator.UnExecute(UnExecuteAction.OneStep);
                        if (item.Feature == null)
                        {
                            // The sub-item's feature is gone after the undo, so the sub-item
                            // leaves the selection; if the whole top item is then empty, the item
                            // restarts and the root feature is deleted from the results and from
                            // the scan node.
                            measuredFeatureCreator.SortedSelectedItems.RemoveAt(idx);
                            if (measuredFeatureCreator.AssociatedItem.Feature == null)
                            {
                                measuredFeatureCreator.Initialize(null);
                                _measuredResults.DeleteFeature(temp as MeasuredFeature);
                                _measuredResults.UpdateIndex();
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the whole root feature goes; the current item restarts only
                        // when it created the feature. RemoveFeature leaves the scan node
                        // untouched, unlike DeleteFeature.
                        if (currentItem == measuredFeatureCreator)
                        {
                            measuredFeatureCreator.Initialize(null);
                        }
                        _measuredResults.RemoveFeature(temp as MeasuredFeature);
                        _measuredResults.UpdateIndex();
                    }
                }
            }
        }

        /// <summary>
        /// Only root features (no Parent) are deleted; DeleteFeature also removes the feature from
        /// the current scan node, and indices are renumbered afterwards.
        /// </summary>
        public void DeleteTopFeature(IMeasuredFeature feature)
        {
            if (feature != null && feature.Parent == null)
            {
                _measuredResults.DeleteFeature(feature as MeasuredFeature);
                _measuredResults.UpdateIndex();
            }
        }

        /// <summary>
        /// When replayed adorners are cleared while only viewing results, the Idle request clears
        /// results; the Idle filter turns it into ViewResult if any features survive ClearAll.
        /// </summary>
        private void OnReplayedAdornersCleared(object sender, EventArgs e)
        {
            if (State == MeasurementStatus.ViewResult)
            {
                ForceChangeState(MeasurementStatus.Idle, true);
            }
        }

        /// <summary>
        /// Clears the non-replayed features, loads the file stored beside the shown clip image and
        /// restores growth percentiles. ViewResult is then forced with ignoreSame false so the
        /// filter runs by old state: Running, ChangingFrame or PauseWithUI become PauseWithUI,
        /// Pause or PauseWithClipImage become PauseWithClipImage, and Idle, Retain or ViewResult
        /// with no loaded results become Idle.
        /// </summary>
        private void OnClipImageDisplayed(object sender, ClipImageDisplayedEventArgs e)
        {
            _measuredResults.ClearAll();
            if (e != null && e.ClipImage != null)
            {
                var filePath = ClipImageFileOperator.GetAuxiliaryFilePath(e.ClipImage,
                    ClipImageMeasureFileIdentity);
                _measuredResults.Deserialize(filePath, e.AdornerTree, e.VisualAreas);
                var clipImage = e.ClipImage as ClipImage;
                if (clipImage != null)
                {
                    var ga = clipImage.Scan.Exam.OBInfo.GestationalAge;
                    // An exam without a gestational age passes -1 to UpdateGrowthPercentile.
                    var ga_val = ga.HasValue ? ga.GetValueOrDefault() : -1;
                    ScanNode.UpdateGrowthPercentile(_measuredResults, ga_val);
                }
            }
            ForceChangeState(MeasurementStatus.ViewResult, false);
            CloseMeasureWhenNotAllowMeasure();
        }

        /// <summary>
        /// For a special replay visual that forbids measuring, cancels the top window, but only
        /// when its view model is the one named MeasureWindow.
        /// </summary>
        protected virtual void CloseMeasureWhenNotAllowMeasure()
        {
            var specialVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual as ISpecialReplayVisual;
            if (specialVisual != null && !specialVisual.AllowMeasure)
            {
                var uiService = ServiceManager.Instance.GetService<IUiService>();
                
                var measureWnd = uiService.Top;
                if (measureWnd.ViewModel != null && measureWnd.ViewModel.Name == "MeasureWindow")
                {
                    measureWnd.ViewModel.Cancel.Execute(null);
                }
            }
        }

        /// <summary>
        /// ClearAll without a force transaction keeps replayed features, so results loaded from a
        /// displayed clip image stay when the exam changes.
        /// </summary>
        private void OnCurrentExamChanged(object sender, EventArgs e)
        {
            _measuredResults.ClearAll();
        }

        /// <summary>
        /// When the last fetus node goes while viewing results, ViewResult is re-run with
        /// ignoreSame false; with old state ViewResult and a count of 0 the filter sends it to
        /// Idle.
        /// </summary>
        private void FetusNodesChangedHandler(object sender, CollectionChangedArgs<FetusNode> e)
        {
            if (_measuredResults.Count == 0 && State == MeasurementStatus.ViewResult)
            {
                ForceChangeState(MeasurementStatus.ViewResult, false);
            }
			
			var resultsChanged = ResultsChanged;
            if (resultsChanged != null) resultsChanged(sender, e);
        }

        

        /// <summary>
        /// Finds or creates the scan node for the current exam and the active probe's application.
        /// Returns null when the active visual has no probe, there is no current exam, or
        /// AddScanNode refuses the new node.
        /// </summary>
        public ScanNode GetScanNode()
        {
            ScanNode scanNode = null;
            var probe = _probeManager.ScanImage.ActiveVisual.Probe;
            if (probe != null)
            {
                _runningExam.EnsureCurrentExamAvailable(false);
                if (_runningExam.CurrentExam != null)
                {
                    // Looks up the node by an id derived from the exam and the application, so
                    // repeated calls for the same pair reuse a single node.
                    var scanNodeIdHelper = ScanNodeContext.GenerateScanNodeId(_runningExam.CurrentExam, probe.Application);
                    scanNode = _runningExam.CurrentExam.ScanNodes.TryGetItem(scanNodeIdHelper) as ScanNode;
                    if (scanNode == null)
                    {
                        scanNode = new ScanNode(_runningExam.CurrentExam, probe.Application);
                        if (!_runningExam.CurrentExam.AddScanNode(scanNode))
                        {
                            scanNode = null;
                        }
                        else
                        {
                            //Help binding ClipImage create a null standby visual and settle some sequence problems.
                            _runningExam.CurrentExam.GetScan(null);
                        }
                    }
                }
            }
            return scanNode;
        }

        #endregion

        #region state

        /// <summary>
        /// Paused while the current item executes and during every bulk clear of MeasuredResults.
        /// </summary>
        private readonly ProcessingBreaker _deleteAdornerBreaker = new ProcessingBreaker();

        /// <summary>
        /// Features feeding the EFW calculation that should outlive an unfreeze; while it is
        /// non-empty, ClearAll only detaches their geometry and keeps them in the tree.
        /// OnLiveVisualUnFreezing fills it and empties it again once the transition is done.
        /// </summary>
        private readonly List<IMeasuredFeature> _efwDependents = new List<IMeasuredFeature>();

        /// <summary>
        /// Active only in ChangingFrame: each move to a frame with another timestamp detaches the
        /// geometry of every tracked feature, while the features themselves stay in the tree.
        /// </summary>
        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            if (State == MeasurementStatus.ChangingFrame)
            {
                var visual = _probeManager.ScanImage.ActiveVisual;
                var player = visual.CinePlayer;
                if (player != null && player.CurrentFrame.Timestamp != _lastFrameTime)
                {
                    _measuredResults.ClearAllGeometries();
                   _lastFrameTime = player.CurrentFrame.Timestamp;
                }
            }
        }

        /// <summary>
        /// get patient meta folder path
        /// </summary>
        /// <param name="isPreset"></param>
        /// <returns></returns>
        public string GetPath(bool isPreset)
        {
            // A registered getter takes precedence over the default. A non-empty base path is
            // combined with the UserDefinedMeasureFolder resource value, so a base "P" with folder
            // "measure" gives "P\measure"; an empty or null base gives string.Empty.
            var pathGetter = _defaultPathGetter;
            if (_pathGetter != null)
            {
                pathGetter = _pathGetter;
            }
            if (pathGetter != null)
            {
                var path = pathGetter(isPreset);
                if (!string.IsNullOrEmpty(path))
                {
                    var folder = ResourceManager.GetValue<string>("PathManager", "UserDefinedMeasureFolder", "measure");
                    return Path.Combine(path, folder);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Raising VisibilityChanged only on a real change keeps repeated assignments of the same
        /// value silent.
        /// </summary>
        public bool IsMeasureResultVisible
        {
            get { return _isMeasureResultVisible; }
            set
            {
                if (_isMeasureResultVisible != value)
                {
                    _isMeasureResultVisible = value;
                    var handler = VisibilityChanged;
                    if (handler != null)
                    {
                        handler(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// A preset request returns the factory default path from the path manager; otherwise it
        /// returns the user-defined path.
        /// </summary>
        private string GetDefaultPath(bool isPreset)
        {
            if (isPreset)
            {
                var pathManager = ServiceManager.Instance.GetService<IPathManager>();
                return pathManager.FactoryDefaultPath;
            }
            else
                return ServiceManager.UserDefinedPath;
        }

        /// <summary>
        /// The Pause filter keeps Pause from Running or ChangingFrame, maps PauseWithUI and
        /// PauseWithClipImage to PauseWithClipImage, and for any other old state redirects to that
        /// state, so nothing changes.
        /// </summary>
        public void PauseMeasuring()
        {
            ForceChangeState(MeasurementStatus.Pause);
        }

        /// <summary>
        /// Only the two pause states resume. From PauseWithClipImage the current item is
        /// re-initialized; from Pause none of the Running filter's old-state branches match, so
        /// only the freezing and cine pausing happen.
        /// </summary>
        public void ResumeMeasuring()
        {
            if (State == MeasurementStatus.Pause || State == MeasurementStatus.PauseWithClipImage)
            {
                ForceChangeState(MeasurementStatus.Running);
            }
        }

        /// <summary>
        /// Replaces any earlier getter; passing null makes GetPath fall back to the default getter.
        /// </summary>
        public void RegisterPathGetter(Func<bool, string> pathGetter)
        {
            _pathGetter = pathGetter;
        }

        /// <summary>
        /// Chooses the state after unfreezing: Idle by default; when the settings ask to retain
        /// results, RetainByEfwDependsOnly if EFW inputs exist, or Retain if the current item
        /// supports retain and is running, the latter taking priority.
        /// </summary>
        void OnLiveVisualUnFreezing(object sender, FreezingEventArgs e)
        {
            var targetState = MeasurementStatus.Idle;
            if (_measurementSettings.RetainWhileUnFreezing)
            {
                _efwDependents.Clear();
                // Names of the items that the EFW method group depends on.
                var dependents = ObstetricDataProvider.EFW.MethodGroup.GetDependentItems();
                foreach (var fetusNode in Results)
                {
                    foreach (var folderNode in fetusNode)
                    {
                        // A fresh copy per folder, so each dependent name can be matched once in
                        // every folder.
                        var remainingDependents = dependents.ToList();
                        // Walks the folder backwards so the last match per name wins; with
                        // dependents [BPD, AC, FL] and folder features BPD(1), AC, BPD(2), it
                        // keeps BPD(2) and AC, and FL stays unmatched.
                        foreach (var feature in ((IEnumerable<IMeasuredFeature>)folderNode).Reverse())
                        {
                            var index = remainingDependents.IndexOf(feature.Name);
                            if (index != -1)
                            {
                                _efwDependents.Add(feature);
                                remainingDependents.RemoveAt(index);
                            }
                            // Stops scanning the folder once every dependent name has been
                            // matched.
                            if (remainingDependents.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                }

                var currentItem = GetMeasureCurrentItem();
                if (_efwDependents.Count > 0)
                {
                    targetState = MeasurementStatus.RetainByEfwDependsOnly;
                }
                if (currentItem != null && currentItem.SupportRetain
                    && currentItem.State == ItemStates.Running)
                {
                    targetState = MeasurementStatus.Retain;
                }
            }
            // The force transaction lets ClearAll, reached from the transition, remove replayed
            // features as well.
            using (_measuredResults.CreateForceClearAllTranscation())
            {
                ForceChangeState(targetState);
            }
            // Emptied after the transition so that later clears remove these features normally.
            _efwDependents.Clear();
        }

        /// <summary>
        /// Creates the measure window; if that succeeds, every open window is cancelled and
        /// OnCancelAllWindowDone creates and shows the measure window afterwards.
        /// </summary>
        protected virtual void ShowMeasureWindow()
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var window = uiService.CreateWindow("MeasureWindow", null);
            if (window != null)
            {
                //for FT switch patient with measure.
                uiService.CancelAllWindow(OnCancelAllWindowDone ,false,true, "MeasureWindow");
            }
        }

        /// <summary>
        /// Runs after all windows are cancelled; the window is created again here and shown only if
        /// creation succeeds.
        /// </summary>
        private void OnCancelAllWindowDone()
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var window = uiService.CreateWindow("MeasureWindow", null);
            if (window != null)
            {
                uiService.ShowUi(window);
            }
        }
        
        /// <summary>
        /// Passes the previous state in the event args; the new state is read from State.
        /// </summary>
        private void OnStateChanged(BaseState oldState)
        {
            var stateChanged = StateChanged;
            if (stateChanged != null) stateChanged(this, new NotifyEventArgs<BaseState>(oldState));
        }

        private void OnIsMeasureRunningChanged()
        {
            var isMeasureRunningChanged = IsMeasureRunningChanged;
            if (isMeasureRunningChanged != null)
                isMeasureRunningChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Single place where _state changes. The filter rewrites the request by old state; a
        /// result equal to the old state aborts without side effects or events. Otherwise it
        /// commits, invalidates worksheet data on Idle, resets the caliper when leaving Running,
        /// raises StateChanged, opens the measure window on a rising IsShowMeasureUI, and raises
        /// IsMeasureRunningChanged. ignoreSame false lets a same-state request still be filtered.
        /// </summary>
        private void ForceChangeState(BaseState newState, bool ignoreSame = true)
        {
            if (newState != State || !ignoreSame)
            {
                // Snapshots of the derived flags taken before any change, so the edge checks after
                // the commit compare old against new.
                var oldState = State;
                var oldIsMeasureRunning = IsMeasureRunning;
                var oldIsShowMeasureUI = IsShowMeasureUI;
                var oldIsShowResults = IsShowResults;
                
                #region Filter

                // Idle deactivates a running item and clears results; replayed features survive a
                // clear outside a force transaction, and if any remain the state becomes
                // ViewResult instead.
                if (newState == MeasurementStatus.Idle)
                {
                    var topItem = GetMeasureCurrentItem();
                    if (topItem != null && topItem.State == ItemStates.Running)
                    {
                        topItem.OnDeActivate();
                    }
                    _measuredResults.ClearAll();
                    if (_measuredResults.Count > 0)
                    {
                        newState = MeasurementStatus.ViewResult;
                    }
                }
                else
                    if (newState == MeasurementStatus.ViewResult)
                    {
                        if (oldState == MeasurementStatus.Idle 
                            || oldState == MeasurementStatus.Retain
                            || oldState == MeasurementStatus.ViewResult)
                        {
                            // From Idle, Retain or ViewResult there is nothing to view when no
                            // results exist; with old state Idle this makes the request a no-op.
                            if (_measuredResults.Count == 0)
                            {
                                newState = MeasurementStatus.Idle;
                            }
                        }
                        else if (oldState == MeasurementStatus.PauseWithUI
                              || oldState == MeasurementStatus.Running
                              || oldState == MeasurementStatus.ChangingFrame)
                        {
                            // A session with the measure UI open keeps it as PauseWithUI.
                            newState = MeasurementStatus.PauseWithUI;
                        }
                        else if (oldState == MeasurementStatus.Pause
                            || oldState == MeasurementStatus.PauseWithClipImage)
                        {
                            // A plain pause shows results as PauseWithClipImage.
                            newState = MeasurementStatus.PauseWithClipImage;
                        }
                    }
                    else
                        if (newState == MeasurementStatus.Retain || newState == MeasurementStatus.RetainByEfwDependsOnly)
                        {
                            var item = GetMeasureCurrentItem();
                            if (oldState == MeasurementStatus.Running
                            || oldState == MeasurementStatus.ChangingFrame
                            || oldState == MeasurementStatus.Pause
                            || oldState == MeasurementStatus.Retain)
                              {
                                  // A sub-item still being drawn is marked Finished so the
                                  // retained measurement is not left half open.
                                  if (item != null && item.SelectedItem != null && item.SelectedItem.State == ItemStates.Running)
                                  {
                                      (item.SelectedItem as MeasureItem).State = ItemStates.Finished;
                                  }
                                  // Retain clears every feature except the current item's, and
                                  // remembers the item for NeedRetain.
                                  if (newState == MeasurementStatus.Retain)
                                  {
                                      //clear current only
                                      _measuredResults.ClearAllRetainCurrent();
                                      if (item != null)
                                          _retainItem = item;
                                  }
                                  else
                                      if (newState == MeasurementStatus.RetainByEfwDependsOnly)
                                      {
                                          if (item != null)
                                          {
                                              item.OnDeActivate();
                                          }
                                          _measuredResults.ClearAll();
                                          if (_workingApplication != null)
                                          {
                                              foreach (var mode in _workingApplication.Modes)
                                              {
                                                  foreach (var folder in mode.WorkingFolders)
                                                  {
                                                      folder.CurrentItem = folder.DefaultItem;
                                                  }
                                                  mode.CurrentFolder = mode.DefaultFolder;
                                              }
                                          }

                                          item = GetMeasureCurrentItem();
                                          if (item != null)
                                          {
                                             item.Initialize(null);
                                          }
                                          newState = MeasurementStatus.Retain;
                                      }
                              }
                              else if (oldState == MeasurementStatus.Idle)
                              {
                                  newState = MeasurementStatus.Idle;
                              }
                              else if (oldState == MeasurementStatus.PauseWithUI
                                  || oldState == MeasurementStatus.PauseWithClipImage
                                  || oldState == MeasurementStatus.ViewResult)
                              {
                                  if (item != null && item.State == ItemStates.Running)
                                  {
                                      item.OnDeActivate();
                                  }
                                  _measuredResults.ClearAll();
                                  newState = MeasurementStatus.Idle;
                              }
                        }
                        else if (newState == MeasurementStatus.Running)
                        {
                            // Entering Running freezes live imaging and pauses cine playback on
                            // each current visual that is not in FreezedSingle state.
                            FreezeLiveVisual();
                            foreach (var visual in _probeManager.ScanImage.CurrentVisuals.Values)
                            {
                                if (visual.State != VisualStates.FreezedSingle)
                                {
                                    var cinePlayer = visual.CinePlayer;
                                    if (cinePlayer != null)
                                    {
                                        cinePlayer.Pause();
                                    }
                                }
                            }
                            // Coming from a non-measuring or paused state, the current item is
                            // re-initialized to start fresh.
                            if (oldState == MeasurementStatus.Idle
                                || oldState == MeasurementStatus.PauseWithUI
                                || oldState == MeasurementStatus.ViewResult
                                || oldState == MeasurementStatus.PauseWithClipImage)
                            {
                                // A new session from Idle starts every mode at its default folder
                                // and every folder at its default item, and forgets the retained
                                // item.
                                if (oldState == MeasurementStatus.Idle)
                                {
                                    if (_workingApplication != null)
                                    {
                                        foreach (var mode in _workingApplication.Modes)
                                        {
                                            foreach (var folder in mode.WorkingFolders)
                                            {
                                                folder.CurrentItem = folder.DefaultItem;
                                            }
                                            mode.CurrentFolder = mode.DefaultFolder;
                                        }
                                    }
                                    _retainItem = null;
                                }
                                var item = GetMeasureCurrentItem();
                                if (item != null)
                                {
                                    item.Initialize(null);
                                }
                            }
                            else if (oldState == MeasurementStatus.Retain)
                            {
                                var measureItem = GetMeasureCurrentItem();
                                if (measureItem is TopItem
                                    && (((TopItem)measureItem).SelectedItem != null)
                                    && (((TopItem)measureItem).SelectedItem.State == ItemStates.Finished))
                                {
                                    ((TopItem)measureItem).AssociatedItem.OnPreviewSelectedItemChanging(null);
                                }
                                else
                                {
                                    InitializeIfRaySelected(measureItem as TopItem);
                                }
                            }
                            else if (oldState == MeasurementStatus.ChangingFrame)
                            {
                                var item = GetMeasureCurrentItem() as TopItem;
                                InitializeIfRaySelected(item);
                            }
                        }
                        else if (newState == MeasurementStatus.Pause)
                        {
                            // From Running or ChangingFrame the Pause request passes unchanged.
                            if (oldState == MeasurementStatus.Running
                                || oldState == MeasurementStatus.ChangingFrame)
                            {

                            }
                            else if (oldState == MeasurementStatus.PauseWithUI
                                     || oldState == MeasurementStatus.PauseWithClipImage)
                            {
                                newState = MeasurementStatus.PauseWithClipImage;
                            }
                            else
                            {
                                // Any other old state redirects to itself, so the check below
                                // returns without changing anything.
                                newState = oldState;
                            }
                        }
                        else if (newState == MeasurementStatus.ChangingFrame)
                        {
                            // Leaving Running for frame changing finishes the running sub-item,
                            // tells the associated item of the selection change and sets no active
                            // point (-1) on its geometry. From any other old state the request is
                            // not rewritten.
                            if (oldState == MeasurementStatus.Running)
                            {
                                var item = GetMeasureCurrentItem();
                                if (item != null 
                                    && item.SelectedItem != null
                                    && item.SelectedItem.State == ItemStates.Running)
                                {
                                    var mitem = item.SelectedItem as MeasureItem;
                                    if (mitem != null)
                                    {
                                        mitem.State = ItemStates.Finished;
                                        var tItem = item as TopItem;
                                        if (tItem != null)
                                        {
                                            tItem.AssociatedItem.OnPreviewSelectedItemChanging(null);
                                        }
                                        var geoFeature = mitem.Feature as GeometryFeature;
                                        if (geoFeature != null)
                                        {
                                            geoFeature.ActivePointIndex = -1;
                                        }
                                    }
                                }
                            }
                        }
                #endregion
                // Covers requests that the filter mapped back onto the current state: no commit
                // and no events.
                if (newState == oldState)
                {
                      return;
                  }
                
                _state = newState;
                
                // On reaching Idle the current exam's worksheet XML is invalidated.
                if (_state == MeasurementStatus.Idle)
                {
                    // 应该退出的时候，都清掉，等待下一次冻结图片后再计算统计值
                    if (_runningExam != null && _runningExam.CurrentExam != null)
                    {
                        _runningExam.CurrentExam.InvalidateWorksheetXml();
                    }
                }
                // The caliper is reset only on the transition out of Running.
                if (oldIsMeasureRunning && !IsMeasureRunning)
                {
                    CaliperExtension.ResetCaliper();
                }
                if (State != oldState)
                    OnStateChanged(oldState);
                // Shows the window on the rising edge only, so moving between states that already
                // show the UI does not reopen it.
                if (!oldIsShowMeasureUI && IsShowMeasureUI)
                {
                    ShowMeasureWindow();
                }
                if (oldIsMeasureRunning != IsMeasureRunning)
                    OnIsMeasureRunningChanged();
            }
        }

        /// <summary>
        /// Virtual so a subclass can decide how live imaging is frozen when measuring starts.
        /// </summary>
        protected virtual void FreezeLiveVisual()
        {
            _probeManager.ScanImage.LiveVisual.Freezed = true;
        }

        /// <summary>
        /// Re-initializes the selected sub-item only when it is a Ray whose geometry exists but is
        /// attached to no visual area.
        /// </summary>
        void InitializeIfRaySelected(ITopItem currentItem)
        {
            if (currentItem != null)
            {
                var ray = currentItem.SelectedItem as Ray;
                if (ray != null)
                {
                    if (ray.GeoFeature != null && ray.GeoFeature.HostArea == null)
                    {
                        ray.Initialize(null);
                    }
                }
            }
        }
        
        #endregion
        #region Setting
        public IMeasurementSettings Settings
        {
            get { return _measurementSettings; }
        }

        void InitializeSettingManager()
        {
            _measurementSettings.Initialize();
        }

        void UnInitializeSettingManager()
        {
            _measurementSettings.UnInitialize();
        }

        /// <summary>
        /// Returns the value of a BoolParameter stored under the key, and false when the stored
        /// parameter is of any other type or null.
        /// </summary>
        bool ConvertParameterToBool(string parakey)
        {
            BoolParameter param = _systemSettingManager.Parameters[parakey] as BoolParameter;
            
            
                if (param != null)
                {
                    return param.Value;
                
            }
            else
                return false;
        }
        #endregion

        #region autoApplication
            public IReadableList<MeasureApplication> Applications
            {
                get { return _applications; }
            }

            /// <summary>
            /// Set once in the constructor; PostInitialize later initializes it with the running
            /// exam.
            /// </summary>
            public OBGraphs.IObstetricDataProvider ObstetricDataProvider { get; private set; }

            public MeasureApplication WorkingApplication 
            { 
               get{return _workingApplication;}
            }

            /// <summary>
            /// Raised from CurrentFolderOnCurrentItemChanged after the cached current item changes.
            /// </summary>
            void OnCurrentItemChanged()
            {
                var currentItemChanged = CurrentItemChanged;
                if (currentItemChanged != null)
                    currentItemChanged(this, EventArgs.Empty);
            }

            #region initialize and dispose
            /// <summary>
            /// With caching on, one measure application per non-reserved predefined application is
            /// built up front. The active visual handler is then run once so the working
            /// application matches the current visual straight away.
            /// </summary>
            void InitializeAppManager()
            {
                if (_measureAppMetas.IsCacheMeasureApplication)
                {
                    InitializeApplicationList();
                }

                // Avoid recreate all MODEs when preset mode is changed.
                _presetModeParam = _systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
                if (_presetModeParam != null)
                {
                    _presetModeParam.ValueChanged += OnPresetModeChanged;
                }
                _probeManager.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
                OnActiveVisualChanged(this, EventArgs.Empty);
            }

            /// <summary>
            /// Drops all five active-visual subscriptions, empties the cached application list, and
            /// removes the preset and visual-change handlers added in InitializeAppManager.
            /// </summary>
            void UnInitializeAppManager()
            {
                if (_activeVisual != null)
                {
                    _activeVisual.ProbeChanging -= OnActiveVisualProbeChanging;
                    _activeVisual.ProbeChanged -= OnActiveVisualProbeChanged;
                    _activeVisual.WorkingModesChanged -= OnActiveVisualWorkingModesChanged;
                    _activeVisual.ActiveModeChanged -= OnActiveVisualActiveModeChanged;
                    _activeVisual.PreRelease -= OnActiveVisualPreRelease;
                    _activeVisual = null;
                }
                // The list is emptied inside the collection-change lock, and only when caching
                // filled it.
                if (_measureAppMetas != null 
                    && _measureAppMetas.IsCacheMeasureApplication)
                {
                    using (_applications.LockOnCollectionChanged())
                    {
                        if (_applications.Count > 0)
                        {
                            _applications.Clear();
                        }
                    }
                }

                // Looked up again rather than using the cached field, so the handler is removed
                // from the parameter currently stored in system settings.
                _presetModeParam = _systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
                if (_presetModeParam != null)
                {
                    _presetModeParam.ValueChanged -= OnPresetModeChanged;
                }
                _probeManager.ScanImage.ActiveVisualChanged -= OnActiveVisualChanged;
            }

            #endregion

            /// <summary>
            /// Rebuilds the list inside the collection-change lock. After the clear,
            /// GetMeasureApplication finds no match, so it creates and adds one application per
            /// non-reserved predefined application, each with an empty probe name.
            /// </summary>
            private void InitializeApplicationList()
            {
                using (_applications.LockOnCollectionChanged())
                {
                    if (_applications.Count > 0)
                    {
                        _applications.Clear();
                    }
                    var applications = _probeManager.PreDefinedApplications;
                    foreach (var category in applications)
                    {
                        foreach (var application in category.Applications)
                        {
                            if (!application.IsReserved)
                                GetMeasureApplication(application, string.Empty);
                        }
                    }
                }
            }

            /// <summary>
            /// Acts only when the active visual really changed: moves the five subscriptions to the
            /// new visual, reloads the working application, and forces Idle when a special replay
            /// visual forbids measuring.
            /// </summary>
            void OnActiveVisualChanged(object sender, EventArgs e)
            {
                if (_activeVisual != _probeManager.ScanImage.ActiveVisual)
                {
                    if (_activeVisual != null)
                    {
                        _activeVisual.ProbeChanging -= OnActiveVisualProbeChanging;
                        _activeVisual.ProbeChanged -= OnActiveVisualProbeChanged;
                        _activeVisual.WorkingModesChanged -= OnActiveVisualWorkingModesChanged;
                        _activeVisual.ActiveModeChanged -= OnActiveVisualActiveModeChanged;
                        _activeVisual.PreRelease -= OnActiveVisualPreRelease;
                    }

                    _activeVisual = _probeManager.ScanImage.ActiveVisual;

                    if (_activeVisual != null)
                    {
                        _activeVisual.ProbeChanging += OnActiveVisualProbeChanging;
                        _activeVisual.ProbeChanged += OnActiveVisualProbeChanged;
                        _activeVisual.WorkingModesChanged += OnActiveVisualWorkingModesChanged;
                        _activeVisual.ActiveModeChanged += OnActiveVisualActiveModeChanged;
                        _activeVisual.PreRelease += OnActiveVisualPreRelease;
                    }
                    // Goes through the probe-changed handler so that any working-modes lock left
                    // by a ProbeChanging on the old visual is released as well.
                    OnActiveVisualProbeChanged(this, EventArgs.Empty);


                    // Deactive the measure feature..
                    var specialVisual = _activeVisual as ISpecialReplayVisual;
                    if (specialVisual != null)
                    {
                        if (!specialVisual.AllowMeasure)
                        {
                            ForceChangeState(MeasurementStatus.Idle);
                        }
                    }
                }
            }

            /// <summary>
            /// Before the active visual is released its results are cleared inside a force
            /// transaction, so replayed features go too; in Retain the current item's feature is
            /// kept.
            /// </summary>
            void OnActiveVisualPreRelease(object sender, EventArgs eventArgs)
            {
                if (_activeVisual != null)
                {
                    using (_measuredResults.CreateForceClearAllTranscation())
                    {
                        if (State == MeasurementStatus.Retain)
                        {
                            _measuredResults.ClearAllRetainCurrent();
                        }
                        else
                        {
                            _measuredResults.ClearAll();
                        }
                    }
                }
            }

            /// <summary>
            /// The lock returned here is not kept; only UnLockUpdateWorkingModes, called from the
            /// probe-changed handler, releases it.
            /// </summary>
            void OnActiveVisualProbeChanging(object sender, EventArgs e)
            {
                LockUpdateWorkingModes();
            }

            /// <summary>
            /// A preset switch rebuilds the application list, drops cached metas and the cached
            /// mode, folder and item, then reloads; because _workingApplication is null,
            /// UpdateWorkingApplication treats the reloaded application as new.
            /// </summary>
            void OnPresetModeChanged(object sender, EventArgs args)
            {
                if (_presetModeParam != null)
                {
                    InitializeApplicationList();
                    _measureAppMetas.ClearCachedApplications();
                    _workingApplication = null;
                    _currentMode = null;
                    _currentFolder = null;
                    _currentItem = null;
                    OnActiveVisualProbeChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Unlocks first, so the mode handlers reached during loading are no longer skipped.
            /// </summary>
            private void OnActiveVisualProbeChanged(object sender, EventArgs e)
            {
                UnLockUpdateWorkingModes();
                LoadMeasureApplication();
            }

            /// <summary>
            /// For a non-reserved scan application the probe name is blanked, so every probe shares
            /// one measure application for it; a reserved application is keyed by the probe name as
            /// well. Without an active visual probe the working application becomes null.
            /// </summary>
            protected virtual void LoadMeasureApplication()
            {
                MeasureApplication measureApp = null;
                if(_probeManager.ActiveVisualProbe != null)
                {
                    var probeName = _probeManager.ActiveVisualProbe.Name;
                    var scanApp = _probeManager.ActiveVisualProbe.Application;
                    if (scanApp != null && !scanApp.IsReserved)
                    {
                        probeName = string.Empty;
                    }
                    measureApp = LoadApplicationMeta(scanApp, probeName);
                }
                UpdateWorkingApplication(measureApp);
            }

            /// <summary>
            /// Finds or creates the application, loads its metas for the active visual's probe,
            /// then reloads them for global settings if a probe is active.
            /// </summary>
            protected MeasureApplication LoadApplicationMeta(ApplicationInfo scanApp, string probe)
            {
                MeasureApplication measureApp = GetMeasureApplication(scanApp, probe);

                _measureAppMetas.LoadApplicationMeta(measureApp, _activeVisual.Probe.Name);
                if(_probeManager.ActiveVisualProbe!=null)
           			_measureAppMetas.ReloadByGlobalSettingsChanged(_activeVisual.Probe.Name);
                return measureApp;
            }

           
            /// <summary>
            /// Ignored while a probe change holds the lock. Otherwise the measure modes are
            /// re-associated with the new working modes and the current measure mode follows the
            /// active scan mode.
            /// </summary>
            void OnActiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
            {
                if (_workingModesChangeBreaker == null)
                {
                    AssociateMeasureApplicationModes(WorkingApplication, _activeVisual);
                    // Trigger update CurrentModeTypes
                    OnActiveVisualActiveModeChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Maps the active scan mode to a measure mode type, with IFlowM treated as "TissueTM",
            /// and switches the working application's current mode only if that mode exists and
            /// IsWorking.
            /// </summary>
            void OnActiveVisualActiveModeChanged(object sender, EventArgs e)
            {
                if (_workingModesChangeBreaker == null
                    && WorkingApplication != null
                    && _activeVisual != null
                    && _activeVisual.ActiveMode != null)
                {
                    var activeModeType = MeasureModeTypes.ToMeasureModeType(_activeVisual.ActiveMode);
                    if (_activeVisual.ActiveMode is IFlowM)
                    {
                        activeModeType = "TissueTM";
                    }
                    var measureMode = WorkingApplication.Modes.TryGetItem(activeModeType);
                    if (measureMode != null
                        && measureMode.IsWorking)
                    {
                        WorkingApplication.CurrentMode = measureMode;
                    }
                }

            }

            /// <summary>
            /// <para>Note: newApp may NOT be in "_applications"</para>
            /// </summary>
            protected void UpdateWorkingApplication(MeasureApplication newApp)
            {
                // On a change: the old application is detached from scan modes, unsubscribed and
                // unregistered; the new one is subscribed, the mode, folder and item chain is
                // rebuilt, the application is associated and registered, and
                // WorkingAppplicationChanged is raised. Without caching the old application also
                // leaves the list.
                if (_workingApplication != newApp)
                {
                    var lastApp = _workingApplication;
                    AssociateMeasureApplicationModes(lastApp, null);
                    if (lastApp != null)
                    {
                        lastApp.CurrentModeChanged -= WorkingApplicationOnCurrentModeChanged;
                        lastApp.Register(false);
                    }

                    _workingApplication = newApp;
                    if (_workingApplication != null)
                    {
                        _workingApplication.CurrentModeChanged += WorkingApplicationOnCurrentModeChanged;
                    }
                    // Called with nulls to rebuild the cached chain at once, instead of waiting
                    // for the new application to raise CurrentModeChanged.
                    WorkingApplicationOnCurrentModeChanged(null, null);

                    AssociateMeasureApplicationModes(_workingApplication, _activeVisual);
                    if (_workingApplication != null)
                    {
                        _workingApplication.Register(true);
                    }

                    OnWorkingAppplicationChanged();

                    if (!_measureAppMetas.IsCacheMeasureApplication)
                    {
                        _applications.Remove(lastApp);
                    }
                }
                else if (_workingApplication != null)
                {
                    // Re-associate the _workingApplication, if active mode was changed.
                    AssociateMeasureApplicationModes(_workingApplication, _activeVisual);
                }
                //Set default modeType
                OnActiveVisualActiveModeChanged(this, EventArgs.Empty);
            }

            /// <summary>
            /// Moves the folder and association subscriptions to the new current mode, activates
            /// the matching scan mode on the active visual, and then rebuilds the folder link.
            /// </summary>
            void WorkingApplicationOnCurrentModeChanged(object sender, EventArgs e)
            {
                var currentMode = _workingApplication == null ? null : _workingApplication.CurrentMode;
                if (_currentMode != currentMode)
                {
                    if (_currentMode != null)
                    {
                        _currentMode.CurrentFolderChanged -= CurrentModeOnCurrentFolderChanged;
                        _currentMode.AssociateModeChanged -= CurrentModeOnAssociateModeChanged;
                    }

                    _currentMode = currentMode;

                    if (_currentMode != null)
                    {
                        //Because working modes removed by no feature and not null without association.
                        //set the first mode to avoid no association bugs , set null if _workingApplication set null.
                        if (_probeManager.ScanImage.ActiveVisual != null)
                        {
                            var mode = _probeManager.ScanImage.ActiveVisual.WorkingModes
                                .FirstOrDefault(x=>MeasureModeTypes.ToMeasureModeType(x)==_currentMode.ModeType);
                            if (mode != null)
                            {
                                mode.Active = true;
                            }
                        }
                        _currentMode.CurrentFolderChanged += CurrentModeOnCurrentFolderChanged;
                        _currentMode.AssociateModeChanged += CurrentModeOnAssociateModeChanged;
                    }

                    CurrentModeOnCurrentFolderChanged(null, null);
                }
            }

            /// <summary>
            /// A new scan mode association may let the current item take values automatically.
            /// </summary>
            void CurrentModeOnAssociateModeChanged(object sender, EventArgs e)
            {
                CalculateMeasureValueAutomatically();
            }

            /// <summary>
            /// Moves the item subscription to the new folder and then refreshes the cached item.
            /// </summary>
            void CurrentModeOnCurrentFolderChanged(object sender, EventArgs e)
            {
                var currentFolder = _currentMode == null ? null : _currentMode.CurrentFolder;
                if (_currentFolder != currentFolder)
                {
                    if (_currentFolder != null)
                    {
                        _currentFolder.CurrentItemChanged -= CurrentFolderOnCurrentItemChanged;
                    }

                    _currentFolder = currentFolder;

                    if (_currentFolder != null)
                    {
                        _currentFolder.CurrentItemChanged += CurrentFolderOnCurrentItemChanged;
                    }

                    CurrentFolderOnCurrentItemChanged(null, null);
                }
            }

            /// <summary>
            /// Each new current item may receive values from the previous item, and
            /// CurrentItemChanged is raised afterwards.
            /// </summary>
            void CurrentFolderOnCurrentItemChanged(object sender, EventArgs e)
            {
                var currentItem = _currentFolder == null ? null : _currentFolder.CurrentItem;
                if (_currentItem != currentItem)
                {
                    _currentItem = currentItem;
                    CalculateMeasureValueAutomatically();
                    OnCurrentItemChanged();
                }
            }

            /// <summary>
            /// For each measure mode of the working application, attaches the working scan mode of
            /// the same type on the visual, or null when the visual is null or has none. The
            /// download breaker keeps this step from triggering automatic value copying.
            /// </summary>
            void AssociateMeasureApplicationModes(MeasureApplication application, IVisual visual)
            {
                if (application != null)
                {
                    using (_downloadCurrentItemValueBreak.PauseProcessing())
                    {
                        foreach (var measureMode in _workingApplication.Modes)
                        {
                            var scanMode = visual == null
                                ? null
                                : visual.WorkingModes.FirstOrDefault(x=>MeasureModeTypes.ToMeasureModeType(x)==measureMode.ModeType);

                            measureMode.AssosiateScanMode(scanMode);
                        }
                    }
                }
            }

            /// <summary>
            /// Reference-counted lock. The constructor starts the count at 1,
            /// LockUpdateWorkingModes adds one per extra call, and Dispose clears the owner's field
            /// when the count falls to 0; for example, two ProbeChanging events give a count of 2
            /// and need two Dispose calls.
            /// </summary>
            class WorkingModesChangeBreaker : IDisposable
            {
                MeasureServiceImpl _owner;
                public int Counter { get; set; }

                public WorkingModesChangeBreaker(MeasureServiceImpl owner)
                {
                    if (owner == null)
                    {
                        throw new ArgumentNullException("MeasureServiceImpl");
                    }
                    _owner = owner;
                    Counter++;
                }

                public void Dispose()
                {
                    Counter--;
                    // Still held by another lock call, so the owner keeps the breaker and mode
                    // updates stay blocked.
                    if (Counter > 0) return;
                    _owner._workingModesChangeBreaker = null;
                    _owner = null;
                }
            }

            /// <summary>
            /// Reuses the active breaker and raises its count instead of creating a second one.
            /// </summary>
            IDisposable LockUpdateWorkingModes()
            {
                if (_workingModesChangeBreaker == null)
                {
                    _workingModesChangeBreaker = new WorkingModesChangeBreaker(this);
                }
                else
                {
                    _workingModesChangeBreaker.Counter++;
                }

                return _workingModesChangeBreaker;
            }

            /// <summary>
            /// Disposes repeatedly until the count reaches 0 and Dispose clears the field,
            /// releasing every nested lock at once.
            /// </summary>
            void UnLockUpdateWorkingModes()
            {
                while (_workingModesChangeBreaker != null)
                {
                    _workingModesChangeBreaker.Dispose();
                }
            }

            /// <summary>
            /// Reuses an existing application that matches the probe name and scan application.
            /// Otherwise it creates one whose description is the category name and whose species
            /// text comes from SpeciesMap, or is empty when the species is not mapped, and adds it,
            /// raising ApplicationsChanged.
            /// </summary>
            MeasureApplication GetMeasureApplication(ApplicationInfo scanApp, string probe)
            {
                // Avoid recreate all MODEs when preset mode is changed.
                var measureApp = _applications.FirstOrDefault(x => x.EqualsToScanApplication(probe, scanApp));
                if (measureApp == null)
                {
                    var description = scanApp.CategoryName;
                    var preset = scanApp.GetSpecies();
                    var presetTxt = string.Empty;
                    if(ApplicationInfo.SpeciesMap.ContainsKey(preset))
                    {
                        presetTxt = ApplicationInfo.SpeciesMap[preset];
                    }
                    measureApp = new MeasureApplication(scanApp.Id, scanApp.Name, description, DefinitionPriorityEnum.Notset, probe, scanApp.OriginalId, presetTxt);
                    _applications.Add(measureApp);
                }
                return measureApp;
            }
            void OnWorkingAppplicationChanged()
            {
                var handler = WorkingAppplicationChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }

			/// <summary>
			/// Forwards the list's own change args unchanged, with this service as sender.
			/// </summary>
			void OnApplicationsChanged(object sender, CollectionChangedArgs<MeasureApplication> e)
            {
                var handler = ApplicationsChanged;
                if (handler != null)
                    handler(this, e);
            }

            /// <summary>
            /// A cancelled edit resets the application's metas and a confirmed one saves them; a
            /// null application, or metas not yet created, does nothing.
            /// </summary>
            public void SaveMeasureApplication(MeasureApplication measureApplication, bool cancelled = false)
            {
                if (measureApplication != null && _measureAppMetas != null)
                {
                    if (cancelled)
                    {
                        _measureAppMetas.ResetMeasureAppMetas(measureApplication);
                    }
                    else
                    {
                        _measureAppMetas.SaveMeasureAppMetas(measureApplication);
                    }
                }
            }
            /// <summary>
            /// Only while measuring, for a current item with no feature yet and outside mode
            /// association: the item takes values from the previous item and its feature is added
            /// under the selected fetus index.
            /// </summary>
            void CalculateMeasureValueAutomatically()
            {
                if (IsMeasureRunning 
                    && _currentItem != null 
                    && _currentItem.Feature == null
                    && !_downloadCurrentItemValueBreak.Paused)
                {
                    _currentItem.DownloadValueFromPreviousItem();
                    _measuredResults.AddItemFeature(_currentItem as TopItem, ObstetricDataProvider.SelectedFetusIndex);
                }
            }
        #endregion

        #region item operation
        /// <summary>
        /// Stays null unless a depth item is being measured; OnMousePositionChanged creates,
        /// updates and clears it.
        /// </summary>
        public FloatValue Depth
        {
            get;
            private set;
        }
        private void InitializeItemOperationManager()
        {
            _renderService.PositionChanged += OnMousePositionChanged;
            _renderService.VisualSelected += OnVisualSelected;
        }
        private void UnInitializeItemOperationManager()
        {
            if (_renderService != null)
            {
                _renderService.PositionChanged -= OnMousePositionChanged;
                _renderService.VisualSelected -= OnVisualSelected;
            }
        }
        /// <summary>
        /// While measuring with a selected sub-item, marks visual selection events as handled.
        /// </summary>
        void OnVisualSelected(object sender, VisualSelectedEventArgs e)
        {
            var currentItem = GetMeasureCurrentItem();
            if (IsMeasureRunning)
            {
                if (currentItem != null 
                    && currentItem.SelectedItem != null 
                    && e != null 
                    && e.Visual != null)
                {
                    if (!e.Handled)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        void OnDepthChanged()
        {
            var handler = DepthChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rotates the selected Ray if there is one; otherwise rotates the current splitter of a
        /// VasPlaques item, when that splitter has geometry.
        /// </summary>
        public void Rotate(int delta)
        {
            var topItem = GetMeasureCurrentItem();
            if (topItem != null && topItem.AssociatedItem != null)
            {
                var ray = topItem.SelectedItem as Ray;
                if (ray != null)
                {
                    ray.Rotate(delta);
                }
                else
                {
                    var vasPlaques = topItem.AssociatedItem as VasPlaques;
                    if (vasPlaques != null)
                    {
                        var vasItem = vasPlaques.CurrentChildItem as VasPlaques.VasPlaqueSplitter;
                        if (vasItem != null && vasItem.GeoFeature != null)
                        {
                            vasItem.Rotate(delta);
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Deactivates, reactivates and re-initializes the current item, then lets it take values
        /// from the previous item and adds its feature under the selected fetus, in that order.
        /// </summary>
        public void ReselectCurrentItem()
        {
            var topItem = GetMeasureCurrentItem();
            if (topItem != null)
            {
                topItem.OnDeActivate();
                topItem.OnActivate();
                topItem.Initialize(null);
                topItem.DownloadValueFromPreviousItem();
                _measuredResults.AddItemFeature(topItem as TopItem, ObstetricDataProvider.SelectedFetusIndex);
            }
        }

        public void ChangeActiveIndex()
        {
            var topItem = GetMeasureCurrentItem();
            if (topItem != null)
            {
                topItem.ChangeActiveIndex();
            }
        }

        /// <summary>
        /// Depth items ignore the 3D render view. Hover or a click (the items' LeftClick, Confirm and
        /// double click, which the area view model sends as MouseDown and MouseDoubleClick) in a
        /// mode the item cannot measure activates that mode and its visual instead of measuring.
        /// Drag, pull and precise-move always execute.
        /// </summary>
        void OnMousePositionChanged(object sender, VisualAreaEventArgs e)
        {
            // Becomes true only for the mouse actions that the checks below let through to the
            // item's Execute.
            bool isExecute = false;
            var topItem = GetMeasureCurrentItem();
            // Depth items are not measured while the active visual's tissue has 3D rendering
            // started.
            if (topItem != null && topItem.BaseType == MeasureTypes.Depth)
            {
                //Ignore measuring depth in 3D render area. 
                var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                if (scanImage == null)
                {
                    return;
                }
                var visual = scanImage.ActiveVisual;
                if (visual != null && visual.Tissue != null)
                {
                    var start3D = visual.Tissue.GetParameterValue(RecordParams.P_3D_RENDER_START, false);
                    if (start3D)
                    {
                        return;
                    }
                }
            }
            // Mouse input reaches the item only while measuring, with a selected sub-item, an
            // event not already handled, and a visual area that has a mode.
            if (IsMeasureRunning
                && topItem != null 
                && topItem.SelectedItem != null 
                && e != null 
                && !e.Handled
                && e.PointInfo != null 
                && e.PointInfo.VisualArea != null
                && e.PointInfo.VisualArea.Mode != null)
            {
                // Actions on a 3D render area are only logged.
                if (e.PointInfo.VisualArea.VisualAreaType == VisualAreaTypeEnum.Render3D)
                {
                    Logger.WriteLineInfo("Mouse action on 3d render area.");
                }
                else
                {
                    var measureItem = topItem.SelectedItem;
                    var pi = e.PointInfo;
                    var mode = pi.VisualArea.Mode;

                    // Hover and click actions in a mode the sub-item does not support activate
                    // that mode and its visual instead of measuring.
                    if (pi.Action == PointAction.Hover || pi.Action == PointAction.MouseDown || pi.Action == PointAction.MouseDoubleClick)
                    {
                        if (!measureItem.BaseType.SupportedModes.Contains(mode.ModeType))
                        {
                            mode.Active = true;
                            if (!mode.Visual.Active)
                            {
                                mode.Visual.Active = true;
                            }
                        }
                        else
                        {
                            isExecute = true;
                        }
                    }
                    else if (pi.Action == PointAction.Drag 
                        || e.PointInfo.Action == PointAction.Pull
                        || e.PointInfo.Action == PointAction.PreciseMove)
                    {//上下移动 contourcalibration标尺
                        isExecute = true;
                    }
                }
            }
            if (isExecute)
            {
                // When Execute reports a result, the item's feature is added or moved to the end
                // of the sequence under the selected fetus.
                using (_deleteAdornerBreaker.PauseProcessing())
                {
                    if (topItem.Execute(e.PointInfo))
                    {
                        _measuredResults.AddItemFeature(topItem as TopItem, ObstetricDataProvider.SelectedFetusIndex);
                    }
                }
            }

            // The depth readout is kept only while measuring a depth item over a visual area; in
            // every other case Depth is set to null and DepthChanged is raised on each event.
            if (IsMeasureRunning
                && _currentItem != null
                && _currentItem.BaseType == MeasureTypes.Depth 
                && e != null
                && e.PointInfo != null
                && e.PointInfo.VisualArea != null)
            {
                if (Depth == null)
                {
                    Depth = new FloatValue("Depth");
                }
                var mode = e.PointInfo.VisualArea.Mode;
                // Depth is read on the active mode, or on an inactive mode whose visual has a flow
                // with scale enabled.
                if (mode != null && (mode.Active //是激活状态
                    || (!mode.Active && mode.Visual != null //处于flow 的ref状态,并且flow（CF，PW）比例开启
                        && mode.Visual.Flow != null
                        && mode.Visual.Flow.GetParameterValue(RecordParams.P_SCALE_ENABLED, false))))
                {
                    var logicValue = e.PointInfo.LogicPoint.Y;
                    // A logic Y at or below 0 gives float.MinValue, which the range check below
                    // turns into 0; for example, logic Y 0 shows depth 0.
                    var value = logicValue > 0 ? e.PointInfo.VisualArea.ViewPort.Physical.Convert(e.PointInfo.LogicPoint).Y : float.MinValue;
                    var unit = e.PointInfo.YUnit;
                    // DepthChanged is raised only when the value or unit differs from the last
                    // one.
                    if (Depth.Value != value || Depth.Unit != unit)
                    {
                        Depth.Value = (float)value;
                        // Values at the float limits show as 0.
                        if (Depth.Value >= float.MaxValue || Depth.Value <= float.MinValue)
                        {
                            Depth.Value = 0;
                        }
                        Depth.Unit = unit;
                        OnDepthChanged();
                    }
                }
            }
            else
            {
                Depth = null;
                OnDepthChanged();
            }
        }

        /// <summary>
        /// Reads the live chain of application, current mode, current folder and current item, not
        /// the cached _currentItem, so it is correct even before the cache handlers have run.
        /// </summary>
        ITopItem GetMeasureCurrentItem()
        {
            if (WorkingApplication != null)
            {
                var measureMode = WorkingApplication.CurrentMode;
                if (measureMode != null)
                {
                    var folder = measureMode.CurrentFolder;
                    if (folder != null)
                    {
                        return folder.CurrentItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// True only for the item remembered at Retain, while it still supports retain and is
        /// running.
        /// </summary>
        internal bool NeedRetain(ITopItem item)
        {
            if (item == null || _retainItem == null)
                return false;
            return _retainItem == item && item.SupportRetain && item.State == ItemStates.Running;
        }


        /// <summary>
        /// Links a tracked feature to the fetus index and folder key under which it was stored, so
        /// RemoveFeature can find its folder again.
        /// </summary>
        private class MeasuredFeatureNode
        {
            public MeasuredFeature Feature { get; private set; }
            public int FetusIndex { get; private set; }
            public string FolderKey { get; private set; }

            public MeasuredFeatureNode(int fetusIndex, string folderKey, MeasuredFeature feature)
            {
                FetusIndex = fetusIndex;
                FolderKey = folderKey;
                Feature = feature;
            }
        }
        /// <summary>
        /// Result tree of fetus, folder and feature, plus _sequences, the creation-order list of
        /// tracked features. AddItemFeature and RemoveFeature change the tree, the list and the
        /// sequence manager's entries together.
        /// </summary>
        public class MeasuredResults : ResultsNode<FetusNode>, IMeasuredResults
        {
            /// <summary>
            /// Creation order; the last node is the most recent feature, which GetLast and
            /// ClearAllRetainCurrent rely on.
            /// </summary>
            private readonly LinkedList<MeasuredFeatureNode> _sequences = new LinkedList<MeasuredFeatureNode>();
            private readonly MeasureServiceImpl _measureServiceImpl;
            /// <summary>
            /// Nesting depth of force-clear transactions; while above 0, ClearAll removes replayed
            /// features too.
            /// </summary>
            private int _forceClearLevel;
            private ISequenceManager _sequenceManager;

            public MeasuredResults(MeasureServiceImpl measureServiceImpl,CollectionChangedEventHandler<FetusNode> childNodesChangedCallback = null)
                :base("RunningResults", childNodesChangedCallback)
            {
                _measureServiceImpl = measureServiceImpl;
            }

            /// <summary>
            /// Throws on null; must run before any method that adds or removes sequence entries.
            /// </summary>
            internal void Initialize(ISequenceManager sequenceManager)
            {
                if (sequenceManager == null) throw new ArgumentNullException("sequenceManager");
                _sequenceManager = sequenceManager;
                _sequenceManager.DeleteAdornerEntryRequest += SequenceManagerOnDeleteAdornerEntryRequest;
            }

            /// <summary>
            /// Throws if called twice or before Initialize, because the field is then null.
            /// </summary>
            internal void UnInitialize()
            {
                if (_sequenceManager == null) throw new ArgumentNullException("sequenceManager");
                _sequenceManager.DeleteAdornerEntryRequest -= SequenceManagerOnDeleteAdornerEntryRequest;
                _sequenceManager = null;
            }
            /// <summary>
            /// Cancels generic deletion of any measured feature, so these features are removed only
            /// through this class.
            /// </summary>
            void SequenceManagerOnDeleteAdornerEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
            {
                var adornerEntry = e.Instance;
                if (adornerEntry is IMeasuredFeature)
                {
                    e.Cancel = true;
                }
            }

            /// <summary>
            /// A fetus whose index already exists replaces the old node at the same position, with
            /// an error logged; false is returned if the old node cannot be removed.
            /// </summary>
            internal override bool Add(FetusNode item)
            {
                var foundItem = this.FirstOrDefault(x => x.FetusIndex == item.FetusIndex);
                if (foundItem != null)
                {
                    Logger.WriteLineError("Fetus with same index {0} already exist, will be removed.", foundItem.FetusIndex);
                    var index = IndexOf(foundItem);
                    if (Remove(foundItem))
                    {
                        Insert(index, item);
                        return true;
                    }
                }
                else
                {
                    return base.Add(item);
                }
                return false;
            }

            /// <summary>
            /// Requires the item's folder, mode and application. A feature that is already tracked
            /// is only moved to the end of the sequence; a new one is filed under its fetus and
            /// folder, numbered, added to the current scan node and appended.
            /// </summary>
            internal void AddItemFeature(TopItem item, int fetusIndex = -1)
            {
                if (item != null && item.Folder != null && item.Folder.Mode != null && item.Folder.Mode.Application != null)
                {
                    // An item that has produced no feature yet adds nothing.
                    if (item.AssociatedItem.Feature == null)
                        return;
                    var feature = item.AssociatedItem.Feature;
                    // A tracked feature is taken out here and appended again at the end below, so
                    // repeated executes keep it as the most recent entry.
                    var node = _sequences.FirstOrDefault(x => x.Feature == feature);
                    if (node != null)
                    {
                        _sequences.Remove(node);
                        _sequenceManager.RemoveEntry(node.Feature);
                    }
                    else
                    {
                        var measureFolderName = item.Folder.Name;
                        var applicationId = item.Folder.Mode.Application.Id;
                        var applicationName = item.Folder.Mode.Application.Description;
                        var modeName = MeasureModeTypes.GetModeNameForWorkSheet(item.Folder.Mode);
                        // The folder key is built from application id, worksheet mode name and
                        // folder name, so the same folder name in two modes gives two folder
                        // nodes.
                        var folderKey = FolderNode.FormateName(applicationId, modeName, measureFolderName);
                        node = new MeasureServiceImpl.MeasuredFeatureNode(fetusIndex, folderKey, feature);
                        // Change notifications are held while fetus and folder nodes are created,
                        // so listeners see the result after the nodes are complete.
                        using (LockOnCollectionChanged())
                        {
                            var fetusNode = TryGetFetusNode(fetusIndex);
                            if (fetusNode == null)
                            {
                                fetusNode = new FetusNode(fetusIndex, null);
                                Add(fetusNode);
                            }
                            using (fetusNode.LockOnCollectionChanged())
                            {
                                var foldNode = fetusNode.TryGetItem(folderKey);
                                if (foldNode == null)
                                {
                                    foldNode = new FolderNode(applicationId, applicationName, modeName, measureFolderName);
                                    fetusNode.Add(foldNode);
                                }
                                if (foldNode.Add(feature))
                                {
                                    feature.FetusIndex = fetusIndex;
                                    UpdateIndex();
                                }
                            }
                        }
                        // The scan node keeps its own copy of the result; it is skipped when
                        // GetScanNode returns null.
                        var scanNode = _measureServiceImpl.GetScanNode();
                        if (scanNode != null)
                        {
                            scanNode.AddMeasuredFeature(fetusIndex, applicationId, applicationName, modeName, measureFolderName, feature);
                        }
                    }
                    _sequences.AddLast(node);
                    _sequenceManager.AddEntry(node.Feature);
                }
            }

            /// <summary>
            /// Removes each feature that is not replayed, or every feature under a force
            /// transaction. EFW dependents kept for an unfreeze only lose their geometry.
            /// </summary>
            internal void ClearAll()
            {
                using (_measureServiceImpl._deleteAdornerBreaker.PauseProcessing())
                {
                    // Iterates a copy because RemoveFeature changes _sequences.
                    foreach (var f in _sequences.ToList())
                    {
                        if (!f.Feature.IsReplayed || _forceClearLevel>0)
                        {
                            if (_measureServiceImpl._efwDependents.Count > 0 
                                && _measureServiceImpl._efwDependents.Contains(f.Feature))
                            {
                                f.Feature.DetachGeometry();
                            }
                            else
                            {
                                RemoveFeature(f.Feature);
                            }
                        }
                    }
                    UpdateIndex();
                }
            }
            /// <summary>
            /// Takes the current item's feature out of the list and clears its geometry and
            /// selected sub-items, clears all other results, then appends it back as the last
            /// entry. With no current item nothing is cleared.
            /// </summary>
            internal void ClearAllRetainCurrent()
            {
                using (_measureServiceImpl._deleteAdornerBreaker.PauseProcessing())
                {
                    var item = _measureServiceImpl.GetMeasureCurrentItem() as TopItem;
                    if (item == null)
                        return;
                    var currentFeature = item.AssociatedItem.Feature;
                    var currentFeatureNode = _sequences.FirstOrDefault(x => x.Feature == currentFeature);
                    if (currentFeature != null && currentFeatureNode!=null)
                    {
                        item.UnExecute(UnExecuteAction.GeometryOnly);
                        item.SortedSelectedItems.Clear();
                        _sequences.Remove(currentFeatureNode);
                        _sequenceManager.RemoveEntry(currentFeatureNode.Feature);
                    }
                    ClearAll();
                    if (currentFeatureNode != null)
                    {
                        _sequences.AddLast(currentFeatureNode);
                        _sequenceManager.AddEntry(currentFeatureNode.Feature);
                    }
                    UpdateIndex();
                }
            }
            /// <summary>
            /// Detaches the geometry of every tracked feature and of the current item, but leaves
            /// the features in the tree and the list; used when the cine frame changes.
            /// </summary>
            internal void ClearAllGeometries()
            {
                using (_measureServiceImpl._deleteAdornerBreaker.PauseProcessing())
                {
                    var item = _measureServiceImpl.GetMeasureCurrentItem() as TopItem;
                    if (item == null)
                        return;
                    var currentFeature = item.AssociatedItem.Feature;
                    var currentFeatureNode = _sequences.FirstOrDefault(x => x.Feature == currentFeature);
                    if (currentFeature != null && currentFeatureNode != null)
                    {
                        item.UnExecute(UnExecuteAction.GeometryOnly);
                    }
                    foreach (var f in _sequences.ToList())
                    {
                        f.Feature.DetachGeometry();
                    }
                }
            }
            /// <summary>
            ///     测量数据发生变化后，需要更新所有的index
            /// </summary>
            public void UpdateIndex()
            {
                // One counter passed by reference across all fetuses and folders, so numbering
                // starts at 1 and continues from one folder to the next instead of restarting.
                var i = 1;
                foreach (FetusNode fetus in this)
                {
                    foreach (var folder in fetus)
                    {
                        folder.UpdateIndex(ref i);
                    }
                }
            }

            /// <summary>
            /// Fails for a null or untracked feature. On success it drops the feature's profile
            /// line, geometry, list node and sequence entry, prunes a folder and then a fetus that
            /// became empty, and detaches the creator. The folder key is returned for scan-node
            /// removal.
            /// </summary>
            private bool RemoveFeature(MeasuredFeature feature, out string folderNodeKey)
            {
                folderNodeKey = string.Empty;
                if (feature == null)
                {
                    return false;
                }
                var node = _sequences.FirstOrDefault(x => x.Feature == feature);
                if (node == null)
                {
                    return false;
                }
                var fetusNode = TryGetFetusNode(node.FetusIndex);
                if (fetusNode == null)
                {
                    return false;
                }
                folderNodeKey = node.FolderKey;
                var folderNode = fetusNode.TryGetItem(folderNodeKey);
                if (folderNode != null && folderNode.Remove(feature))
                {
                    _measureServiceImpl.FlowVelocityProfile.RemoveProfileLine(feature);
                    feature.DetachGeometry();
                    _sequences.Remove(node);
                    _sequenceManager.RemoveEntry(feature);
                    if (folderNode.Count == 0)
                    {
                        fetusNode.Remove(folderNode);
                        if (fetusNode.Count == 0)
                        {
                            Remove(fetusNode);
                        }
                    }
                    feature.DetachCreator();
                    return true;
                }
                return false;
            }

            internal bool RemoveFeature(MeasuredFeature feature)
            {
                string folderNodeKey;
                return RemoveFeature(feature, out folderNodeKey);
            }

            /// <summary>
            /// Like RemoveFeature, and also removes the feature from the current scan node under
            /// its fetus index and folder key.
            /// </summary>
            internal void DeleteFeature(MeasuredFeature feature)
            {
                string folderNodeKey;
                if (RemoveFeature(feature, out folderNodeKey))
                {
                    var scanNode = _measureServiceImpl.GetScanNode();
                    if (scanNode != null)
                    {
                        scanNode.RemoveFeature(feature.FetusIndex, folderNodeKey, feature);
                    }
                }
            }

            /// <summary>
            /// Fetus nodes are keyed by the invariant-culture string of the index, so -1 looks up
            /// "-1".
            /// </summary>
            public FetusNode TryGetFetusNode(int fetusIndex)
            {
                return TryGetItem(fetusIndex.ToString(CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Searches from the newest entry backwards and returns the first feature in the list.
            /// Throws ArgumentException for an empty list or one longer than the sequence, and
            /// InvalidOperationException when no entry matches.
            /// </summary>
            public MeasuredFeature GetLast(List<IMeasuredFeature> featureList)
            {
                if (featureList.Count < 1 || _sequences.Count < featureList.Count)
                {
                    throw new ArgumentException();
                }
                int i = 0;
                var next = _sequences.Last;
                while (i++ < _sequences.Count)
                {
                    if (featureList.Contains(next.Value.Feature))
                    {
                        return next.Value.Feature;
                    }
                    next = next.Previous;
                }
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Writes nothing when empty or in Retain. Otherwise writes a root element with the
            /// serializer version, one child per fetus node and an optional profile node;
            /// FileMode.Create overwrites an existing file, and errors are logged and rethrown to
            /// the caller.
            /// </summary>
            internal void Serialize(string fileName)
            {
                if (ChildNodes.Count <= 0 || _measureServiceImpl.State == MeasurementStatus.Retain)
                {
                    return;
                }
                try
                {
                    var doc = new XmlDocument();
                    var rootNode = doc.CreateElement(typeof(MeasuredResults).Name);
                    rootNode.Attributes.Append(SerializeHelper.CreateAttribute(doc, SerializeHelper.VersionKey,
                        SerializeHelper.CurrentVersion.ToString(4)));
                    doc.AppendChild(rootNode);
                    foreach (var e in ChildNodes)
                    {
                        if (e != null)
                        {
                            var node = e.Serialize(doc);
                            if (node != null)
                            {
                                rootNode.AppendChild(node);
                            }
                        }
                    }
                    if(_measureServiceImpl.FlowVelocityProfile.ProfileLines.Count > 0)
                    {
                        var node = _measureServiceImpl.FlowVelocityProfile.Serialize(doc);
                        rootNode.AppendChild(node);
                    }
                    using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
                    {
                        doc.Save(fs);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError(e.Message);
                    throw;
                }
            }

            /// <summary>
            /// Loads a file written by Serialize into the tree, rebuilds the creation list in tree
            /// order and reattaches each feature's geometry to its replayed visual area. Any
            /// exception is logged and swallowed, so a partial load can remain.
            /// </summary>
            internal void Deserialize(string fileName, Dictionary<Guid, IVisualArea> adornerTree, IList<IVisualArea> visualAreas)
            {
                //visualAreas stay still.
                var eventLocks = new List<IDisposable>();
                // Adorner change events on every given visual area are held during loading and
                // released in finally, even on failure.
                try
                {
                    if (visualAreas != null)
                    {
                        foreach (var visualArea in visualAreas)
                        {
                            eventLocks.Add(visualArea.Adorners.LockOnCollectionChanged());
                        }
                    }
                    if (File.Exists(fileName))
                    {
                        var doc = new XmlDocument();
                        // With no resolver, external references in the file are not fetched while
                        // loading.
                        doc.XmlResolver = null;
                        doc.Load(fileName);
                        var rootNode = doc.SelectSingleNode(typeof(MeasuredResults).Name);
                        // Starts empty, so when the file has no profile node, CopyFrom replaces
                        // the current profile with an empty one; if several are present the last
                        // wins.
                        FlowVelocityProfile flowVelocityProfile = new FlowVelocityProfile(); 
                        if (rootNode != null && rootNode.HasChildNodes)
                        {
                            foreach (XmlElement node in rootNode.ChildNodes)
                            {
                                var serializeObj = SerializeHelper.DeSerialize(this, node);
                                var fetusNode = serializeObj as FetusNode;
                                if (fetusNode != null)
                                {
                                    Add(fetusNode);
                                }
                                else
                                {
                                    var tempFlowVelocityProfile = serializeObj as FlowVelocityProfile;
                                    if(tempFlowVelocityProfile != null)
                                    {
                                        flowVelocityProfile = tempFlowVelocityProfile;
                                    }
                                }
                            }
                        }

                        UpdateIndex();
                        _measureServiceImpl.FlowVelocityProfile.CopyFrom(flowVelocityProfile);

                        foreach (FetusNode fetus in this)
                        {
                            foreach (var folder in fetus)
                            {
                                foreach (MeasuredFeature feature in folder)
                                {
                                    _sequences.AddLast(new MeasuredFeatureNode(fetus.FetusIndex, folder.Name,
                                        feature));

                                    SynchMeasureFeatureAdorners(feature, adornerTree);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed reload MeasuredResults from {0} ex:{1}",
                        fileName, ex);
                }
                finally
                {
                    foreach (var eventLock in eventLocks)
                    {
                        eventLock.Dispose();
                    }
                    eventLocks.Clear();
                }
            }

            /// <summary>
            /// Replays this feature's geometry on the area recorded for its Guid, then recurses
            /// through all child features; a null feature or tree ends the walk.
            /// </summary>
            private void SynchMeasureFeatureAdorners(IMeasuredFeature measuredFeature, Dictionary<Guid, IVisualArea> adornerTree)
            {
                if (measuredFeature == null || adornerTree == null)
                {
                    return;
                }

                var geoFeature = measuredFeature as GeometryFeature;
                if (geoFeature != null && adornerTree.ContainsKey(geoFeature.Guid))
                {
                    var visualArea = adornerTree[geoFeature.Guid];
                    geoFeature.ReplayOnVisualArea(visualArea);
                }

                foreach (var keyValuePair in measuredFeature.ChildFeatures)
                {
                    SynchMeasureFeatureAdorners(keyValuePair.Value, adornerTree);
                }
            }
            /// <summary>
            /// Used in a using block; each transaction raises the level by one and its Dispose
            /// lowers it, so nesting works.
            /// </summary>
            internal IDisposable CreateForceClearAllTranscation()
            {
                return new ForceClearAllTranscation(this);
            }
            class ForceClearAllTranscation : IDisposable
            {
                readonly MeasuredResults _measuredResults;

                public ForceClearAllTranscation(MeasuredResults measuredResults)
                {
                    _measuredResults = measuredResults;
                    _measuredResults._forceClearLevel++;
                }

                public void Dispose()
                {
                    _measuredResults._forceClearLevel--;
                }
            }
        }

        /// <summary>
        /// Mirrors system parameters as typed values. The constructor reads each one, seeds the
        /// value by calling its handler once, and subscribes to later changes. Parameters collects
        /// the ones meant to be listed with the measurement settings.
        /// </summary>
        private class MeasurementSettings : IMeasurementSettings
        {
            private readonly MeasureServiceImpl _measureService;
            private readonly ISystemSettingManager _systemSettingManager;
            /// <summary>
            /// Result digits used when the DecimalPlaces parameter is absent.
            /// </summary>
            private const int _decimalPlaces = 2;
            private readonly FloatParameter _resultDigitsParameter;
            private readonly StringParameter _autoSnapThresholdParameter;
            private readonly StringParameter _unFreezingActionParameter;
            private readonly StringParameter _efwTableParameter;
            private readonly BoolParameter _showGAParameter;
            private readonly BoolParameter _showEDDParameter;
            private readonly BoolParameter _showPercentileParameter;
            private readonly BoolParameter _autoEFWCalculator;
            private readonly BoolParameter _addOneWeekkForEDDParameter;
            private readonly StringParameter _gaFormatParameter;
            private readonly BoolParameter _isSaveMeasureAdornerOnClipBoard;
            /// <summary>
            /// Cached per exam by OnUpdateCurrentExamCoefficient; while null the getters return the
            /// PSAD defaults.
            /// </summary>
            private float? _psa;
            private float? _ppsaCoefficient;
            private readonly StringParameter _lengthTypeUnitParameter;
            private readonly BoolParameter _showArrowCursorParameter;

            private StatisticEnum _defaultStatistic = StatisticEnum.Average;
            private readonly StringParameter _defaultStatisticParameter;
            private readonly StringParameter _highFrequencyProbeLengthUnitParameter;

            private Unit _lengthTypeUnit;
            private Unit _highFrequencyProbeLengthUnit;
            private StringParameter _efwUnitParameter;

            public event EventHandler<NotifyEventArgs<string>> SettingChanged;

            public int ResultDigits { get; private set; }
            public double AutoSnapThreshold { get; private set; } 
            /// <summary>
            /// These flags are read live from the system settings on every access; a parameter that
            /// is not a BoolParameter reads as false.
            /// </summary>
            public bool ShowGA { get { return ParseBool(_systemSettingManager.Parameters["ShowGaAfterMeasure"]); } }
            public bool ShowEDD { get { return ParseBool(_systemSettingManager.Parameters["ShowEDDAfterMeasure"]); } }
            public bool ShowPercentile { get { return ParseBool(_systemSettingManager.Parameters["ShowPercentileAfterMeasure"]); } }
            public bool AutoEFWCalculator { get { return ParseBool(_systemSettingManager.Parameters["AutoEFWCalculator"]); } }
            public bool AddOneWeekForEDD { get { return ParseBool(_systemSettingManager.Parameters["AddOneWeekToEddCalc"]); } }
            public Unit GAUnit { get; private set; }

            public string EFWTable { get; private set; }

            

            public bool IsSaveMeasureAdornerToClipBoard
            {
                get { return ParseBool(_isSaveMeasureAdornerOnClipBoard); }
            }


            #region Measure Annotation

            public bool ShowBriefAnnotation { get { return ParseBool(_systemSettingManager.Parameters["ShowBriefAnnotation"]); } }

            #endregion

            /// <summary>
            /// True unless the HoldResultUnFreezed parameter is absent or set to "Clear"; read by
            /// OnLiveVisualUnFreezing.
            /// </summary>
            internal bool RetainWhileUnFreezing { get; private set; }

            INamedList<ParameterBase> IMeasurementSettings.Parameters { get { return Parameters; } }
            internal NamedList<ParameterBase> Parameters { get; private set; }

            /// <summary>
            /// A real change reloads the application metas for the active probe, but only once the
            /// metas exist, so seeding in the constructor does not reload.
            /// </summary>
            public Unit LengthTypeUnit
            { 
                get { return _lengthTypeUnit; }
                private set
                {
                    if (_lengthTypeUnit != value)
                    {
                        _lengthTypeUnit = value;
                        if (_measureService._measureAppMetas!=null && _measureService._probeManager.ActiveVisualProbe != null)
                        {
                            _measureService._measureAppMetas.ReloadByGlobalSettingsChanged(_measureService._probeManager.ActiveVisualProbe.Name);
                        }
                    }
                }
            }

            public Unit HighFrequencyProbeLengthUnit
            {
                get { return _highFrequencyProbeLengthUnit; }
                private set
                {
                    if (_highFrequencyProbeLengthUnit != value)
                    {
                        _highFrequencyProbeLengthUnit = value;
                        if (_measureService._measureAppMetas != null && _measureService._probeManager.ActiveVisualProbe != null)
                        {
                            _measureService._measureAppMetas.ReloadByGlobalSettingsChanged(_measureService._probeManager.ActiveVisualProbe.Name);
                        }
                    }
                }
            }

            /// <summary>
            /// Used as the worksheet statistic; the setter ignores a value equal to the current
            /// one.
            /// </summary>
            public StatisticEnum DefaultStatistic
            {
                get { return _defaultStatistic; }
                set
                {
                    if (_defaultStatistic != value)
                    {
                        _defaultStatistic = value;
                    }
                }
            }

            public string EFWUnit { get; private set; }

            /// <summary>
            /// Fixed order of obstetric item names for the worksheet.
            /// </summary>
            private readonly List<string> _worksheetOBSequence;
            public List<string> WorksheetOBSequence
            {
                get { return _worksheetOBSequence; }
            }

            /// <summary>
            /// Every handler is called once even when its parameter is absent, so each property
            /// gets its fallback value. The last step needs the owning service's state to be set
            /// already.
            /// </summary>
            internal MeasurementSettings(MeasureServiceImpl measureService)
            {
                _measureService = measureService;
                _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                Parameters = new NamedList<ParameterBase>();
                _resultDigitsParameter = 
                    _systemSettingManager.Parameters.TryGetItem("DecimalPlaces") 
                    as FloatParameter;
                if (_resultDigitsParameter != null)
                {
                    _resultDigitsParameter.ValueChanged += OnDecimalPlacesChanged;
                }
                // Seeds ResultDigits, falling back to 2 when the parameter is absent.
                OnDecimalPlacesChanged(_resultDigitsParameter, EventArgs.Empty);
                
                _autoSnapThresholdParameter = _systemSettingManager.Parameters.TryGetItem("AutoSnapDistance") as StringParameter;
                if (_autoSnapThresholdParameter != null)
                {
                    _autoSnapThresholdParameter.ValueChanged += OnAutoSnapThresholdChanged;
                }
                OnAutoSnapThresholdChanged(null, null);

                _unFreezingActionParameter = _systemSettingManager.Parameters.TryGetItem("HoldResultUnFreezed") as StringParameter;
                if (_unFreezingActionParameter != null)
                {
                    _unFreezingActionParameter.ValueChanged += OnUnFreezingActionChanged;
                }
                OnUnFreezingActionChanged(null, null);

                _efwTableParameter = _systemSettingManager.Parameters.TryGetItem("EFW_Table") as StringParameter;
                if (_efwTableParameter != null)
                {
                    _efwTableParameter.ValueChanged += OnEfwTableChanged;
                    Parameters.Add(_efwTableParameter);
                }
                OnEfwTableChanged(_efwTableParameter, EventArgs.Empty);

                // Set Percentile configuration
                foreach (var p in _systemSettingManager.Parameters.OfType<StringParameter>().Where(x => x.Meta.Section == "GATableForSpecificItem"))
                {
                    p.ValueChanged += (sender, e) => OnSettingChanged(((StringParameter)sender).Name);
                    Parameters.Add(p);
                }

                // EDD/GA
                _showGAParameter = _systemSettingManager.Parameters.TryGetItem("ShowGaAfterMeasure") as BoolParameter;
                if (_showGAParameter != null)
                {
                    _showGAParameter.ValueChanged += OnShoGAChanged;
                    Parameters.Add(_showGAParameter);
                }

                _showEDDParameter = _systemSettingManager.Parameters.TryGetItem("ShowEDDAfterMeasure") as BoolParameter;
                if (_showEDDParameter != null)
                {
                    _showEDDParameter.ValueChanged += OnShowEddChanged;
                    Parameters.Add(_showEDDParameter);
                }

                _showPercentileParameter = _systemSettingManager.Parameters.TryGetItem("ShowPercentileAfterMeasure") as BoolParameter;
                if (_showPercentileParameter != null)
                {
                    _showPercentileParameter.ValueChanged += OnShowPercentileParameterValueChanged;
                    Parameters.Add(_showPercentileParameter);
                }

                _autoEFWCalculator = _systemSettingManager.Parameters.TryGetItem("AutoEFWCalculator") as BoolParameter;
                if (_autoEFWCalculator != null)
                {
                    _autoEFWCalculator.ValueChanged += OnAutoEfwCalculatorValueChanged;
                    Parameters.Add(_autoEFWCalculator);
                }
                
                // Listed but not observed; AddOneWeekForEDD reads the parameter live.
                _addOneWeekkForEDDParameter = _systemSettingManager.Parameters.TryGetItem("AddOneWeekToEddCalc") as BoolParameter;
                if (_addOneWeekkForEDDParameter != null)
                {
                    Parameters.Add(_addOneWeekkForEDDParameter);
                }

                _gaFormatParameter = _systemSettingManager.Parameters.TryGetItem("GADisplayFormat") as StringParameter;
                if (_gaFormatParameter != null)
                {
                    _gaFormatParameter.ValueChanged += OnGADisplayFormatChanged;
                    Parameters.Add(_gaFormatParameter);
                }
                OnGADisplayFormatChanged(_gaFormatParameter, EventArgs.Empty);
                
                // Neither listed nor observed; IsSaveMeasureAdornerToClipBoard reads it on each
                // call.
                _isSaveMeasureAdornerOnClipBoard = _systemSettingManager.Parameters.TryGetItem("HoldMeasureLine") as BoolParameter;

                _lengthTypeUnitParameter = _systemSettingManager.Parameters.TryGetItem("LengthTypeUnit") as StringParameter;
                if (_lengthTypeUnitParameter != null)
                {
                    _lengthTypeUnitParameter.ValueChanged += OnLengthTypeUnitChanged;
                    Parameters.Add(_lengthTypeUnitParameter);
                }
                OnLengthTypeUnitChanged(_lengthTypeUnitParameter, EventArgs.Empty);

                _highFrequencyProbeLengthUnitParameter = _systemSettingManager.Parameters.TryGetItem("HighFrequencyProbeLengthUnit") as StringParameter;
                if (_highFrequencyProbeLengthUnitParameter != null)
                {
                    _highFrequencyProbeLengthUnitParameter.ValueChanged += OnHighFrequencyProbeLengthUnitChanged;
                    Parameters.Add(_highFrequencyProbeLengthUnitParameter);
                }
                OnHighFrequencyProbeLengthUnitChanged(_highFrequencyProbeLengthUnitParameter, EventArgs.Empty);

                // Observed but not listed; only the arrow cursor visibility depends on it.
                _showArrowCursorParameter = _systemSettingManager.Parameters.TryGetItem("ShowArrowCursor") as BoolParameter;
                if (_showArrowCursorParameter != null)
                {
                    _showArrowCursorParameter.ValueChanged += OnShowArrowCursorChanged;
                }
                OnShowArrowCursorChanged(_showArrowCursorParameter, EventArgs.Empty);

                _defaultStatisticParameter = _systemSettingManager.Parameters.TryGetItem("WorkSheetStatistic") as StringParameter;
                if (_defaultStatisticParameter != null)
                {
                    _defaultStatisticParameter.ValueChanged += OnWorkSheetStatisticChanged;
                    Parameters.Add(_defaultStatisticParameter);
                }
                OnWorkSheetStatisticChanged(_defaultStatisticParameter, EventArgs.Empty);

                _efwUnitParameter = _systemSettingManager.Parameters.TryGetItem("EFWUnit") as StringParameter;
                if(_efwUnitParameter != null)
                {
                    _efwUnitParameter.ValueChanged += OnEFWUnitChanged;
                    Parameters.Add(_efwUnitParameter);
                }
                OnEFWUnitChanged(_efwUnitParameter, EventArgs.Empty);


                _worksheetOBSequence = new List<string>(){"GS",
                                                            "CRL",
                                                            "BPD",
                                                            "OFD",
                                                            "HC",
                                                            "TCD",
                                                            "CD","BD","OOD","IOD",
                                                            "HL","ULNA","RAD",
                                                            "APAD","TAD",
                                                            "AC","APTD","TTD","AxT","FTA","THD",
                                                            "SL","FL",
                                                            "ThC","TIB","FIB",
                                                            "Ft"};
                // Arrow cursor visibility depends on both this parameter and the measuring flag,
                // so it is recomputed whenever measuring starts or stops.
                _measureService.IsMeasureRunningChanged += OnIsMeasureRunningChanged;
                OnIsMeasureRunningChanged(null, EventArgs.Empty);

            }

            /// <summary>
            /// Maps the parameter text to a statistic; empty or unknown text keeps the previous
            /// value, Average at first.
            /// </summary>
            void OnWorkSheetStatisticChanged(object sender, EventArgs e)
            {
                var temp = DefaultStatistic;
                if (_defaultStatisticParameter != null 
                    && !string.IsNullOrEmpty(_defaultStatisticParameter.Value))
                {
                    switch (_defaultStatisticParameter.Value)
                    {
                        case "StatisticAverage":
                            temp = StatisticEnum.Average;
                            break;
                        case "StatisticMin":
                            temp = StatisticEnum.Min;
                            break;
                        case "StatisticMax":
                            temp = StatisticEnum.Max;
                            break;
                        case "StatisticLast":
                            temp = StatisticEnum.Last;
                            break;
                        default:
                            break;
                    }
                }

                DefaultStatistic = temp;
            }

            /// <summary>
            /// The arrow cursor is shown when the parameter allows it, or is absent, and measuring
            /// is not running.
            /// </summary>
            void OnIsMeasureRunningChanged(object sender, EventArgs e)
            {
                var show = _showArrowCursorParameter == null || _showArrowCursorParameter.Value;
                var service = ServiceManager.Instance.GetService<IRenderService>();
                service.AuxiliaryLineLayer.IsShowArrowCursor = show && !_measureService.IsMeasureRunning;
            }

            /// <summary>
            /// Same rule as above, but the value is taken from the changed parameter passed as
            /// sender.
            /// </summary>
            void OnShowArrowCursorChanged(object sender, EventArgs e)
            {
                var parameter = sender as BoolParameter;
                var show = parameter == null || parameter.Value;
                var service = ServiceManager.Instance.GetService<IRenderService>();
                service.AuxiliaryLineLayer.IsShowArrowCursor = show && !_measureService.IsMeasureRunning;
            }

            void OnAutoEfwCalculatorValueChanged(object sender, EventArgs e)
            {
                OnSettingChanged("AutoEFWCalculator");
            }

            void OnShowPercentileParameterValueChanged(object sender, EventArgs e)
            {
                OnSettingChanged("ShowPercentile");
            }

            /// <summary>
            /// Needs the running exam, probe manager and clipboard service from PostInitialize; the
            /// coefficients refresh on exam, visual or clip image changes.
            /// </summary>
            internal void Initialize()
            {
                _measureService._runningExam.CurrentExamChanged += OnUpdateCurrentExamCoefficient;
                _measureService._probeManager.ScanImage.ActiveVisualChanged += OnUpdateCurrentExamCoefficient;
                _measureService._clipboardService.ClipImageDisplayed += OnUpdateCurrentExamCoefficient;
            }

            internal void UnInitialize()
            {
                _measureService._runningExam.CurrentExamChanged -= OnUpdateCurrentExamCoefficient;
                _measureService._probeManager.ScanImage.ActiveVisualChanged -= OnUpdateCurrentExamCoefficient;
                _measureService._clipboardService.ClipImageDisplayed -= OnUpdateCurrentExamCoefficient; 
            }

            /// <summary>
            /// Uses the current exam's BSA, or 1.8 when there is no exam or no BSA.
            /// </summary>
            public float GetCurrentExamBSA()
            {
                double value = 1.8; // default value of BSA
                var examInfo = GetCurrentExam();
                if (examInfo != null && examInfo.GeneralInfo.BSA != null)
                {
                    value = examInfo.GeneralInfo.BSA.Value;
                }
                return (float)value;
            }

            public float GetCurrentExamPSA()
            {
                if (_psa != null)
                {
                    return _psa.Value;
                }
                return PSAD.PSADefaultValue;
            }

            public float GetCurrentExamPPSACoefficient()
            {
                if (_ppsaCoefficient != null)
                {
                    return _ppsaCoefficient.Value;
                }
                return PSAD.PPSACoefficientDefaultValue;
            }

            /// <summary>
            /// Resets both coefficients to the PSAD defaults, then takes any value the exam's
            /// URInfo holds; values set through SetPSA or SetPPSACoefficient last until the next
            /// refresh.
            /// </summary>
            void OnUpdateCurrentExamCoefficient(object sender, EventArgs e)
            {
                var exam = GetCurrentExam();
                _ppsaCoefficient = PSAD.PPSACoefficientDefaultValue;
                _psa = PSAD.PSADefaultValue;
                if (exam != null)
                {
                    if (exam.URInfo.PPSACoefficient != null)
                    {
                        _ppsaCoefficient = (float)exam.URInfo.PPSACoefficient;
                    }

                    if (exam.URInfo.PSA != null)
                    {
                        _psa = (float)exam.URInfo.PSA;
                    }
                }
            }

            public void SetPSA(float psa)
            {
                _psa = psa;
            }

            public void SetPPSACoefficient(float ppsaCoefficient)
            {
                _ppsaCoefficient = ppsaCoefficient;
            }

            public DateTime? GetCurrentPatientBirthday()
            {
                var exam = GetCurrentExam();
                if (exam != null)
                {
                    return exam.Patient.BirthDay;
                }
                return null;
            }

            /// <summary>
            /// Prefers the exam of the clip image shown in the active visual, and falls back to the
            /// running exam's current exam.
            /// </summary>
            private ExamInfo GetCurrentExam()
            {
                var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
                var imageMgr = ServiceManager.Instance.GetService<IProbeManager>();
                var scanImage = imageMgr.ScanImage;
                ClipImage clipImage = clipboardService.GetClipImage(scanImage.ActiveVisual) as ClipImage;
                if (clipImage != null)
                {
                    return clipImage.Scan.Exam;
                }

                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                var info = runningExam.CurrentExam;
                return info;
            }
            void OnSettingChanged(string propertyName)
            {
                var settingChanged = SettingChanged;
                if (settingChanged != null) settingChanged(this, new NotifyEventArgs<string>(propertyName));
            }

            void OnShoGAChanged(object sender, EventArgs e)
            {
                OnSettingChanged("ShowGA");
            }

            void OnShowEddChanged(object sender, EventArgs e)
            {
                OnSettingChanged("ShowEDD");
            }

            /// <summary>
            /// An absent parameter gives an empty table name, and SettingChanged is raised either
            /// way.
            /// </summary>
            void OnEfwTableChanged(object sender, EventArgs e)
            {
                if (_efwTableParameter != null)
                {
                    EFWTable = _efwTableParameter.Value;
                }
                else
                {
                    EFWTable = string.Empty;
                }
                OnSettingChanged("EFWTable");
            }

            /// <summary>
            /// Convert.ToInt32 rounds a fractional floating value to the nearest integer, ties to
            /// even, so 2.5 gives 2.
            /// </summary>
            void OnDecimalPlacesChanged(object sender, EventArgs e)
            {
                ResultDigits = _resultDigitsParameter != null
                    ? Convert.ToInt32(_resultDigitsParameter.Value)
                    : _decimalPlaces;
            }

            /// <summary>
            /// Parsing uses the current culture; "5" gives 5, while an empty or absent value
            /// becomes "OFF", which fails to parse and gives negative infinity.
            /// </summary>
            void OnAutoSnapThresholdChanged(object sender, EventArgs e)
            {
                double value;
                AutoSnapThreshold = TryParseDouble(_autoSnapThresholdParameter, out value)
                    ? value
                    : double.NegativeInfinity;
            }

            /// <summary>
            /// Any value other than "Clear", even an empty one, turns retaining on; an absent
            /// parameter turns it off.
            /// </summary>
            void OnUnFreezingActionChanged(object sender, EventArgs e)
            {
                if (_unFreezingActionParameter != null 
                    && !string.Equals(_unFreezingActionParameter.Value,  "Clear"))
                {
                    RetainWhileUnFreezing = true;
                }
                else
                {
                    RetainWhileUnFreezing = false;
                }
            }

            /// <summary>
            /// Accepts any Unit name case-insensitively; empty or unparsable text gives week_day.
            /// </summary>
            void OnGADisplayFormatChanged(object sender, EventArgs e)
            {
                Unit unit;
                if (_gaFormatParameter != null
                    && !string.IsNullOrEmpty(_gaFormatParameter.Value)
                    && Enum.TryParse(_gaFormatParameter.Value, true, out unit))
                {
                    GAUnit = unit;
                }
                else
                {
                    GAUnit = Unit.week_day;
                }
            }

            /// <summary>
            /// Only a unit convertible to mm is accepted; anything else, including an absent
            /// parameter, gives mm.
            /// </summary>
            void OnLengthTypeUnitChanged(object sender, EventArgs e)
            {
                Unit unit;
                if (_lengthTypeUnitParameter != null 
                    && !string.IsNullOrEmpty(_lengthTypeUnitParameter.Value)
                    && Enum.TryParse(_lengthTypeUnitParameter.Value, true, out unit))
                {
                    if (unit.GetConvertibleUnits().Contains(Unit.mm))
                    {
                        LengthTypeUnit = unit;
                        return;
                    }
                }
                LengthTypeUnit = Unit.mm;
            }

            /// <summary>
            /// Same rule as LengthTypeUnit, applied to the high-frequency probe unit.
            /// </summary>
            void OnHighFrequencyProbeLengthUnitChanged(object sender, EventArgs e)
            {
                Unit unit;
                if (_highFrequencyProbeLengthUnitParameter != null
                    && !string.IsNullOrEmpty(_highFrequencyProbeLengthUnitParameter.Value)
                    && Enum.TryParse(_highFrequencyProbeLengthUnitParameter.Value, true, out unit))
                {
                    if (unit.GetConvertibleUnits().Contains(Unit.mm))
                    {
                        HighFrequencyProbeLengthUnit = unit;
                        return;
                    }
                }
                HighFrequencyProbeLengthUnit = Unit.mm;
            }
            /// <summary>
            /// An absent or empty value gives "auto".
            /// </summary>
            void OnEFWUnitChanged(object sender, EventArgs e)
            {
                if (_efwUnitParameter != null
                    && !string.IsNullOrEmpty(_efwUnitParameter.Value))
                {
                    EFWUnit = _efwUnitParameter.Value;
                }
                else
                {
                    EFWUnit = "auto";
                }
            }

            #region tools

            /// <summary>
            /// An absent or empty value is replaced by "OFF" so that parsing fails and the caller
            /// uses its fallback.
            /// </summary>
            static bool TryParseDouble(StringParameter parameter, out double value)
            {
                var valueString = parameter != null && !string.IsNullOrEmpty(parameter.Value)
                    ? parameter.Value
                    : "OFF";
                return double.TryParse(valueString, out value);
            }

            /// <summary>
            /// A non-bool or null parameter reads as false.
            /// </summary>
            bool ParseBool(ParameterBase parameter)
            {
                var resultParameter = parameter as BoolParameter;
                if (resultParameter != null)
                {
                    return resultParameter.Value;
                }
                return false;
            }

            #endregion
        }
        #endregion
    }
}
