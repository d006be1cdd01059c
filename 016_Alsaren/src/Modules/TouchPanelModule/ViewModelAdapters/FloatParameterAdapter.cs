/*
 * Binds a float parameter with range metadata to a touch-panel control. It pushes the list of
 * values from UIParamMeta.GetParamValues and records how many there are, so the base class can
 * wrap cyclic indices.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// For TGC touch panel. Used to update TGC info
    /// </summary>
    public class FloatParameterAdapter : ParameterAdapterBase
    {
        public FloatParameterAdapter(RecordParams parameterId) : base(parameterId)
        {
        }

        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            if (null != mode)
            {
                // The parameter is looked up with GetItem and checked before the base class binds
                // it, so a non-float parameter throws here. A null mode skips the check.
                var pb = mode.Parameters.GetItem(VName.ToEnum(uiParamMeta.ParamId));
                if (!(pb is FloatParameter))
                    throw new InvalidOperationException(string.Format("Can Update FloatParameterAdapter only from FloatParameter."));
            }
            base.Update(mode, uiParamMeta);
        }

        protected override void OnParamterMetaChanged()
        {
            if (Meta == null) return;
            var _fiMetaFreq = Meta as IRangeMeta;

            if (_fiMetaFreq == null)
                throw new InvalidOperationException(string.Format("Can Update FloatParameterAdapter only from IRangeMeta."));

            // Runs from the base Parameter setter after the new parameter has been stored, so
            // Parameter already refers to it here.
            var freq = UIParamMeta.GetParamValues(UIParamMeta, Parameter);
            ValuesCount = freq.Length;
            TargetViewModel.UpdateValues(freq);
        }
    }
}
