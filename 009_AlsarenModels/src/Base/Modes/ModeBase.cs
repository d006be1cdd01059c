/*
 * Runs the shared lifecycle of a mode bound to a visual. Setting Visible asks OnVisibleChanging
 * first, then hands the change to a registered IModeVisibleTransition or to ForceVisible, which
 * stores the flag and runs OnVisibleChanged inside the visual's transactions. The first show loads
 * the meta lazily through VerifyMetaInitialized, creates parameters, category container and
 * processors, and moves the state from Initial to ParameterSet. Each show then resets values
 * through the per-parameter processors, sets the state to Visible and makes the mode active. A
 * nestable sync-breaker counter holds SyncFromOthers true while resets run, and Dispose disposes
 * the processors once.
 */
using System;
using System.Collections.Generic;
using Diagnostics = System.Diagnostics;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Modes.ParamCategories;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    ///     Base class for mode. Define low level interface for probe.
    /// </summary>
    public abstract class ModeBase : IMode, IVisibleSource, IParamCategoryContainerHost, IVisualTransactionReceiver, IDisposable
    {
        public const String DefaultModeName = "B";
        private bool _active;
        protected bool _visible;

        /// <summary>
        /// Processors keyed by parameter id. OnResetValues runs the one matching each parameter,
        /// InitializeParameters wraps the Gain entry, and OnDisposed disposes them and clears the
        /// dictionary.
        /// </summary>
        private Dictionary<RecordParams, ParameterProcessor> _processors = new Dictionary<RecordParams, ParameterProcessor>();
        private IModeMeta _meta;
        /// <summary>
        /// Set once the meta has been loaded, so VerifyMetaInitialized loads it only on first use.
        /// </summary>
        private bool _metaInitialized;

        /// <summary>
        /// True while at least one sync breaker is open. SyncBreakerTransaction sets and clears it
        /// through the nesting counter below.
        /// </summary>
        protected internal bool SyncFromOthers
        {
            get;
            set;
        }

        /// <summary>
        /// Counts the open SyncBreakerTransaction objects. SyncFromOthers turns true when the count
        /// leaves 0 and false when it returns to 0, so nested breakers keep the flag raised until
        /// the outermost one is disposed.
        /// </summary>
        private int _syncBreakCounter;

        /// <summary>
        /// Visual and meta must not be null; name may be. The state starts at Initial, so
        /// parameters are built only on the first show or by an explicit InitializeParameters call.
        /// </summary>
        protected ModeBase(String name, IVisual visual, IModeMeta meta)
        {
            if (visual == null) throw new ArgumentNullException("visual");
            if (meta == null) throw new ArgumentNullException("meta");

            Name = name;
            Visual = visual;
            // The setter only stores the meta; loading waits for the first read of Meta or the
            // first VerifyMetaInitialized call.
            Meta = meta;

            SyncFromOthers = false;
            // These empty lists are replaced by InitializeParameters with lists built from the
            // meta, so readers never see null before then.
            Parameters = new RecordNamedList<ParameterBase>();
            InfoParameters = new RecordNamedList<ParameterBase>();
            SimpleInfoParameters = new RecordNamedList<ParameterBase>();

            _enabled = true;
            State = ModeStates.Initial;
        }

        /// <summary>
        /// Use the result in a using block so the counter is decremented. With two nested breakers
        /// the count goes 1 then 2, and the flag clears only after both are disposed.
        /// </summary>
        public IDisposable CreateSyncBreaker()
        {
            return new SyncBreakerTransaction(this);
        }

        #region Event

        /// <summary>
        /// Empty in this class, so calls have no effect unless a derived class overrides it.
        /// </summary>
        public virtual void SubcribeOnUpload(RecordParams parameterName, EventHandler<ParameterEventArgs> handler, bool subscribe)
        {
            
        }

        public event EventHandler EnabledChanged;
        public event EventHandler ResetValues;
        public event EventHandler VisibleChanged;
        public event EventHandler MetaChanged;
        public event EventHandler ActiveChanged;
        public event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

        protected internal void InvokeVisibleChanged()
        {
            var handler = VisibleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Visible
        public bool UpdatingCategory { get; set; }


        /// <summary>
        /// Reads false whenever Visual is null, and setting it without a visual throws. Only a real
        /// change is logged and raises ActiveChanged.
        /// </summary>
        public bool Active
        {
            get { return Visual != null && _active; }
            set
            {
                if (Visual == null)
                {
                    throw new InvalidOperationException("The mode is not assigned to Visual");
                }

                if (Active != value)
                {
                    Logger.WriteLineInfoIf(DebugModeState, "Mode {0} Active changing to {1}", Name, value);
                    _active = value;
                    OnActiveChanged();
                }
            }
        }

        private bool _enabled;

        /// <summary>
        /// Modes are generated according to meta list. Some modes in this list has default meta which are not supported by current probe. We don't allow them to be active. 
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    var handler = EnabledChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// A different value is first checked by OnVisibleChanging, which throws when the visual's
        /// available modes lack this mode. A registered transition handler then takes over the
        /// change; otherwise ForceVisible applies it directly. OnPostVisibleChanged runs after
        /// either path.
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible == value) return;

                if (OnVisibleChanging())
                {
                    if (_modeVisibleTransition!=null)
                    {
                        _modeVisibleTransition.HandleModeVisible(this,value);
                    }
                    else
                    {
                        ((IVisibleSource) this).ForceVisible(value);
                    }
        
                    OnPostVisibleChanged();
                }
            }
        }
        #endregion

        public IRecordParamList<ParameterBase> InfoParameters
        {
            get;
            private set;
        }

        public IRecordParamList<ParameterBase> SimpleInfoParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Reading Meta loads it on first access through VerifyMetaInitialized, so a plain getter
        /// call can run OnMetaInitialized and raise MetaChanged.
        /// </summary>
        public IModeMeta Meta
        {
            get
            {
                if (_meta != null)
                {
                    VerifyMetaInitialized();
                }
                return _meta;
            }
            private set { _meta = value; }
        }

        public string Name { get; private set; }

        /// <summary>
        /// The meta's own name, empty when there is no meta; Name is the value passed to the
        /// constructor.
        /// </summary>
        public string NativeName => Meta == null ? String.Empty : Meta.Name;

        public IRecordParamList<ParameterBase> Parameters
        {
            get;
            private set;
        }

        public IProbe Probe { get { return Visual.Probe; } }

        /// <summary>
        /// Only a real change calls OnStateChanged, which receives the previous state.
        /// </summary>
        public BaseState State
        {
            get { return _state; }
            protected set
            {
                if (_state != value)
                {
                    BaseState old = _state;
                    _state = value;
                    OnStateChanged(old);
                }
            }
        }

        /// <summary>
        /// The event args carry the previous state; handlers read the new one from State.
        /// </summary>
        protected virtual void OnStateChanged(BaseState from)
        {
            Logger.WriteLineInfoIf(DebugModeState, "Mode:{0}, State changed:{1}->{2}", Name, from, State);
            var handler = StateChanged;
            if (handler != null) handler(this, new NotifyEventArgs<BaseState>(from));
        }

        public IVisual Visual { get; private set; }

        /// <summary>
        /// Exposes the live dictionary, so callers can add or replace processors directly.
        /// </summary>
        public IDictionary<RecordParams, ParameterProcessor> Processors
        {
            get { return _processors; }
        }

        /// <summary>
        /// 用于标识模态
        /// </summary>
        public ModeTypeEnum ModeType
        {
            get
            {
                return this.OnGetModeType();
            }
        }

        /// <summary>
        /// 用于在派生类中实现具体的Mode
        /// </summary>
        /// <returns></returns>
        protected virtual ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Undefined;
        }

        public ParamCategoryContainer ParamCategoryContainer { get; protected set; }

        private BaseState _state;

        /// <summary>
        /// Static, so one switch governs all modes; when true, state, Active and reset transitions
        /// are logged at info level.
        /// </summary>
        protected static bool DebugModeState;

        /// <summary>
        /// Holds at most one handler; Subscribe replaces any earlier one.
        /// </summary>
        private IModeVisibleTransition _modeVisibleTransition;

        public void Subscribe(IModeVisibleTransition handler)
        {
            _modeVisibleTransition = handler;
        }

        /// <summary>
        /// The flag is stored before any hook runs, so OnPreVisibleChanged and OnVisibleChanged
        /// already see the new value. Exceptions from OnPreVisibleChanged are only logged.
        /// Exceptions from OnVisibleChanged are logged and rethrown, and _visible keeps the new
        /// value.
        /// </summary>
        void IVisibleSource.ForceVisible(bool value)
        {
            if (_visible == value)
            {
                return;
            }
            using (new Performance("Mode {0}. visible change to {1}", Name, value))
            {
                _visible = value;
                try
                {
                    OnPreVisibleChanged();
                }
                catch (Exception exp)
                {
                    Logger.WriteLineError("{0}", exp);
                }

                try
                {
                    // OnVisibleChanged runs inside the visual transaction, nested in the
                    // process-manager transaction; both are disposed, inner first, even when it
                    // throws.
                    using (Visual.CreateProcessManagerTransaction())
                    {
                        using (Visual.CreateTransaction())
                        {
                            OnVisibleChanged();
                        }
                    }
                }
                catch (Exception exp)
                {
                    Logger.WriteLineError("{0}", exp);
                    throw;
                }
            }
        }

        protected virtual void OnPostVisibleChanged()
        {
        }

        protected virtual void OnPreVisibleChanged()
        {
        }

        /// <summary>
        /// When disposed, restores the visible flag captured at creation. It writes the field
        /// directly, so no hooks or events fire. ForceVisibleTransaction creates it.
        /// </summary>
        class VisibleTransaction : IDisposable
        {
            private readonly ModeBase _owner;
            private readonly bool _originalVisible;

            public VisibleTransaction(ModeBase mode)
            {
                _owner = mode;
                _originalVisible = mode.Visible;
            }

            public void Dispose()
            {
                _owner._visible = _originalVisible;
            }
        }

        internal class SyncBreakerTransaction : IDisposable
        {
            private readonly ModeBase _mode;

            public SyncBreakerTransaction(ModeBase mode)
            {
                if (mode == null) throw new ArgumentNullException("mode");
                _mode = mode;
                // Only the first, outermost breaker raises the flag.
                if (_mode._syncBreakCounter == 0)
                {
                    _mode.SyncFromOthers = true;
                }
                _mode._syncBreakCounter++;
            }

            public void Dispose()
            {
                _mode._syncBreakCounter--;
                if (_mode._syncBreakCounter == 0)
                {
                    _mode.SyncFromOthers = false;
                }
            }
        }

        /// <summary>
        /// Runs the processor registered under each parameter's id with ProcessMode.ResetValues,
        /// then raises ResetValues. All of it runs inside a sync breaker, so SyncFromOthers stays
        /// true throughout. ParameterProcessor.Execute logs and swallows processor exceptions, so
        /// one failing parameter does not stop the loop.
        /// </summary>
        protected virtual void OnResetValues()
        {
            using (CreateSyncBreaker())
            {
                Logger.WriteLineInfoIf(DebugModeState, "OnResetValues");
                foreach (var parameter in Parameters)
                {
                    ParameterProcessor processor = null;
                    if (Processors.TryGetValue(parameter.NameId(), out processor))
                    {
                        var processorArgs = new ParameterProcessEventArgs(this, parameter)
                            {
                                ProcessMode = ProcessMode.ResetValues
                            };
                        processor.Execute(processorArgs);
                    }
                }

                var handler = ResetValues;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Throws, rather than returning false, when the visual does not list this mode; otherwise
        /// the base returns true.
        /// </summary>
        protected virtual bool OnVisibleChanging()
        {
            if (!Visual.AvailableModes.Contains(this))
            {
                throw new InvalidOperationException(String.Format("Mode {0} is not supported. Visible:{1}", this, Visible));
            }

            return true;
        }

        /// <summary>
        /// to do extra works according to Visible state
        /// </summary>
        protected virtual void OnVisibleChanged()
        {
            // On show, parameters are built only in the Initial state; values are reset, the state
            // becomes Visible, Active goes true, then VisibleChanged fires. Hiding leaves State
            // unchanged, so a later show skips InitializeParameters and only resets values.
            if (Visible)
            {
                if (State == ModeStates.Initial)
                {
                    InitializeParameters();
                }

                OnResetValues();
                State = ModeStates.Visible;
                Active = true;

                InvokeVisibleChanged();
                Logger.WriteLineInfoIf(DebugModeState, "Mode {0} is visible", Name);
            }
            else
            {
                Active = false;

                try
                {
                    InvokeVisibleChanged();
                }
                finally
                {
                    // Runs even when a VisibleChanged handler throws.
                    DestroyWhenInvisible();
                }
            }
        }

        /// <summary>
        /// Returns true unless the visual is frozen.
        /// </summary>
        protected virtual bool DestroyWhenInvisible()
        {
            // do not dispose until visual is freezed
            return !Visual.IsFreezed;
        }

        /// <summary>
        /// Trims the VStreamerMode enum values by product option flags and then notifies the meta
        /// manager. The notification happens whether or not that enum exists.
        /// </summary>
        protected virtual void OnMetaInitialized()
        {
            var vm = _meta.GetParameterMeta(RecordParams.VStreamerMode) as EnumMeta;
            if (vm != null&&vm.Values!=null)
            {
                List<string> undesired = new List<string>();
                // Each flag that is missing or not equal to 1 adds three-character prefixes to the
                // exclusion list.
                if (ResourceManager.GetValue<int>("Product-OptionalFeatures", "VSpeckle2", 0) != 1)
                {
                    undesired.Add("TTA");
                }

                // The Vspeckle flag is read only when Vspeckle1New equals 1. Example: with
                // VSpeckle2 and Vspeckle1New both 1 but Vspeckle 0, only values starting with VSF
                // or MSK are removed.
                if (ResourceManager.GetValue<int>("Product-OptionalFeatures", "Vspeckle1New", 0) != 1)
                {
                    undesired.Add("SRI");
                    undesired.Add("WLT");
                }
                else if (ResourceManager.GetValue<int>("Product-OptionalFeatures", "Vspeckle", 0) != 1)
                {
                    undesired.Add("VSF");
                    undesired.Add("MSK");
                }

                if (undesired.Count > 0)
                {
                    List<string> values = new List<string>();
                    for (int i = 0; i < vm.Values.Length; i++)
                    {
                        // Each value is matched on its first three characters, so every value
                        // needs at least three characters for Substring.
                        string value=vm.Values[i].Substring(0,3);

                        if (!undesired.Contains(value))
                        {
                            values.Add(vm.Values[i]);
                        }
                    }

                    // The enum is rewritten only when something was removed and the meta is a
                    // ModeMeta.
                    if (values.Count!=vm.Values.Length)
                    {
                        if (_meta as ModeMeta != null)
                        {
                            vm.Update(values.ToArray());
                        }
                    }
                }

                if (vm!=null)
                {
                    vm.DefaultMaxIfNotExists=true;
                }
            }

            // Runs after filtering, so the manager sees the trimmed enum.
            Visual.Manager.ParamMetasManager.OnModeMetaInitialized(this);
        }

        /// <summary>
        /// 由子类覆盖来设置参数框指定明的Processor
        /// </summary>
        protected virtual void SetParameterProcessors()
        {
            
        }

        /// <summary>
        /// templated method for initialize parameters
        /// </summary>
        public virtual void InitializeParameters()
        {
            // Allowed only once, from the Initial state; a second call throws. The order matters:
            // the meta is loaded before parameters are created from it, the container is
            // associated after both, and the Gain wrapper comes after SetParameterProcessors. If
            // any step throws, the state stays Initial.
            if (State != ModeStates.Initial)
            {
                throw new InvalidOperationException();
            }

            using (new Performance("Mode {0}, start to initialize parameters", Name))
            {
                VerifyMetaInitialized();
                CreateParameters();
                CreateParameterCategoryContainer();

                ParamCategoryContainer.AssociateMode(this);

                SetParameterProcessors();


                // Gain takes its default from PostProcessing/DefaultGain, or 1 when the entry is
                // absent, at GlobalApp priority. Its existing processor, or null if none was
                // registered, is wrapped in a GainProcessor, and its scope becomes Local.
                IModeParameter param = Parameters.TryGetItem(RecordParams.Gain);
                // 特殊处理Gain的逻辑
                if (param != null)
                {                                           
                    string gain = ResourceManager.GetValue("PostProcessing", "DefaultGain", "1");
                    ((ParameterBase)param).SetDefaultInformation(new DefaultValueToken("Gain", gain, "GlobalSpec", ParameterMetaPriorities.GlobalApp));

                    ParameterProcessor processor;
                    Processors.TryGetValue(RecordParams.Gain, out processor);
                    Processors[RecordParams.Gain] = new GainProcessor(processor);
                    param.Scope = ParameterScopeEnum.Local;
                }

                // Both info lists are built from the final Parameters list, after the Gain
                // changes.
                InfoParameters = Meta.CreateInfoWindowParameters(Visual?.Probe, Parameters);
                SimpleInfoParameters = Meta.CreateSimpleInfoWindowParameters(Parameters);

                State = ModeStates.ParameterSet;
            }
        }

        /// <summary>
        /// Live visuals get the configured container for this probe, application and meta name;
        /// other visuals get the default one. The cast throws InvalidCastException unless the
        /// manager's container manager is a ParamCategoryConfigurationManager.
        /// </summary>
        protected virtual void CreateParameterCategoryContainer()
        {
            IProbeManager pm = Visual.Manager;
            string probeName = Visual.Probe.Name;
            string applicationName = Visual.Probe.Application.Id;
            ParamCategoryConfigurationManager cm = (ParamCategoryConfigurationManager)pm.ParamCategoryContainerManager;
            ParamCategoryConfiguration cfg = cm.GetParamCategoryConfiguration();
            if (Visual is ILiveVisual)
            {
                ParamCategoryContainer = cfg.GetParamCategoryContainer(probeName, applicationName, Meta.Name);
            }
            else
            {
                ParamCategoryContainer = cfg.GetDefaultParamCategoryContainer(probeName, applicationName, Meta.Name);
            }
        }

        protected virtual void CreateParameters()
        {
            this.Parameters = Meta.CreateParameters();
        }

        /// <summary>
        /// Loads the meta with the visual's manager and probe on the first call only. The loaded
        /// flag is set before OnMetaInitialized, so Meta reads inside that hook do not load again;
        /// MetaChanged fires afterwards. If LoadMeta throws, the flag stays false and the next
        /// access retries.
        /// </summary>
        protected virtual void VerifyMetaInitialized()
        {
            if (_meta == null)
            {
                throw new InvalidOperationException();
            }

            if (!_metaInitialized)
            {
                _meta.LoadMeta(Visual.Manager.ParamMetasManager, Visual.Probe);
                _metaInitialized = true;
                OnMetaInitialized();

                var handler = MetaChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private void OnActiveChanged()
        {
            var handler = ActiveChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public virtual void OnVisualTransaction()
        {
        }

        public virtual void DownloadValue(ParameterBase parameter)
        {
        }

        public virtual void UploadValue(ParameterBase parameter)
        {
        }

        #region Dispose

        private bool _disposing;

        /// <summary>
        /// The _disposing flag lets only the first call run OnDisposed. It is set beforehand, so a
        /// failing OnDisposed is logged, rethrown and not retried.
        /// </summary>
        public void Dispose()
        {
            if (_disposing)
            {
                return;
            }

            _disposing = true;

            try
            {
                OnDisposed();
            }
            catch (Exception exp)
            {
                Logger.WriteLineError("Mode {0}.Dispose failed. ex:{1}", Name, exp);
                throw;
            }
        }

        /// <summary>
        /// Disposes each processor that implements IDisposable, then empties the dictionary.
        /// </summary>
        protected virtual void OnDisposed()
        {
            foreach (var processor in Processors.Values)
            {
                var disposable = processor as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            Processors.Clear();
        }
        #endregion

        /// <summary>
        /// Derived mode will override this method to do mode specific job when mode turns to invisible. This method will be invoked in conversion process when the mode meta is for default mode, general process will still go on.
        /// </summary>
        public virtual void RequestToInvisible()
        {
        }

        /// <summary>
        /// Sets _visible true without hooks or events and returns a transaction that restores the
        /// earlier value when disposed.
        /// </summary>
        protected IDisposable ForceVisibleTransaction()
        {
            VisibleTransaction trans = new VisibleTransaction(this);
            _visible = true;
            return trans;
        }

        #region GetParameterValue
        /// <summary>
        /// Each overload returns the default when the parameter is missing or of another type. For
        /// example, asking for a string value of a float parameter returns the given default.
        /// </summary>
        public float GetParameterValue(RecordParams name, float defaultValue)
        {
            var floatParameter = Parameters.TryGetItem(name) as FloatParameter;
            if (floatParameter != null)
            {
                return floatParameter.Value;
            }
            return defaultValue;
        }

        public string GetParameterValue(RecordParams name, string defaultValue)
        {
            var floatParameter = Parameters.TryGetItem(name) as StringParameter;
            if (floatParameter != null)
            {
                return floatParameter.Value;
            }
            return defaultValue;
        }

        public bool GetParameterValue(RecordParams name, bool defaultValue)
        {
            var floatParameter = Parameters.TryGetItem(name) as BoolParameter;
            if (floatParameter != null)
            {
                return floatParameter.Value;
            }
            return defaultValue;
        }
        #endregion
    }
}
