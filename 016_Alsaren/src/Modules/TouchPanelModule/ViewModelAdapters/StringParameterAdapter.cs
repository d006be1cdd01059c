/*
 * Binds a control to a string-valued parameter whose choices come from an enumeration meta. Update
 * checks that the mode actually holds a StringParameter for the meta's ParamId before handing on
 * to the base class. Each meta change sends the list of allowed values to the target view model
 * and records their count.
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.Base.Parameters;

    /// <summary>
    /// 字符串参数的适配器。
    /// </summary>
    public class StringParameterAdapter : ParameterAdapterBase
    {
        /// <summary>
        ///   构造函数。
        /// </summary>
        /// <param name="parameterId">
        ///   参数id。
        /// </param>
        public StringParameterAdapter(RecordParams parameterId)
            : base(parameterId)
        {
        }

        /// <summary>
        /// 依照模式和UIParamMeta的设置更新控件的值。 
        /// </summary>
        /// <param name="mode">
        /// 模式。
        /// </param>
        /// <param name="uiParamMeta">
        /// 新Meta。
        /// </param>
        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            if (mode != null)
            {
                // With a null mode the type check is skipped and the base update still runs.
                if (!(mode.Parameters.GetItem(VName.ToEnum(uiParamMeta.ParamId)) is StringParameter))
                {
                    throw new InvalidOperationException(string.Format("Can Update StringParameterAdapter only from StringParameter."));
                }
            }

            base.Update(mode, uiParamMeta);
        }

        /// <summary>
        ///   当Meta发生了变化。
        /// </summary>
        protected override void OnParamterMetaChanged()
        {
            // With no meta there is nothing to list, and the control keeps its current values.
            if (Meta == null)
            {
                return;
            }

            var metaBase = Meta as EnumMeta;
            if (metaBase == null)
            {
                throw new InvalidOperationException(string.Format("StringParameterAdapter meta can only support EnumMeta."));
            }

            // ValuesCount must match the list sent to the control so index-based updates stay in
            // range.
            string[] values = UIParamMeta.GetParamValues(UIParamMeta, Parameter);
            ValuesCount = values.Length;
            TargetViewModel.UpdateValues(values);
        }
    }
}
