/*
 * Base for calculator processors. Each one is bound at construction to one output of its
 * calculator, named by the meta's RefOutputItem argument. Execute hands the feature to the
 * subclass's OnExecute and returns the values it produces. Register switches the subclass's hooks
 * on or off and calls OnRegister only when the state actually changes.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    /// <summary>
    /// 处理器的基类
    /// </summary>
    abstract class CalculatorProcessorBase : ICalculatorProcessor, INamedObject<string>
    {
        /// <summary>
        /// The processor's name comes from its meta; the calculator finds processors by this name,
        /// for example "ValueReferenceProcessor".
        /// </summary>
        public string Name { get { return Meta.Name; } }
        public OutputItem RefItem { get; private set; }
        public ICalculator Calculator { get; private set; }
        internal CalculatorProcessorMeta Meta { get; private set; }
        protected bool IsRegister { get; private set; }

        protected abstract IReadableDictionary<ValueBase> OnExecute(IMeasuredFeature feature);
        protected abstract void OnRegister(bool isRegister);

        #region ICalculatorProcessor

        public IReadableDictionary<ValueBase> Execute(IMeasuredFeature feature)
        {
            return OnExecute(feature);
        }

        #endregion ICalculatorProcessor

        protected CalculatorProcessorBase(CalculatorProcessorMeta meta, ICalculator calculator)
        {
            this.Meta = meta;
            this.Calculator = calculator;
            // The referenced output must already be in the calculator's active Outputs. If the
            // argument is missing or empty, or names an output that is not active, construction
            // fails with InvalidOperationException.
            var param = meta.Args.TryGetItem(MeasureParam.RefOutputItemKey);
            if (param != null && !string.IsNullOrEmpty(param.Value))
            {
                RefItem = calculator.Outputs.TryGetItem(param.Value);
            }

            if (RefItem == null)
            {
                throw new InvalidOperationException();
            }
        }

        public void Register(bool isRegister)
        {
            // OnRegister runs before the flag is updated, so while it runs IsRegister still holds
            // the previous state.
            if (IsRegister != isRegister)
            {
                this.OnRegister(isRegister);
                IsRegister = isRegister;
            }
        }
    }
}
