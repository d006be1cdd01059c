/*
 * Base class for one step of a measurement tree. Each item holds its meta, an optional parent and
 * the TopItem root, and exposes state, description and calculator through them. Execute runs the
 * derived OnExecute and, on success, OnExecuted, then moves geometry items to the end of the
 * root's selection order. DownloadValueFromPreviousItem builds a feature from a previous
 * calculator value set and marks the item Finished. State changes raise StateChanged before the
 * new value is stored, and a postfix set on a parentless item is copied to the root. Reload
 * reapplies dirty calculator outputs and formula from the meta, and static helpers build float
 * parameters from bracketed meta strings.
 */
using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule;
using ICalculator = Alsaren.Modules.MeasureModule.Calculators.ICalculator;


namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// Measurement regards as a sequence of MeasureItems, represents one item of the measurement
    /// </summary>
    public abstract class MeasureItem : IMeasureItem
    {
        #region Events

        /// <summary>
        /// Raised with the old and new state while the State property still returns the old value.
        /// </summary>
        public event EventHandler<StateArgs> StateChanged;

        public event EventHandler DescriptionPostfixChanged;

        #endregion //Events

        #region Properties

        /// <summary>
        /// Gets the base type of specified item meta
        /// </summary>
        public BaseType BaseType
        {
            // Meta is set only by the meta constructor, so this and every other Meta-backed member
            // needs an item built that way.
            get { return this.Meta.BaseType; }
        }

        /// <summary>
        /// Gets the uri path
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string Name { get { return this.Meta.Name; } }

        /// <summary>
        /// Get the description value
        /// </summary>
        public string Description
        {
            get
            {
                // When the description argument is missing or empty, the description falls back to
                // Name.
                string description = string.Empty;
                var item = this.Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                if (item != null)
                {
                    description = item.Value;
                }
                description = string.IsNullOrEmpty(description) ? this.Name : description;

                // Items directly under a TopItem have a null Parent, so only deeper items get the
                // prefix. For example, prefix "L" with description "Length" gives "L Length".
                if (Parent != null)
                {
                    var prefix = this.Meta.Args.TryGetItem(MeasureParam.PrefixKey);
                    if (prefix != null && !string.IsNullOrEmpty(prefix.Value))
                    {
                            description =  string.Format("{0} {1}", prefix.Value, description);
                    }
                }
                return description;
            }
        }

        /// <summary>
        /// Get the brief annotation
        /// </summary>
        public string BriefAnnotation
        {
            get
            {
                var briefAnno = this.Meta.Args.TryGetItem(MeasureParam.BriefAnnotationKey);
                // Returns an empty string rather than null when the argument is absent.
                return briefAnno != null ? briefAnno.Value : string.Empty;
            }
        }

        /// <summary>
        /// Get the postfix of full description
        /// </summary>
        public string DescriptionPostfix
        {
            get { return _descriptionPostfix; }
            internal set
            {
                // Only a real change propagates. An item without a parent pushes the postfix to
                // its root, which raises the root's own change event, and then this item raises
                // DescriptionPostfixChanged.
                if (_descriptionPostfix != value)
                {
                    _descriptionPostfix = value;

                    if (Parent == null)
                    {
                        Root.DescriptionPostfix = _descriptionPostfix;
                    }

                    OnPostfixChanged();
                }
            }
        }

        /// <summary>
        /// Represent the state
        /// </summary>
        BaseState IMeasureItem.State
        {
            get { return State; }
        }
        internal virtual BaseState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    // The handler is copied before the null check so an unsubscribe between check
                    // and call cannot null it. _state is assigned after the event, so handlers
                    // still read the old state from the item.
                    var temp = StateChanged;
                    if (temp != null)
                    {
                        temp(this, new StateArgs(_state, value));
                    }
                    _state = value;
                }
            }
        }

        /// <summary>
        /// Get the Priority of item
        /// </summary>
        public DefinitionPriorityEnum Priority { get { return this.Meta.Priority; } }

        /// <summary>
        /// Gets the calculator
        /// </summary>
        public ICalculator Calculator { get; protected set; }

        /// <summary>
        /// Gets the Root
        /// </summary>
        ITopItem IMeasureItem.Root { get { return this.Root; } }
        /// <summary>
        /// Holds the TopItem passed as parent, or the parent's root for nested items. It stays null
        /// when no parent is given or the parent's root is not a TopItem.
        /// </summary>
        internal TopItem Root { get; private set; }

        /// <summary>
        /// Gets the Parent
        /// </summary>
        public IMeasureItem Parent { get; private set; }

        /// <summary>
        /// Get the associated feature
        /// </summary>
        IMeasuredFeature IMeasureItem.Feature { get { return this.Feature; } }
        protected internal virtual MeasuredFeature Feature { get; set; }

        /// <summary>
        /// Get or set the meta of the item
        /// </summary>
        public ItemMeta Meta { get; private set; }

        /// <summary>
        /// 支持保留上次结果
        /// </summary>
        public bool SupportRetain { get; protected set; }

        /// <summary>
        /// 是否允许重复测量
        /// </summary>
        protected bool AllowRepeatedlyMeasure
        {
            get
            {
                // Starts true only for items with a parent, and only NotRepeat can change it. That
                // happens when the feature is absent or valid: under an IMultiMethodItem parent
                // the result is then true only if that parent has a parent itself. For example,
                // NotRepeat with a valid feature, under a multi-method item that sits directly
                // below the TopItem, gives false.
                bool allowRepeat = this.Parent != null;
                switch (this.Root.RepetitionType)
                {
                    case RepetitionType.Normal:
                        break;
                    case RepetitionType.NotRepeat:
                        if (!(this.Feature != null && this.Feature.IsValid == false))
                        {
                            if (this.Parent is IMultiMethodItem)
                            {
                                allowRepeat = this.Parent.Parent != null;
                            }
                        }

                        break;
                    case RepetitionType.AlwaysRepeat:
                        break;
                }
                return allowRepeat;
            }
        }
        #endregion //Properties

        #region Fields

        private string _descriptionPostfix;
        private BaseState _state;
        #endregion //Fields

        #region Constructors

        protected MeasureItem(ItemMeta meta, IMeasureItem parent = null)
        {
            // Meta is required because every Meta-backed property dereferences it.
            if (meta == null)
            {
                throw new ArgumentNullException("meta of item in null reference!");
            }

            this.Meta = meta;

            // A TopItem parent becomes Root only and is not stored as Parent, so first-level items
            // report Parent null. Deeper items keep their parent and inherit its root.
            var topItem = parent as TopItem;
            if (topItem != null)
            {
                this.Root = topItem;
            }
            else
            {
                Parent = parent;

                if (Parent != null)
                {
                    this.Root = Parent.Root as TopItem;
                }
            }
        }

        /// <summary>
        /// Leaves Meta, Root and Parent unset; the members that read them need the other
        /// constructor.
        /// </summary>
        protected MeasureItem()
        {
        }
        #endregion //Constructors

        #region Methods

        #region Public

        public virtual void DownloadValueFromPreviousItem()
        {
            // Calculator must be set before this call, and a null or empty value set changes
            // nothing. Otherwise the derived item builds the feature, processors run, and the item
            // goes to the end of the root's sorted selection; Remove before Add keeps it listed
            // once. The state then becomes Finished.
            var oDic = Calculator.FindPreMeasureValue();
            if ((oDic != null) && (oDic.Count > 0))
            {
                Feature = CreateMeasureFeature(oDic);
                Calculator.ExecuteProcessors();

                Root.SortedSelectedItems.Remove(this);
                Root.SortedSelectedItems.Add(this);

                this.State = ItemStates.Finished;
            }
        }

        /// <summary>
        /// Perform initialization
        /// </summary>
        /// <param name="measuredFeature">initial data</param>
        public bool Initialize(IMeasuredFeature measuredFeature)
        {
            // A feature of another class reaches OnInitialize as null through the as cast, and the
            // derived item decides what that means.
            return OnInitialize(measuredFeature as MeasuredFeature);
        }

        /// <summary>
        /// 配置工具发生变化从配置文件中重新加载该工具
        /// </summary>
        /// <returns></returns>
        public virtual bool Reload()
        {
            // Returns true only when a live calculator and a calculator meta exist and both the
            // item meta and the calculator meta are dirty. Only the dirty outputs and formula
            // arguments are reapplied.
            if (this.Meta.IsValueDirty)
            {
                if (Calculator != null && Meta.Calculator != null)
                {
                    if (Meta.Calculator.IsValueDirty)
                    {
                        var outputParam = Meta.Calculator.Args.TryGetItem(MeasureParam.OutputsKey);
                        if (outputParam != null && outputParam.IsValueDirty)
                        {
                            //重新生成Calculator在Meta中的配置
                            IList<OutputItem> oOutputs = new List<OutputItem>();
                            // Each key is looked up among the available outputs, and keys with no
                            // match, including empty entries, are skipped. For example, "A;B;X"
                            // with no output named X enables only A and B.
                            var outputKeys = outputParam.Value.Split(';');
                            foreach (var outputKey in outputKeys)
                            {
                                var value = Calculator.AvailableOutputs.TryGetItem(outputKey);
                                if (value != null)
                                {
                                    oOutputs.Add(value);
                                }
                            }

                            Calculator.EnableOutputs(oOutputs, true);
                        }
                        var outputFormular = Meta.Calculator.Args.TryGetItem(MeasureParam.WorkingFormularKey);
                        if (outputFormular != null && outputFormular.IsValueDirty)
                        {
                            ISupportedFormulars tempSupported = Calculator as ISupportedFormulars;
                            if (tempSupported != null)
                            {
                                // Only calculators that support formulas take the new working
                                // formula; for other calculators it is not applied.
                                tempSupported.WorkingFormular = outputFormular.Value;
                            }
                        }

                        // Every available output reloads whenever the calculator meta is dirty,
                        // even if neither the outputs nor the formula argument changed.
                        foreach (var item in Calculator.AvailableOutputs)
                        {
                            item.Reload();
                        }
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion //Public

        #region Internal

        /// <summary>
        /// 注册/注销工具 工具箱
        /// </summary>
        /// <param name="isRegister">true：注册 false:注销</param>
        internal void Register(bool isRegister)
        {
            this.OnRegister(isRegister);
        }

        /// <summary>
        /// Perform specified measure action
        /// 该方法实现了执行具体测量操作的核心逻辑
        /// </summary>
        /// <param name="args">参数</param>
        public bool Execute(PointInfo args)
        {
            // OnExecuted runs only after OnExecute succeeds. A geometry feature then moves the
            // item to the end of the root's selection order, so the last executed item is listed
            // last. A failed OnExecute returns false with no further steps.
            if (OnExecute(args) == true)
            {
                this.OnExecuted(args);
                if (this.Feature is GeometryFeature)
                {
                    Root.SortedSelectedItems.Remove(this);
                    Root.SortedSelectedItems.Add(this);
                }
                return true;
            }
            return false;
        }
        #endregion //Internal

        protected internal virtual void OnUnSelected()
        {

        }

        protected internal virtual void OnPreviewSelectedItemChanging(List<MeasureItem> routedItems)
        {
            // The default ignores the routed path and makes this item the root's selected item;
            // the root raises SelectedItemChanged only if the selection actually differs.
            Root.SelectedItem = this;
        }

        #region Daughter classes implement

        /// <summary>
        /// Perform initialization
        /// </summary>
        /// <param name="measuredFeature">initial data</param>
        protected abstract bool OnInitialize(MeasuredFeature measuredFeature);

        /// <summary>
        /// Perform specified measure action
        /// </summary>
        protected abstract bool OnExecute(PointInfo args);

        #endregion

        #region Virtual
        /// <summary>
        /// Invoked when specified measure action is executed
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnExecuted(PointInfo args) { }

        /// <summary>
        /// Create the MeasureFeature from calculator result
        /// Invoked by previous item for each calculation
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        internal abstract MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values);

        /// <summary>
        /// Undo
        /// </summary>
        /// <param name="action"></param>
        internal void UnExecute(UnExecuteAction action)
        {
            // Forwards to OnUnExecute, which does nothing unless a derived item overrides it.
            this.OnUnExecute(action);
        }

        internal virtual void OnUnExecute(UnExecuteAction action)
        {

        }


        /// <summary>
        /// To be invoked by UI when some item becomes current operational object
        /// </summary>
        protected internal virtual void OnActivate()
        {

        }

        /// <summary>
        /// To be invoked by UI when leaving some item currently is the operation object
        /// </summary>
        /// 
        protected internal virtual void OnDeActivate()
        {
            // Feature is cleared before the state changes, so StateChanged handlers already see no
            // feature.
            Feature = null;

            State = ItemStates.Idle;
        }

        protected virtual void OnRegister(bool isRegister)
        {
            // Each non-null processor of the calculator is registered or unregistered; without a
            // calculator nothing happens.
            if (Calculator != null)
            {
                foreach (var processor in Calculator.Processors)
                {
                    if (processor != null)
                    {
                        processor.Register(isRegister);
                    }
                }
            }
        }
        #endregion
        private void OnPostfixChanged()
        {
            this.DescriptionPostfixChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Parses the whitespace-separated numbers between the first '[' and the last ']' into an
        /// ArrayMeta, using the current culture. For example, "[50 100 150]" yields 50, 100 and
        /// 150. The result is null when the key or the meta string is empty.
        /// </summary>
        protected static FloatParameter CreateArrayFloatParam(string parameterKey, string metaString, string defaultValueString)
        {
            ParameterMeta parameterMeta = null;

            if (!string.IsNullOrEmpty(parameterKey) && !string.IsNullOrEmpty(metaString))
            {
                // metaString should is like [50 100 150 200 250]]
                int valueStartIndex = metaString.IndexOf('[') + 1;
                int valueEndIndex = metaString.LastIndexOf(']') - 1;
                var values = metaString.Substring(valueStartIndex, valueEndIndex - valueStartIndex + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                float[] items = new float[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    items[i] = float.Parse(values[i]);
                }

                parameterMeta = new ArrayMeta(parameterKey, items);
            }

            FloatParameter param = null;
            if (parameterMeta != null)
            {
                param = parameterMeta.CreateParameter() as FloatParameter;
                param.Name = parameterKey;

                float value;
                // A default that parses becomes the value; otherwise the first entry is selected
                // by index.
                if (!string.IsNullOrEmpty(defaultValueString) && float.TryParse(defaultValueString, out value))
                {
                    param.Value = value;
                }
                else
                {
                    param.Index = 0;
                }
            }

            return param;
        }

        /// <summary>
        /// Expects exactly three comma-separated values inside the brackets: start, step and count,
        /// and any other number of values throws FormatException. For example, "[0.5,0.5,4]" gives
        /// start 0.5, step 0.5 and count 4. Start, step and the default use the invariant culture,
        /// and the default may also contain thousands separators.
        /// </summary>
        protected static FloatParameter CreateLinearFloatParam(string parameterKey, string metaString, string defaultValueString)
        {
            LinearMeta parameterMeta = null;

            if (!string.IsNullOrEmpty(parameterKey) && !string.IsNullOrEmpty(metaString))
            {
                int valueStartIndex = metaString.IndexOf('[') + 1;
                int valueEndIndex = metaString.LastIndexOf(']') - 1;
                var values = metaString.Substring(valueStartIndex, valueEndIndex - valueStartIndex + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                if (values.Length != 3)
                {
                    throw new FormatException(string.Format("Invalid data format: {0}, {1}", parameterKey, metaString));
                }

                float startValue = float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
                float step = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
                int count = int.Parse(values[2]);

                parameterMeta = new LinearMeta(parameterKey, startValue, step, count);
            }

            FloatParameter param = null;
            if (parameterMeta != null)
            {
                param = parameterMeta.CreateParameter() as FloatParameter;
                param.Name = parameterKey;

                float value;
                if (!string.IsNullOrEmpty(defaultValueString) && float.TryParse(defaultValueString, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    param.Value = value;
                }
                else
                {
                    // Without a usable default, the first entry is selected by index.
                    param.Index = 0;
                }
            }

            return param;
        }

        public void ChangeActiveIndex()
        {
            // Public entry to a hook that does nothing unless a derived item overrides it.
            OnChangeActiveIndex();
        }

        protected virtual void OnChangeActiveIndex()
        {
        }

        #endregion
    }
}
