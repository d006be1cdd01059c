/*
 * Base for measurement calculators tied to one measure item and configured from that item's
 * calculator meta. The constructor reads the meta's arguments to build, in order, the available
 * outputs, the available formulas, the active outputs, the working formula, the primary output and
 * the processors, and each step relies on the ones before it. Calculate runs the subclass
 * computation first and then lets every processor write extra values into the item's measured
 * feature. Rounding helpers round results to a digit count taken from the global measure settings,
 * a folder override or an output's unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public abstract class Calculator<T> : ICalculator, ISupportedOutputs, ISupportedFormulars where T : IMeasureItem
    {
        /// <summary>
        /// Holds every output the meta declares as enabled; active outputs and the primary output
        /// are chosen from this list.
        /// </summary>
        private readonly NamedList<OutputItem> _availableOutputs;
        private readonly NamedList<FormularItem> _availableFormulars;

        private OutputItem _primaryOutput;

        /// <summary>
        /// Keys of the outputs a concrete calculator can produce, exposed through
        /// ISupportedOutputs.
        /// </summary>
        protected internal abstract string[] SupportedOutputKeys { get; }
        /// <summary>
        /// Defaults to null, meaning the calculator lists no supported formulas unless a subclass
        /// overrides this.
        /// </summary>
        protected internal virtual string[] SupportedFormulars
        {
            get
            {
                return null;
            }
        }

        public event EventHandler<CollectionChangedArgs<MeasureParam>> OutputsChanged;

        public INamedList<OutputItem> AvailableOutputs
        {
            get { return _availableOutputs; }
        }

        #region ICalculator接口

        INamedList<OutputItem> ICalculator.Outputs
        {
            get
            {
                return Outputs;
            }
        }

        /// <summary>
        /// The active outputs in display order; ParsePrimaryOutput keeps the primary output at
        /// index 0.
        /// </summary>
        protected NamedList<OutputItem> Outputs { get; private set; }

        #endregion ICalculator接口

        /// <summary>
        /// 主要输出项， 本计算器中输出项的主要输出项。
        /// </summary>
        public OutputItem PrimaryOutput
        {
            get { return _primaryOutput; }
            private set
            {
                // Reassigning the same output does nothing, so descriptions are not rewritten and
                // OnPrimaryOutputChanged is not raised.
                if (_primaryOutput != value)
                {
                    // The outgoing primary output has its description, postfix and annotation
                    // cleared by passing nulls, so only one output carries the item's description
                    // at a time.
                    if (_primaryOutput != null)
                    {
                        _primaryOutput.UpdateDescription(null, null, null);
                    }
                    _primaryOutput = value;
                    if (_primaryOutput != null)
                    {
                        string description = RefItem.Description;
                        string descriptionPostfix = RefItem.DescriptionPostfix;
                        string briefAnnotation = RefItem.BriefAnnotation;
                        // When the measure item belongs to a MultiMethodItem, the parent's texts
                        // win over the item's own texts.
                        var multiMethodItem = RefItem.Parent as MultiMethodItem;
                        if (multiMethodItem != null)
                        {
                            description = multiMethodItem.Description;
                            descriptionPostfix = multiMethodItem.DescriptionPostfix;
                            briefAnnotation = multiMethodItem.BriefAnnotation;
                        }
                        _primaryOutput.UpdateDescription(description, descriptionPostfix, briefAnnotation);
                    }
                    OnPrimaryOutputChanged();
                }
            }
        }

        IMeasureItem ICalculator.RefItem
        {
            get
            {
                return RefItem;
            }
        }

        /// <summary>
        /// 参考测量项， 本计算器的所属测量项
        /// </summary>
        protected T RefItem { get; private set; }

        protected Dictionary<string, string> ParameterMap { get; private set; }

        /// <summary>
        /// 计算器Meta对象： 创建当前计算器的Meta对象
        /// </summary>
        protected CalculatorMeta Meta
        {
            // Requires RefItem to be set, so it cannot be read before the constructor assigns
            // RefItem.
            get { return RefItem.Meta.Calculator; }
        }

        #region ISupportedOutputs 接口

        string[] ISupportedOutputs.SupportedOutputKeys
        {
            get
            {
                return SupportedOutputKeys;
            }
        }

        #endregion ISupportedOutputs 接口

        #region ISupportedFormulars 接口
        string[] ISupportedFormulars.SupportedFormulars
        {
            get
            {
                return SupportedFormulars;
            }
        }

        /// <summary>
        /// Assigns only when the value differs; the backing property has a private setter, so this
        /// interface member is the only outside way to change it.
        /// </summary>
        string ISupportedFormulars.WorkingFormular
        {
            get
            {
                return WorkingFormular;
            }
            set
            {
                if (WorkingFormular != value)
                {
                    WorkingFormular = value;
                }
            }
        }

        /// <summary>
        /// Starts from the meta's WorkingFormular argument, or null when that argument is missing
        /// or empty.
        /// </summary>
        protected internal string WorkingFormular { get; private set; }

        #endregion ISupportedFormulars 接口

        #region Children
        INamedList<ICalculatorProcessor> ICalculator.Processors
        {
            get
            {
                return Processors;
            }
        }

        public NamedList<ICalculatorProcessor> Processors { get; private set; }

        #endregion Children

        #region Constructor

        /// <summary>
        /// Throws ArgumentNullException when no measure item is given. The measure item must be set
        /// before anything else, because every parse step reads the meta through RefItem.
        /// </summary>
        protected Calculator(T measureItem)
        {
            if (measureItem == null)
            {
                throw new ArgumentNullException("Reference item of calculator is null.");
            }
            RefItem = measureItem;

            // Available outputs must exist before ParseOutputs runs, because active outputs are
            // looked up by key in this list.
            _availableOutputs = new NamedList<OutputItem>(ParseAvailableOutputs());
            _availableFormulars = new NamedList<FormularItem>(PareseAvailbleFormulars());
            // OnOutputsChanged is registered as the change callback for the active output list.
            Outputs = new NamedList<OutputItem>(ParseOutputs(), OnOutputsChanged);
            WorkingFormular = ParseWorkingFormular();

            OnOutputsChanged(this, null);
            // Runs after Outputs is built, because it may fall back to the first active output and
            // then reorders the list.
            ParsePrimaryOutput();
            // Processors are created last, once Outputs and PrimaryOutput are in place. A
            // processor's base constructor resolves its output from Outputs, and the GAEDD
            // processor reads PrimaryOutput while it is being created.
            Processors = new NamedList<ICalculatorProcessor>(ParseAvailableProcessors());
        }

        /// <summary>
        /// Leaves RefItem, the output lists and Processors unset, so members that use them cannot
        /// be called on an instance built this way.
        /// </summary>
        protected internal Calculator()
        {
            
        }

        #endregion Constructor

        /// <summary>
        /// The order matters: the subclass first stores its values in the feature, and processors
        /// then read those values, for example the primary output's value used for GA and EDD.
        /// </summary>
        public void Calculate()
        {
            OnCalculate();
            ExecuteProcessor(RefItem.Feature as MeasuredFeature);
        }

        /// <summary>
        /// Looks up the processor registered as ValueReferenceProcessor and runs it with no
        /// feature. Returns null when no such processor was created for this calculator.
        /// </summary>
        public IReadableDictionary<ValueBase> FindPreMeasureValue()
        {
            var valueReferenceProcessor = Processors.TryGetItem("ValueReferenceProcessor") as ValueReferenceProcessor;
            if (valueReferenceProcessor != null)
            {
                return valueReferenceProcessor.Execute(null);
            }

            return null;
        }

        public void EnableOutputs(IEnumerable<OutputItem> outputItems, bool isEnable)
        {
            // A null or empty list leaves the current outputs and primary output untouched.
            if (outputItems == null || outputItems.Count() <= 0)
            {
                return;
            }

            // When enabling, the given items replace the active outputs in their given order. The
            // primary output is then chosen again: from the meta argument if it names an available
            // output, otherwise the first new item, and it is moved to the front.
            if (isEnable == true)
            {
                Outputs.Clear();
                Outputs.AddRange(outputItems);
                this.ParsePrimaryOutput();
            }
        }

        #region Private methods

        protected abstract void OnCalculate();

        /// <summary>
        /// 当前计算器的可选结果项列表发生变化时，同时第一次创建结果项目时，导致的更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnOutputsChanged(object sender, CollectionChangedArgs<OutputItem> e)
        {

        }

        protected virtual void OnPrimaryOutputChanged()
        {

        }

        private void ParsePrimaryOutput()
        {
            // The meta's PrimaryOutput argument wins only if it names an output in
            // AvailableOutputs. Otherwise the first active output is used, or null when there are
            // none.
            var param = Meta.Args.TryGetItem(MeasureParam.PrimaryOutputKey);
            if (param != null && !string.IsNullOrEmpty(param.Value) && AvailableOutputs != null && AvailableOutputs.ContainsKey(param.Value))
            {
                this.PrimaryOutput = AvailableOutputs.GetItem(param.Value);
            }
            else
            {
                this.PrimaryOutput = Outputs != null ? Outputs.FirstOrDefault() : null;
            }

            // Moves the primary output to the front. For example, active outputs [A, B, C] with
            // primary C become [C, A, B]. A primary output taken from AvailableOutputs but not yet
            // active is inserted at index 0. When Outputs is empty, nothing is inserted.
            if (Outputs.Count > 0)
            {
                Outputs.Remove(this.PrimaryOutput);
                Outputs.Insert(0, this.PrimaryOutput);
            }
        }

        private IEnumerable<FormularItem> PareseAvailbleFormulars()
        {
            var items = new List<FormularItem>();
            foreach (var availFormular in Meta.AvailableFormulars)
            {
                var isEnabled = availFormular.Args.TryGetItem(MeasureParam.IsEnabledKey);
                // Only a missing IsEnabled argument or the exact string "True" counts as enabled;
                // the comparison is case-sensitive, so "true" excludes the formula.
                if (isEnabled == null || isEnabled.Value == "True")
                {
                    items.Add(new FormularItem(availFormular));
                }
            }
            return items;
        }

        private IEnumerable<OutputItem> ParseAvailableOutputs()
        {
            var items = new List<OutputItem>();
            foreach (var availOutput in Meta.AvailableOutputs)
            {
                var isEnabled = availOutput.Args.TryGetItem(MeasureParam.IsEnabledKey);
                // Same enabling rule as for formulas: a missing flag or exactly "True".
                if (isEnabled == null || isEnabled.Value == "True")
                {
                    items.Add(new OutputItem(availOutput));
                }
            }
            return items;
        }

        private string ParseWorkingFormular()
        {
            string item = null;
            var param = Meta.Args.TryGetItem(MeasureParam.WorkingFormularKey);
            if (param != null && !string.IsNullOrEmpty(param.Value))
            {
                item = param.Value;
            }
            return item;
        }

        private IEnumerable<OutputItem> ParseOutputs()
        {
            var items = new List<OutputItem>();
            var param = Meta.Args.TryGetItem(MeasureParam.OutputsKey);
            if (param != null && !string.IsNullOrEmpty(param.Value))
            {
                // The Outputs argument is a semicolon-separated key list. Empty entries are
                // dropped and keys with no available output are skipped. For example, "A;;B;X"
                // with X unknown gives [A, B], in the order written. A key listed twice is added
                // twice.
                var keys = param.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var key in keys)
                {
                    var outputItem = _availableOutputs.TryGetItem(key);
                    if (outputItem != null)
                    {
                        items.Add(outputItem);
                    }
                }
            }
            return items;
        }

        private IEnumerable<ICalculatorProcessor> ParseAvailableProcessors()
        {
            var items = new List<ICalculatorProcessor>();

            // Starts empty, so without a Processors argument no processor is created.
            string[] enabledProcessorNames = new string[] { };
            var paraProcessor = Meta.Args.TryGetItem(MeasureParam.ProcessorsKey);
            if (paraProcessor != null && !string.IsNullOrEmpty(paraProcessor.Value))
            {
                enabledProcessorNames = paraProcessor.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }

            // A processor is created only if its meta is enabled and its name appears in the
            // Processors argument. The resulting order follows Meta.AvailableProcessors, not the
            // order of names in the argument.
            foreach (var processorMeta in Meta.AvailableProcessors)
            {
                var isEnabled = processorMeta.Args.TryGetItem(MeasureParam.IsEnabledKey);
                if ((isEnabled == null || isEnabled.Value == "True") && enabledProcessorNames.Contains(processorMeta.Name))
                {
                    // A null from the factory is skipped and does not appear in Processors.
                    var processor = CalculatorProcessorFactory.CreateProcessor(processorMeta, this);
                    if (processor != null)
                    {
                        items.Add(processor);
                    }
                }
            }

            return items;
        }
        /// <summary>
        /// Does nothing when the item's feature is not a MeasuredFeature.
        /// </summary>
        private void ExecuteProcessor(MeasuredFeature feature)
        {
            // 使用处理器的结果来更新测量项的值
            if (feature != null)
            {
                foreach (var processor in Processors)
                {
                    var values = processor.Execute(feature);
                    foreach (var value in values)
                    {
                        // Values are written in processor order, so a later processor that returns
                        // the same key overwrites an earlier one's value. Keys returned with null
                        // values are passed on as null.
                        feature.UpdateValue(value.Key, value.Value);
                    }
                }
            }
        }

        #endregion Private methods

        protected float RoundValue(double value, int digits)
        {
            // Midpoints round away from zero. For example, 0.125 with 2 digits gives 0.13, where
            // Math.Round's default to-even rounding would give 0.12.
            return Convert.ToSingle(Math.Round(value, digits, MidpointRounding.AwayFromZero));
        }

        protected float RoundValue(float value, int digits)
        {
            // The float is widened to double before rounding, so rounding applies to the widened
            // value, which can differ slightly from the decimal that was written.
            return Convert.ToSingle(Math.Round(value, digits, MidpointRounding.AwayFromZero));
        }

        protected float RoundValue(double value)
        {
            return RoundValue(value, GetResultDigits());
        }

        protected float RoundValue(float value)
        {
            return RoundValue(value, GetResultDigits());
        }

        /// <summary>
        /// Starts from the global ResultDigits setting of the measure service. The root folder's
        /// ResultDigits replaces it when that has a value.
        /// </summary>
        protected int GetResultDigits()
        {
            var digits = ServiceManager.Instance.GetService<IMeasureService>().Settings.ResultDigits;

            if (RefItem.Root.Folder.ResultDigits != null)
            {
                digits = RefItem.Root.Folder.ResultDigits.Value;
            }

            return digits;
        }

        protected int GetResultDigits(OutputItem item)
        {
            // The default of 2 digits applies to a null item, an item with no unit, and any unit
            // other than cm, cms and cm2.
            var digits = 2;
            if (item == null) return digits;

            if (item.Unit != null)
            {
                // cm gives 3 digits, cms gives 4 and cm2 gives 5.
                switch (item.Unit.Value)
                {
                    case Unit.cm:
                        digits = 3;
                        break;
                    case Unit.cms:
                        digits = 4;
                        break;
                    case Unit.cm2:
                        digits = 5;
                        break;
                }
            }
            return digits;
        }

        /// <summary>
        /// Reruns only the processors against the current feature, without calling OnCalculate.
        /// </summary>
        public void ExecuteProcessors()
        {
            ExecuteProcessor(RefItem.Feature as MeasuredFeature);
        }

    }
}
