/*
 * Adapts a boolean parameter to a touch-panel view model. When the parameter's meta changes, the
 * list of values to display is rebuilt from the UI meta and pushed to the target view model. The
 * inverting subclass flips the selected index in both directions, so a stored 0 shows as 1 and a
 * selection of 1 writes 0 to the base adapter.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using ParamId = Alsaren.DataManager.Infrastructure.RecordParams;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    public class BoolParameterAdapter : ParameterAdapterBase
    {
        public BoolParameterAdapter(ParamId parameterId)
            : base(parameterId)
        {
        }

        /// <summary>
        /// Returns quietly while no meta is set, but throws if the meta is any type other than
        /// BoolMeta. ValuesCount is kept equal to the number of values sent to the view model.
        /// </summary>
        protected override void OnParamterMetaChanged()
        {
            if (Meta == null)
                return;
            var floatMeta = Meta as BoolMeta;
            if (floatMeta == null)
            {
                throw new InvalidOperationException(string.Format("Can Update BoolParameterAdapter only from BoolMeta."));
            }

            var values = UIParamMeta.GetParamValues(UIParamMeta, Parameter);
            ValuesCount = values.Length;
            TargetViewModel.UpdateValues(values);
        }
    }

    public class BoolParameterInvertAdapter : BoolParameterAdapter
    {
        /// <summary>
        /// Both the getter and the setter map 0 to 1 and every other value to 0. For example,
        /// writing 2 stores 0 in the base and then reads back as 1.
        /// </summary>
        public override int Index
        {
            get
            {
                // 的注意，此时的 Parameter 是取反的。
                return base.Index == 0 ? 1 : 0;
            }
            set
            {
                value = value == 0 ? 1 : 0;
                base.Index = value;
            }
        }

        public BoolParameterInvertAdapter(ParamId parameterId)
            : base(parameterId)
        {
        }
    }
}
