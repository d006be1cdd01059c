/*
 * Provides the shared base for an imaging visual: it holds the probe manager, the current probe,
 * and the lists of available modes, working modes, adorners and visual areas, and it turns changes
 * in those lists into events and area-to-mode links. Modes report to it through their
 * ActiveChanged events, which it subscribes to when they enter AvailableModes. Activating a mode
 * makes it ActiveMode, and deactivating one picks another working mode to activate. Changes are
 * grouped by counted transactions, and working modes that implement IVisualTransactionReceiver are
 * notified only when the outermost transaction ends. SetProbe unloads and clears all modes before
 * storing the new probe, StoreImage passes the visual to an image storage chosen by image type,
 * and derived visuals supply state changes and override the virtual On... hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Render;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Times;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Visuals
{
    public abstract class VisualBase : IVisual, IDisposable, IVisualLayouter
    {
        public event EventHandler ExamInfoChanged;
        public event EventHandler RegionChanged;
        public event EventHandler PreRegionChanged;

        /// <summary>
        /// Raises ExamInfoChanged only when a different token is assigned. The ExamInfo setter
        /// raises the same event, so subscribers cannot tell which of the two changed.
        /// </summary>
        public ExamToken Exam
        {
            get { return _exam; }
            protected set
            {
                if (_exam != value)
                {
                    _exam = value;
                    OnExamInfoChanged();
                }
            }
        }

        /// <summary>
        /// The exam object this image belongs to; a derived visual sets it when its exam is set.
        /// </summary>
        public IExamInfo ExamInfo
        {
            get { return _examInfo; }
            protected set
            {
                if (_examInfo != value)
                {
                    _examInfo = value;
                    OnExamInfoChanged();
                }
            }
        }

        public TissueArea PrimaryTissueArea { get; private set; }

        protected abstract void ForceChangeState(BaseState newState, bool flushMemory = true);

        #region Implementation of IVisual
        public event EventHandler<CollectionChangedArgs<IVisualArea>> VisualAreasChanged;
        public Stack<IVisualPauser> VisualPausers { get; private set; }
        public event EventHandler PreRelease;
        public event EventHandler ActiveChanged;
        public event EventHandler ActiveModeChanged;
        public event EventHandler DisplayModeChanged;
        public event EventHandler ProbeChanged;
        public event EventHandler ProbeChanging;
        public event EventHandler StateChanged;
        public event EventHandler<CollectionChangedArgs<IMode>> PreWorkingModesChanged;
        public event EventHandler<CollectionChangedArgs<IMode>> WorkingModesChanged;
        public event EventHandler<CollectionChangedArgs<IMode>> AvailableModesChanged;
        public event EventHandler<CollectionChangedArgs<IAdorner>> AdornersChanged;
        public event EventHandler<CollectionChangedArgs<IAdorner>> CommandsAdornersChanged;
        public event EventHandler<ModeParameterEventArgs> ModeParameterChanged;

        public ReferenceAreaEnum AreaIndicator { get; set; }

        public ICinePlayer CinePlayer { get; protected set; }

        public IRenderManager RenderManager { get; protected set; }

        /// <summary>
        /// A change is applied only if OnActiveChanging returns true. The base returns true, so a
        /// derived visual can veto activation or deactivation by overriding it; a vetoed value is
        /// dropped without notice.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                if (_active != value)
                {
                    if (OnActiveChanging())
                    {
                        _active = value;
                        OnActiveChanged();
                    }
                }
            }
        }

        public virtual LayoutSections LayoutSection { get { return LayoutSections.General; } }

        /// <summary>
        /// Derived visuals report their platform by overriding OnGetPlatform; the base reports
        /// "N/A".
        /// </summary>
        public string Platform { get { return OnGetPlatform(); } }
        protected virtual string OnGetPlatform()
        {
            return "N/A";
        }

        /// <summary>
        /// Accepts null or a member of AvailableModes; any other mode throws before state changes.
        /// On a real change, the previous mode is set inactive before UpdateActiveModeParameter and
        /// ActiveModeChanged run. If that mode raises ActiveChanged in response,
        /// OnModeActiveChanged sends it to OnModeDeactive, which does nothing while _setByMe is
        /// true.
        /// </summary>
        public IMode ActiveMode
        {
            get { return _activeMode; }
            protected set
            {
                if (value != null && !AvailableModes.Contains(value))
                {
                    throw new InvalidOperationException("Mode not supported");
                }
                if (!ReferenceEquals(_activeMode, value))
                {
                    var previous = _activeMode;
                    _activeMode = value;
                    if (previous != null)
                        previous.Active = false;
                    UpdateActiveModeParameter(_activeMode);
                    var handler = ActiveModeChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            }
        }

        public NotificationList<IMode> AvailableModes { get; private set; }
        /// <summary>
        /// Not a field: the body pattern is the first BodyPattern found in Adorners. The setter
        /// swaps it there, so AdornersChanged fires for the removal and the addition, and assigning
        /// null only removes the existing one.
        /// </summary>
        public BodyPattern BodyPattern
        {
            get
            {
                return Adorners.OfType<BodyPattern>().FirstOrDefault();
            }
            set
            {
                var oldBody = BodyPattern;
                if (!ReferenceEquals(oldBody, value))
                {
                    if (oldBody != null)
                    {
                        Adorners.Remove(oldBody);
                    }
                    if (value != null)
                    {
                        Adorners.Add(value);
                    }
                }
            }
        }
        public IList Comments { get; private set; }

        /// <summary>
        /// These shortcuts return the first working mode that implements the given interface, or
        /// null when none does; the search runs on each read.
        /// </summary>
        public IMode Doppler
        {
            get { return WorkingModes.FirstOrDefault(x => x is IDopplerTimeMotion); }
        }

        public IMode Flow
        {
            get { return WorkingModes.FirstOrDefault(x => x is IFlow); }
        }

        public IMode TissueTimeMotion
        {
            get { return WorkingModes.FirstOrDefault(x => x is ITissueTimeMotion); }
        }

        public IMode Tissue
        {
            get { return WorkingModes.FirstOrDefault(x => x is ITissue); }
        }

        public IMode TimeMotion
        {
            get { return WorkingModes.FirstOrDefault(x => x is ITimeMotion); }
        }

        public NotificationList<IAdorner> Adorners { get; private set; }

        public NotificationList<IAdorner> CommandsAdorners { get; private set; }

        /// <summary>
        /// The explicit IVisual members expose the notification lists through narrower interfaces,
        /// so outside callers see the same instances that this class changes.
        /// </summary>
        IList<IVisualArea> IVisual.VisualAreas
        {
            get { return VisualAreas; }
        }

        IReadableList<IMode> IVisual.AvailableModes
        {
            get { return AvailableModes; }
        }

        IProbeManager IVisual.Manager
        {
            get { return _probeManager; }
        }

        IRecordParamList<ParameterBase> IVisual.Params
        {
            get { return Params; }
        }

        IList<IMode> IVisual.WorkingModes
        {
            get { return WorkingModes; }
        }
        #endregion

        #region Protected Fields

        protected IProbeManager Manager
        {
            get { return _probeManager; }
        }
        protected RecordNamedList<ParameterBase> Params { get; private set; }

        #endregion

        public IProbe Probe
        {
            get { return _probe; }
        }

        /// <summary>
        /// A visual with no state yet (null) counts as frozen, as do the two frozen states of
        /// VisualStates.
        /// </summary>
        public bool IsFreezed
        {
            get { return _state == null || _state == VisualStates.FreezedSingle || _state == VisualStates.FreezedCine; }
        }

        public BaseState State
        {
            get { return _state; }
            // Calls ForceChangeState with flushMemory true only when the state differs, so
            // reassigning the current state does nothing. UploadState is the way to push the
            // current state again, without flushing.
            protected set
            {
                if (_state != value)
                {
                    ForceChangeState(value, true);
                }
            }
        }

        /// <summary>
        /// Reads and writes _state directly, bypassing ForceChangeState and any state-change event.
        /// </summary>
        public BaseState TempState4MVI
        {
            get { return _state; }
            set { _state = value; }
        }

        protected NotificationList<IVisualArea> VisualAreas { get; private set; }

        public NotificationList<IMode> WorkingModes { get; private set; }

        /// <summary>
        /// Non-null only while at least one holder from CreateResetParameterBreaker has not
        /// disposed it, so derived code can check whether a store operation is in progress.
        /// </summary>
        protected IDisposable StateChangeResetParameterBreaker
        {
            get { return _resetParameterBreaker; }
        }

        protected NamedList<IFunction> SupportedFunctions { get; private set; }

        INamedList<IFunction> IVisual.SupportedFunctions
        {
            get { return SupportedFunctions; }
        }

        /// <summary>
        /// _setByMe is true only while OnModeActiveChanged assigns ActiveMode; it keeps
        /// OnModeDeactive from re-activating a neighbour during that assignment.
        /// </summary>
        private bool _active;
        protected IMode _activeMode;

        protected DisplayModeEnum _displayMode;

        private bool _beingDisposed;
        protected IProbe _probe;

        private readonly IProbeManager _probeManager;

        private IntRect _region;
        private bool _setByMe;
        protected BaseState _state;
        private IVisual _timeSlave;
        private ResetParameterBreaker _resetParameterBreaker;
        private ExamToken _exam;
        private IExamInfo _examInfo;
        /// <summary>
        /// Static, so the debug flag is shared by all visuals and each constructor reloads it from
        /// resources.
        /// </summary>
        protected static bool _debugPMParam;
        /// <summary>
        /// One-shot flag: the next Region assignment calls UpdateRegion even when the rectangle is
        /// unchanged, then clears it.
        /// </summary>
        private bool _forceUploadRegion;

        private readonly DisplayChangeHandler _displayChangeHandler;


        /// <summary>
        /// Requires a probe manager whose ScanImage is already set. VisualAreas is seeded with the
        /// primary tissue area and its flow and time-motion areas, so these three exist before any
        /// mode is loaded. The mode and adorner lists route their changes to this class's handlers.
        /// </summary>
        protected internal VisualBase(IProbeManager probeManager)
        {
            if (null == probeManager) throw new ArgumentNullException("probeManager");
            if (null == probeManager.ScanImage) throw new ArgumentException("ScanImage of probe manager is null");
            _debugPMParam = ResourceManager.GetValue("DebugLog", "DebugPMParam", false);

            _probeManager = probeManager;

            VisualPausers = new Stack<IVisualPauser>();

            RenderManager = null;

            Comments = new List<object>();

            VisualAreas = new NotificationList<IVisualArea>(OnVisualAreasCollectionChanged, 4);
            var tissueArea = new TissueArea(this);
            PrimaryTissueArea = tissueArea;
            VisualAreas.Add(tissueArea);
            VisualAreas.Add(tissueArea.FlowArea);
            VisualAreas.Add(tissueArea.TimeMotionArea);
            Params = new RecordNamedList<ParameterBase>();
            AvailableModes = new NotificationList<IMode>(OnAvailableModesChanged, 4);
            WorkingModes = new NotificationList<IMode>(OnWorkingModesCollectionChanged, 4);
            Adorners = new NotificationList<IAdorner>(OnAdornersCollectionChanged, 4);
            CommandsAdorners = new NotificationList<IAdorner>(OnCommandsAdornersCollectionChanged, 4);
            SupportedFunctions = new NamedList<IFunction>();

            _displayChangeHandler = new DisplayChangeHandler(this);
        }

        /// <summary>
        /// Calls ForceStart(false, false) on the scan controller first, then removes the working
        /// modes from last to first inside one transaction. This way DoTransaction runs once at the
        /// end instead of after every removal. Each mode that is an IScanConnection has
        /// DestroyConnection called before it is removed. ActiveMode is cleared only after the
        /// transaction has closed. Does nothing when no mode is loaded.
        /// </summary>
        public void UnloadAllModes()
        {
            if (WorkingModes.Count > 0)
            {
                Manager.ScannController.ForceStart(false, false);
                using (CreateTransaction())
                {
                    for (int i = WorkingModes.Count - 1; i >= 0; i--)
                    {
                        var mode = WorkingModes[i];
                        if (null != mode)
                        {
                            var connection = mode as IScanConnection;
                            if (null != connection)
                            {
                                connection.DestroyConnection();
                            }

                            WorkingModes.Remove(mode);
                        }
                    }
                }
                ActiveMode = null;
            }
        }

        /// <summary>
        /// The base has no parameter store and throws NotSupportedException; derived visuals that
        /// support parameter reads must override this. The two SetParameter overloads below ignore
        /// the call unless overridden.
        /// </summary>
        public virtual object GetParameter(IMode mode, RecordParams name)
        {
            throw new NotSupportedException("Why call me?");
        }

        public virtual void SetParameter(IMode mode, RecordParams name, object value)
        {
        }

        public virtual void SetParameter(RecordParams name, object value)
        {
        }

        /// <summary>
        /// Disposes each available mode that is IDisposable; a failure is logged with the mode name
        /// and the loop goes on, so one bad mode does not keep the rest from being disposed. The
        /// list is cleared only after all have been tried.
        /// </summary>
        protected void ClearAvailableModes()
        {
            foreach (var mode in AvailableModes)
            {
                var disposable = mode as IDisposable;

                if (null != disposable)
                {
                   try
                   {
                       disposable.Dispose();
                   }
                   catch (Exception ex)
                   {
                       Logger.WriteLineError("ClearAvailableModes({0}) failed. ex:{1}", mode.Name, ex.Message);
                   }
                }
            }
            AvailableModes.Clear();
        }
        /// <summary>
        /// Picks the working mode to activate after modeBase turns inactive, based on the mode just
        /// before it. A mode not in WorkingModes counts as if it followed the last one, and a mode
        /// at index 0 activates nothing. Example: WorkingModes [Tissue, PW, Flow] with PW
        /// deactivated gives index 1 and previous Tissue; because a Flow other than PW exists, Flow
        /// is activated instead of Tissue.
        /// </summary>
        internal void OnModeDeactive(IMode modeBase)
        {
            if (_setByMe) return;

            int index = WorkingModes.IndexOf(modeBase);
            if (index < 0)
            {
                index = WorkingModes.Count;
            }

            
            // When the previous mode is PT, CardicSoundTrace or PulseTrace, those trace modes are
            // skipped and the last working mode that is neither a trace mode nor modeBase is
            // activated, if there is one.
            if (index > 0 )
            {
                if (WorkingModes[index - 1].Name == N.PT || WorkingModes[index - 1].Name == N.CardicSoundTrace || WorkingModes[index - 1].Name == N.PulseTrace)
                {
					var prevMode = WorkingModes.LastOrDefault(x => !ReferenceEquals(x, modeBase) && x.Name != N.PT && x.Name != N.CardicSoundTrace && x.Name != N.PulseTrace);
                    if (null != prevMode)
                        prevMode.Active = true;
                }
                else 
                {
                    if (modeBase is IFlow3D)
                    {
                        return;
                    }
                    //因为4D Flow/3DFlow 和Flow模式的地位是一致的，新增3D/4D Flow的时候直接取消了Flow模式，因此在退出
                    //4Dflow或者3DFlow的时候会把ActiveMode设置为Tissue模式，为了兼容，这里做特殊处理，这样应用层无需修改。
                    IMode prevMode = WorkingModes[index - 1];
                    var flow = Flow;
                    if (prevMode == Tissue && flow != null && !ReferenceEquals(flow, modeBase))
                    {
                        prevMode = flow;
                    }
                    prevMode.Active = true;
                }
            }
        }

        protected virtual void OnPreRelease()
        {
            var handler = PreRelease;
            if (null != handler) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles ActiveChanged from every available mode. An activated mode becomes ActiveMode
        /// with _setByMe set, so the previous mode's deactivation does not pick a neighbour as
        /// well; a deactivated mode goes to OnModeDeactive.
        /// </summary>
        protected void OnModeActiveChanged(object sender, EventArgs eventArgs)
        {
            var modeBase = (IMode)sender;
            if (modeBase.Active)
            {
                _setByMe = true;
                ActiveMode = (IMode)sender;
                _setByMe = false;
            }
            else
            {
                OnModeDeactive(modeBase);
            }
        }

        /// <summary>
        /// Keeps exactly the available modes subscribed to OnModeActiveChanged: added items are
        /// subscribed and removed items unsubscribed before the event is forwarded.
        /// </summary>
        protected virtual void OnAvailableModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            foreach (var add in e.AddedItems)
            {
                add.ActiveChanged += OnModeActiveChanged;
            }
            foreach (var removedItem in e.RemovedItems)
            {
                removedItem.ActiveChanged -= OnModeActiveChanged;
            }

            var eHandler = AvailableModesChanged;
            if (null != eHandler)
            {
                eHandler(this, e);
            }
        }

        private void OnVisualAreasCollectionChanged(object sender, CollectionChangedArgs<IVisualArea> e)
        {
            var handler = VisualAreasChanged;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Runs inside a transaction without acquisition, so DoTransaction is deferred until the
        /// whole update and the handlers it calls have finished. It first finds the tissue,
        /// time-motion and flow modes by scanning WorkingModes. Because each match overwrites the
        /// last, the last mode of each kind in list order wins.
        /// </summary>
        protected virtual void OnWorkingModesCollectionChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            using (CreateTransaction(false))
            {
                IMode tissue = null;
                IMode flow = null;
                IMode timeMotion = null;
                IMode pwvTissue = null;
                // With the PlaneWavePWV setting equal to 1, a PWV tissue mode on a live visual is
                // kept apart as pwvTissue and does not become the tissue mode.
                bool isEnableFlow3DSupport = ResourceManager.GetValue("Product-GeneralSpecification", "IsSupportPlaneWavePWV", 0) == 1;
                foreach (var mode in WorkingModes)
                {
                    if (mode is ITissue)
                    {
                        if (isEnableFlow3DSupport && mode.Name == N.PWV && mode.Visual is ILiveVisual)
                        {
                            pwvTissue = mode;
                            continue;
                        }
                        tissue = mode;
                    }
                    else if (mode is ITimeMotion)
                    {
                        timeMotion = mode;
                    }
                    else if (mode is IFlow)
                    {
                        flow = mode;
                    }
                }

                // Each tissue area is linked to the tissue mode, or released when there is none.
                // The primary area is skipped when the tissue mode is an IThreeD that is past its
                // pre-3D stage. pwvTissue replaces the tissue mode only when its visual is also an
                // IReplayVisual.
                foreach (var area in VisualAreas.Where(area => area.VisualAreaType == VisualAreaTypeEnum.Tissue))
                {
                    IThreeD threeDTissue = tissue as IThreeD;

                    if (threeDTissue != null && !threeDTissue.InPre3D && area == PrimaryTissueArea)
                        continue;

                    if (tissue != null)
                    {
                        area.AssociateMode(pwvTissue != null && pwvTissue.Visual is IReplayVisual ? pwvTissue : tissue);
                    }
                    else
                    {
                        area.Release();
                    }
                    
                }

                // isMamVisual is checked only when the change is exactly one PT mode added or
                // removed. In that case, if the time-motion mode is an IMultiAngleM with MamOn,
                // the time-motion areas keep their current links.
                Boolean isMamVisual = false;
                if (IsAddEcgMode(e) || IsRemoveEcgMode(e))
                {
                    var _itimeMotion = timeMotion as IMultiAngleM;
                    isMamVisual = _itimeMotion != null ? _itimeMotion.Function.MamOn : false;
                }

                if (!isMamVisual)
                {
                    foreach (var area in VisualAreas.Where(area => area.VisualAreaType == VisualAreaTypeEnum.TimeMotion || area.VisualAreaType == VisualAreaTypeEnum.DopplerTimeMotion || area.VisualAreaType == VisualAreaTypeEnum.TissueTimeMotion))
                    {
                        area.AssociateMode(timeMotion);
                    }
                }

                // Flow and Doppler areas all get the flow mode, possibly null. The primary flow
                // area is skipped while the flow mode is an IFlow3D past its pre-3D stage.
                foreach (var area in VisualAreas.Where(area => area.VisualAreaType == VisualAreaTypeEnum.Flow || area.VisualAreaType == VisualAreaTypeEnum.Doppler))
                {
                    IFlow3D threeDFlow = flow as IFlow3D;

                    if (threeDFlow != null && !threeDFlow.InPre3D && area == PrimaryTissueArea.FlowArea)
                        continue;

                    area.AssociateMode(flow);
                }

                // The last added item becomes ActiveMode; the setter throws if that mode is not in
                // AvailableModes.
                if (e.AddedItems != null && e.AddedItems.Any())
                {
                    IMode modeBase = e.AddedItems[e.AddedItems.Count - 1];
                    if (modeBase != null)
                    {
                        ActiveMode = modeBase;
                    }
                }

                var tmpRegion = Region;
                UpdateDisplayMode();

                // PreWorkingModesChanged runs before WorkingModesChanged, so its subscribers see
                // the new associations and display mode first. Its duration is logged only when it
                // exceeds 500 ms and the DebugLog flag is on.
                var preH = PreWorkingModesChanged;
                if (preH != null)
                {
                    var profiler = new CpuClock();
                    try
                    {
                        preH(this, e);
                    }
                    finally
                    {
                        if (profiler.TotalMilliSeconds > 500 && ResourceManager.GetValue("DebugLog", "PreWorkingModesChanged", false))
                            Logger.WriteLineError("PreWorkingModesChanged {0:F3} ms", profiler.TotalMilliSeconds);
                    }
                }

                var h = WorkingModesChanged;
                if (h != null)
                {
                    var profiler = new CpuClock();
                    try
                    {
                        // Any exception from reading ScannController is swallowed and leaves
                        // controller null, which leads to a plain invocation of the event.
                        IScanController controller = null;
                        if (Manager != null)
                        {
                            try
                            {
                                controller = Manager.ScannController;
                            }
                            catch {}
                        }

                        // With the factory-debug flag on and no 3D probe running, subscribers are
                        // called one at a time through DynamicInvoke so that each slow one (over
                        // 1000 ms) can be logged with its target and method; otherwise the event
                        // is raised normally.
                        if (null != controller
                            && !controller.ThreedProbesRunning 
                            && ResourceManager.GetValue("FactoryDebug", "LiveVisual.WorkingModeChangedManualInvoke", false))
                        {
                            var all = h.GetInvocationList();
                            for (int i= 0; i< all.Length; i++)
                            {
                                var p2 = new CpuClock();
                                all[i].DynamicInvoke(new object[] { this, e });
                                if (p2.TotalMilliSeconds > 1000 && ResourceManager.GetValue("DebugLog", "WorkingModeChanged", false))
                                    Logger.WriteLineError("({0};{1}).OnWorkingModesChanged {2:F3} ms", all[i].Target, all[i].Method, p2.TotalMilliSeconds);
                            }
                        }
                        else
                        {
                            h(this, e);
                        }
                    }
                    finally
                    {
                        if (profiler.TotalMilliSeconds > 1000 && ResourceManager.GetValue("DebugLog", "WorkingModeChanged", false))
                            Logger.WriteLineError("WorkingModesChanged {0:F3} ms", profiler.TotalMilliSeconds);
                    }
                }
            }
        }

        /// <summary>
        /// True only when the change adds exactly one mode, named PT, and removes nothing;
        /// IsRemoveEcgMode is the mirror case.
        /// </summary>
        private bool IsAddEcgMode(CollectionChangedArgs<IMode> e)
        {
            return e.AddedItems.Count == 1
                && e.AddedItems[0].Name == N.PT
                && e.RemovedItems.Count == 0;
        }

        private bool IsRemoveEcgMode(CollectionChangedArgs<IMode> e)
        {
            return e.RemovedItems.Count == 1
                && e.RemovedItems[0].Name == N.PT
                && e.AddedItems.Count == 0;
        }

        protected virtual bool OnActiveChanging()
        {
            return true;
        }

        protected void RaiseActiveChanged()
        {
            var handler = ActiveChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Both branches raise ActiveChanged; they differ only in the log line.
        /// </summary>
        protected virtual void OnActiveChanged()
        {
			if (Active)
			{
                RaiseActiveChanged();
				Logger.WriteLineInfo("Visual(Record: {0}) activated", this);
			}
			else
			{
                RaiseActiveChanged();
				Logger.WriteLineInfo("Visual(Record: {0}) deactivated", this);
			}
        }
        protected virtual void OnStateChanged()
        {
            var handler = StateChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// With needReset false nothing happens and false is returned, so SetProbe skips the reset
        /// in OnProbeChanged too. Otherwise ProbeChanging is raised, all working modes are unloaded
        /// while WorkingModes' change notification is locked, and the available modes are disposed
        /// and cleared.
        /// </summary>
        protected virtual bool OnProbeChanging(IProbe newProbe, bool needReset = true)
        {
            if (needReset)
            {
				Logger.WriteLineInfo("Visual(Record: {0}) OnProbeChanging", this);

                var h = ProbeChanging;
                if (null != h)
                    h(this, EventArgs.Empty);

                using (LockOnWorkingModesChanged())
                {
                    UnloadAllModes();
                }
                ClearAvailableModes();
            }
            return needReset;
        }

        /// <summary>
        /// Clears the body pattern before raising ProbeChanged, so handlers never see a pattern
        /// left from the previous probe.
        /// </summary>
        protected virtual void OnProbeChanged(bool needReset=true)
        {
            if (needReset)
            {
                BodyPattern = null;
                TriggerProbeChangedEvent();
				Logger.WriteLineInfo("Visual(Record: {0}) OnProbeChanged", this);
            }
        }

        protected virtual void TriggerProbeChangedEvent()
        {
            var h = ProbeChanged;
            if (null != h)
                h(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds Params from the Common parameter metas after reloading them for the current
        /// probe. It returns with Params untouched if the manager's Common metas are not a
        /// ParameterMetas. Each meta yields one parameter named via ModeMeta.ToParamName, while its
        /// default value is looked up by the meta's own name.
        /// </summary>
        protected void InitializeParameters(string[] parameterSections)
        {
            var meta = Manager.ParamMetasManager[MetaModeEnum.Common] as ParameterMetas;
            if (null == meta) return;

            meta.Reload(MetaModeEnum.Common, Probe);
            var metas = ParameterMetas.MergeMetas(null, meta, Probe, parameterSections);

            var defaultValues = ParameterMetas.MergeDefaultValues(null, meta, Probe, parameterSections);
            Params.Clear();
            DefaultValueToken dv = null;
            foreach (var section in metas)
            {
                foreach (var paramMeta in section.Params)
                {
                    var parameter = paramMeta.CreateParameter();
                    parameter.Name = ModeMeta.ToParamName(paramMeta.Name);
                    if (defaultValues.TryGetValue(paramMeta.Name, out dv))
                    {
                        parameter.SetDefaultInformation(dv);
                    }

                    Params.Add(parameter);
                }
            }
        }

        protected virtual void UpdateActiveModeParameter(IMode activeMode)
        {
        }

        /// <summary>
        /// Holds a reset-parameter breaker for the whole store. The storage type is the current
        /// image type unless coerciveStoreType is non-empty. The store time line comes from the
        /// ExtraCommand's CustomizedTimeInterval (End minus Start) when that interval is not empty,
        /// otherwise from configuration.TimeSpan when it is zero or more; otherwise the storage
        /// keeps its own value. Only an ExtraCommand instance is used; any other IExtraCommand
        /// reaches the storage as null.
        /// </summary>
        public virtual void StoreImage(string targetFilePath, BaseState state, IStoreConfiguration configuration, IExtraCommand extraCommand, string coerciveStoreType = null)
        {
            var ec = extraCommand as ExtraCommand;

            using (CreateResetParameterBreaker())
            {
                IImageType type = ImageTypes.CurrentType;
                if (!String.IsNullOrEmpty(coerciveStoreType))
                {
                    type = ImageTypes.GetType(coerciveStoreType);
                }
                var storage = ImageStorageFactory.GetImageStorage(type);
                using (storage.CreateStoreImageTranscation(this, state))
                {
                    Logger.ForceWriteLine("StoreImage '{0}' starts", targetFilePath);
                    TimeInterval ci = TimeInterval.EmptyTimeInterval;

                    if (null != ec)
                    {
                        ci = ec.GetValue(StoreParameterEnum.CustomizedTimeInterval, TimeInterval.EmptyTimeInterval);
                        if (ci != TimeInterval.EmptyTimeInterval)
                        {
                            storage.StoreTimeLine = ci.End - ci.Start;
                        }
                    }

                    if (ci != TimeInterval.EmptyTimeInterval)
                    {
                        storage.StoreTimeLine = ci.End - ci.Start;
                    }
                    else if (configuration != null && configuration.TimeSpan >= 0)
                    {
                        storage.StoreTimeLine = configuration.TimeSpan;
                    }

                    storage.StoreImage(this, targetFilePath, state, configuration, ec);
                }
            }
        }

        /// <summary>
        /// Without a configuration the storage keeps its time line unless ExtraCommand gives an interval.
        /// </summary>
        public virtual void StoreImage(string targetFilePath, BaseState state, IExtraCommand extraCommand, string coerciveStoreType = null)
        {
            StoreImage(targetFilePath, state, null, extraCommand, coerciveStoreType);
        }

        public IDisposable LockOnWorkingModesChanged()
        {
            return WorkingModes.LockOnCollectionChanged();
        }

        /// <summary>
        /// Re-applies the current state without flushing memory, even though the value is
        /// unchanged.
        /// </summary>
        public virtual void UploadState()
        {
            ForceChangeState(State, false);
        }


        protected virtual void OnAdornersCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            var h = AdornersChanged;
            if (null != h) h(this, e);
        }

        protected virtual void OnCommandsAdornersCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            var h = CommandsAdornersChanged;
            if (null != h) h(this, e);
        }

        #region Projection Management
        public virtual bool SwitchCineloop(bool start)
        {
            return false;
        }
        #endregion
        
        #region Probe Management

        /// <summary>
        /// Runs the probe swap inside a transaction without acquisition, so working-mode receivers
        /// are notified once after both the unload and the new probe are in place. _probe is stored
        /// between OnProbeChanging and OnProbeChanged. The log records empty id and application
        /// when the new probe or its TypeInfo is null.
        /// </summary>
        public void SetProbe(IProbe probe, bool forceReset = true)
        {
            string probeId = string.Empty;
            string applicationName = string.Empty;
            using (new Performance("Change probe"))
            {
                using (CreateTransaction(false))
                {
                    bool reset = OnProbeChanging(probe, forceReset);
                    _probe = probe;
                    OnProbeChanged(reset);
                }

                if (_probe != null && _probe.TypeInfo != null)
                {
                    probeId = _probe.TypeInfo.Id;
                    applicationName = _probe.TypeInfo.Application;
                }
            }
            Logger.WriteLineInfo("Visual(Record: {0}) Probe changed. Id:{1}, app:{2}", this, probeId, applicationName);
        }


        /// <summary>
        /// Only adorners implementing IAdornerEntry can count as replayed; null and other adorners
        /// never do.
        /// </summary>
        private bool IsReplayedAdorner(IAdorner adorner)
        {
            if (adorner != null)
            {
                var adornerEntry = adorner as IAdornerEntry;
                if (adornerEntry != null)
                {
                    return adornerEntry.IsReplayed;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes replayed adorners from the body-pattern slot and from each visual area. Each
        /// area's list is copied with ToList first, so removing items does not change the sequence
        /// being enumerated. Other adorners in the visual's own Adorners list are not checked.
        /// </summary>
        public virtual void ClearReplayedAdorners(bool clearClipImageId = true)
        {
            if (IsReplayedAdorner(BodyPattern))
            {
                BodyPattern = null;
            }

            foreach (var visualArea in VisualAreas)
            {
                foreach (var area in visualArea.Adorners.ToList().Where(x => IsReplayedAdorner(x)))
                {
                    visualArea.Adorners.Remove(area);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns each working mode name once, in order of first appearance; a CBI mode running
        /// MVI is reported as its name plus "_MVI". Example: [B, C running MVI, C] gives ["B",
        /// "C_MVI", "C"].
        /// </summary>
        public IEnumerable<string> GetWorkingModeNames()
        {
            List<string> names = new List<string>();
            foreach (var workingMode in WorkingModes)
            {
                var modeName = workingMode.Name;

                var modeMvi = workingMode as ICBI;
                if (modeMvi != null && modeMvi.IsRunningMvi)
                {
                    modeName = workingMode.Name + "_MVI";
                }
                if (!names.Contains(modeName))
                {
                    names.Add(modeName);
                }
            }

            return names;
        }

        internal void OnModeParameterValueChanged(IMode mode, ParameterBase parameter)
        {
            var h = ModeParameterChanged;
            if (null != h)
            {
                h(this, new ModeParameterEventArgs(mode, parameter));
            }
        }

        /// <summary>
        /// Reference-counted: the first call creates the breaker and later calls only raise its
        /// Counter, so every caller gets the same instance and must dispose it once.
        /// </summary>
        protected IDisposable CreateResetParameterBreaker()
        {
            if (null != _resetParameterBreaker)
            {
                _resetParameterBreaker.Counter++;
            }
            else
            {
                _resetParameterBreaker = new ResetParameterBreaker(this);
                _resetParameterBreaker.Counter++;
            }
            return _resetParameterBreaker;
        }

        class ResetParameterBreaker : IDisposable
        {
            private VisualBase _visual;
            public int Counter { get; set; }
            public ResetParameterBreaker(VisualBase visual)
            {
                if (null == visual) throw new ArgumentNullException("visual");
                _visual = visual;
            }

            #region Implementation of IDisposable

            /// <summary>
            /// The breaker detaches from the visual only when the last holder disposes it. For
            /// example, two nested StoreImage calls leave Counter at 1 after the first dispose, so
            /// the breaker stays attached. A dispose made after detaching has no effect.
            /// </summary>
            public void Dispose()
            {
                Counter--;
                if (Counter > 0 || _visual == null) return;
                _visual._resetParameterBreaker = null;
                _visual = null;
            }

            #endregion
        }

        /// <summary>
        /// Runs OnDispose at most once; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_beingDisposed)
            {
                _beingDisposed = true;
                OnDispose();
            }
        }

        protected virtual void OnDispose()
        {
        }

        public void UpdateAssociateExam(ExamToken exam)
        {
            Exam = exam;
        }

        protected virtual void OnExamInfoChanged()
        {
            var handler = ExamInfoChanged;
            if (null != handler) handler(this, EventArgs.Empty);
        }

        protected virtual bool CanDownloadData()
        {
            return true;
        }

        /// <summary>
        /// For each visible area owned by this visual, the viewport (except in Flow areas) and the
        /// area's sync adorners are locked before the download and reload and unlocked in finally.
        /// This way a failure, logged per area, still releases the locks and the loop moves to the
        /// next area. The visual-level sync adorners are reloaded last, outside any area lock.
        /// </summary>
        protected virtual void UpdateAdorners()
        {
            using (new Performance("Download data for visual"))
            {
                foreach (var area in VisualAreas.Where(area => this == area.OriginalVisual))
                {
                    List<IDisposable> disposers = new List<IDisposable>(); 
                    try
                    {
                        if (area.IsVisible)
                        {
                            if (area.VisualAreaType != VisualAreaTypeEnum.Flow)
                            {
                                disposers.Add(((UpdateObjectBase)area.ViewPort).LockOnUpdating());
                            }
                            foreach (var sychroAdorner in GetSychroAdornerFromVisualArea(area))
                            {
                                disposers.Add(sychroAdorner.LockOnUpdating());
                            }
                            
                            if (area.VisualAreaType != VisualAreaTypeEnum.Flow)
                            {
                                area.ViewPort.Download();
                            }
                            foreach (var sychroAdorner in GetSychroAdornerFromVisualArea(area))
                            {
                                sychroAdorner.Reload();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed when download data. Ex:\r\n{0}", ex);
                    }
                    finally
                    {
                        foreach (var disposer in disposers)
                        {
                            if (disposer != null)
                                disposer.Dispose();
                        }
                    }
                }
                foreach (var sychroAdorner in GetSychroAdornerFromVisual())
                {
                    sychroAdorner.Reload();
                }
            }
        }

        protected virtual IEnumerable<ISychroAdorner> GetSychroAdornerFromVisualArea(IVisualArea area)
        {
            return area.Accessories.OfType<ISychroAdorner>();
        }

        protected virtual IEnumerable<ISychroAdorner> GetSychroAdornerFromVisual()
        {
            return Adorners.OfType<ISychroAdorner>();
        }

        #region Layout Interface
        /// <summary>
        /// A value other than Normal is rejected with an error log while there is no time-motion
        /// mode; DisplayModeChanged fires only for an accepted change.
        /// </summary>
        public DisplayModeEnum DisplayMode
        {
            get { return _displayMode; }
            set
            {
                if (_displayMode != value)
                {
                    if (TimeMotion == null && value != DisplayModeEnum.Normal)
                        Logger.WriteLineError("Can set DisplayMode to Normal only ,if has no TimeMotionMode.");
                    else
                    {
                        _displayMode = value;
                        var handler = DisplayModeChanged;
                        if (null != handler)
                        {
                            handler(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment sets RenderRegion to the same value and raises PreRegionChanged, even
        /// when nothing changed. UpdateRegion runs only on a new rectangle or a pending force flag.
        /// RegionChanged fires when the region or the previous RenderRegion differ from the new
        /// value, so a RenderRegion set elsewhere is enough to raise it.
        /// </summary>
        public IntRect Region
        {
            get
            {
                return _region;
            }
            set
            {
                var old = _region;
                var renderOld = RenderRegion;
                _region = value;
                RenderRegion = value;
                var pHandler = PreRegionChanged;
                if (null != pHandler) pHandler(this, EventArgs.Empty);
                if (old != Region || _forceUploadRegion)
                {
                    _forceUploadRegion = false;
                    UpdateRegion(value);
                    Logger.WriteLineInfo("Image layout: Visual {0} at area [{1}] resize to :{2}", this, AreaIndicator, _region);
                }
                if (renderOld != RenderRegion || old != Region)
                {
                    OnRegionChanged();
                }
            }
        }

        public IntRect RenderRegion { get; set; }

        IVisual IVisualLayouter.TimeSlave
        {
            get { return _timeSlave; }
            set
            {
                if (_timeSlave != value)
                {
                    _timeSlave = value;
                }
            }
        }

        public void SetFlagOfForceUploadRegion()
        {
            _forceUploadRegion = true;
        }

        protected virtual void UpdateRegion(IntRect region)
        {
        }

        private void OnRegionChanged()
        {
            var handler = RegionChanged;
            if (null != handler) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The handler derives the display mode from the current time-motion mode, which may be
        /// null.
        /// </summary>
        private void UpdateDisplayMode()
        {
            // Determine display mode
            _displayChangeHandler.Update(TimeMotion);
        }

        /// <summary>
        /// The nesting depth is kept under a lock; StartTransaction returns the new depth, and
        /// EndTransaction returns true only when the depth drops back to zero. Ending more often
        /// than starting throws InvalidOperationException.
        /// </summary>
        protected virtual int StartTransaction(bool withAcq)
        {
            lock (_transactionLocker)
                return ++_transactionLevel;
        }

        protected virtual bool EndTransaction(bool withAcq)
        {
            lock (_transactionLocker)
            {
                _transactionLevel--;
                if (_transactionLevel < 0) throw new InvalidOperationException();

                return _transactionLevel == 0;
            }
        }

        /// <summary>
        /// Called once per outermost transaction; each working mode that implements
        /// IVisualTransactionReceiver is notified while the transaction lock is held.
        /// </summary>
        protected virtual void DoTransaction()
        {
            lock (_transactionLocker)
            {
                foreach (var mode in WorkingModes)
                {
                    var receiver = mode as IVisualTransactionReceiver;
                    if (null != receiver)
                    {
                        receiver.OnVisualTransaction();
                    }
                }
            }
        }

        #endregion

        public IDisposable CreateTransaction(bool withAcq = true)
        {
            return new VisualTransaction(this, withAcq);
        }

        internal class EmptyTransaction : IDisposable
        {
            #region Implementation of IDisposable
            public void Dispose() { }
            #endregion
        }
        /// <summary>
        /// Opens a transaction level on construction and closes it on Dispose. Only the dispose
        /// that brings the level to zero runs DoTransaction. Example: outer then inner transaction
        /// gives levels 1 and 2; disposing the inner returns to 1 with no effect, and disposing the
        /// outer reaches 0 and notifies the receivers. Only a transaction opened at level 0 creates
        /// a profiler.
        /// </summary>
        internal class VisualTransaction : IDisposable
        {
            private readonly VisualBase _visual;
            private readonly bool _withAcq;
            private IProfiler _profiler;

            public VisualTransaction(VisualBase visual, bool withAcq)
            {
                if (null == visual) throw new ArgumentNullException("visual");
                _visual = visual;
                _withAcq = withAcq;

                if (_visual._transactionLevel == 0)
                {
                    _profiler = new Performance("VisualTransaction withAcq " + withAcq);
                }

                _visual.StartTransaction(withAcq);
            }

            #region Implementation of IDisposable

            public void Dispose()
            {
                if (_visual.EndTransaction(_withAcq))
                {
                    _visual.DoTransaction();

                    if (_profiler != null)
                    {
                        _profiler.Dispose();
                        _profiler = null;
                    }
                }
            }

            #endregion
        }

        protected int _transactionLevel;
        private object _transactionLocker = new object();

        /// <summary>
        /// The base has no process-manager work to group and returns a transaction whose Dispose
        /// does nothing.
        /// </summary>
        public virtual IDisposable CreateProcessManagerTransaction()
        {
            return new EmptyTransaction();
        }
    }
}
