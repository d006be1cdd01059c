/*
 * String parameter adapter for the thermal index that shows display keys instead of raw values.
 * Both the value path and the meta path run each raw string through OutputLevelFunction.GetTIKey
 * before it reaches the target view model. Otherwise the meta handling repeats
 * StringParameterAdapter's checks.
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Functions;

    /// <summary>
    /// 热指数的适配器。 
    /// </summary>
    internal class ThermicIndexAdapter : StringParameterAdapter
    {
        /// <summary>
        /// 初始化ThermicIndexAdapter的新实例。
        /// </summary>
        /// <param name="parameterId">
        ///   参数id。
        /// </param>
        public ThermicIndexAdapter(RecordParams parameterId)
            : base(parameterId)
        {
        }

        /// <summary>
        ///  更新值。 
        /// </summary>
        /// <param name="sender">
        ///   发送源。
        /// </param>
        /// <param name="e">
        ///   参数。
        /// </param>
        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);
            ParameterBase parameter = Parameter;
            if (parameter != null)
            {
                // The mapped key is sent after the base handling, so it is the last value the
                // control receives from this call.
                TargetViewModel.UpdateValue(OutputLevelFunction.GetTIKey(parameter.GetAsString()), Index);
            }
        }

        /// <summary>
        /// 当Meta发生了变化。
        /// </summary>
        protected override void OnParamterMetaChanged()
        {
            // With no meta there is nothing to list, and the control keeps its current entries.
            if (Meta == null)
            {
                return;
            }

            var metaBase = Meta as EnumMeta;
            if (metaBase == null)
            {
                throw new InvalidOperationException(string.Format("StringParameterAdapter meta can only support EnumMeta."));
            }

            string[] values = UIParamMeta.GetParamValues(UIParamMeta, Parameter);
            ValuesCount = values.Length;
            // Same length as values, and position i holds the key for values[i], so index lookups
            // still line up.
            var uiValues = new string[ValuesCount];
            for (int i = 0; i < ValuesCount; i++)
            {
                uiValues[i] = OutputLevelFunction.GetTIKey(values[i]);
            }

            TargetViewModel.UpdateValues(uiValues);
        }
    }
}
