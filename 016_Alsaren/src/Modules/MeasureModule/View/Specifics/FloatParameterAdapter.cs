/*
 * Adapter that, once a target view model is attached and the parameter's metadata changes,
 * requires range metadata and refreshes the target's value list with the parameter's display
 * strings.
 */
using System;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.MeasureModule.View.Specifics;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    class FloatParameterAdapter : ParameterAdapterBase
    {
        public FloatParameterAdapter(FloatParameter parameter, bool isCycle = true)
            : base(parameter,isCycle)
        {
            
        }

        protected override void OnParamterMetaChanged()
        {
            // The base constructor sets the parameter before any target exists, so this early
            // return is taken then; the list is first filled when TargetViewModel is assigned.
            if (TargetViewModel == null || Meta == null)
            {
                return;
            }
            var rangeMeta = Meta as IRangeMeta;
            if (rangeMeta == null)
            {
                throw new InvalidOperationException(string.Format("Can Update FloatParameterAdapter only from IRangeMeta."));
            }

            var displayStrings = UIParamMeta.GetParamValues(null, Parameter);

            TargetViewModel.UpdateValues(displayStrings);
        }
    }
}
