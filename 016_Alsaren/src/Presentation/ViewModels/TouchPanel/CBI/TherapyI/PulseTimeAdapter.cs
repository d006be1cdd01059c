/*
 * Shows a float parameter as its ratio to the CB_TherapyIPulseRepetitionTime parameter, followed
 * by the unit from UIParamMeta. Update moves a ValueChanged subscription onto the repetition-time
 * parameter of the bound mode, so the ratio is recomputed when that parameter changes as well as
 * when the adapter's own parameter does.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI.TherapyI
{
    class PulseTimeAdapter : FloatParameterAdapter
    {
        public PulseTimeAdapter(RecordParams parameterId)
            : base(parameterId)
        {
        }

        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            // Detaches from the previously bound mode's parameter before base.Update and attaches
            // to the new mode's parameter afterwards, keeping a single subscription.
            if (Mode != null)
            {
                var liveTherapyIPulseTimeParam = Mode.Parameters.TryGetItem(RecordParams.CB_TherapyIPulseRepetitionTime);
                if (liveTherapyIPulseTimeParam != null)
                {
                    liveTherapyIPulseTimeParam.ValueChanged -= OnParamterValueChanged;
                }
            }

            base.Update(mode, uiParamMeta);
            if (Mode != null)
            {
                var liveTherapyIPulseTimeParam = Mode.Parameters.TryGetItem(RecordParams.CB_TherapyIPulseRepetitionTime);
                if (liveTherapyIPulseTimeParam != null)
                {
                    liveTherapyIPulseTimeParam.ValueChanged += OnParamterValueChanged;
                }
            }
        }

        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            if (Parameter != null)
            {
                var liveTherapyIPulseLength = Mode.Parameters.GetItem<FloatParameter>(RecordParams.CB_TherapyIPulseRepetitionTime);
                // For example, a value of 0.5 over a repetition time of 2 gives "0.25" plus the
                // unit. The division is done in float, so a repetition time of 0 yields an
                // infinite or NaN value rather than an exception.
                var displayValue = ((((FloatParameter)Parameter).Value) / (liveTherapyIPulseLength.Value)).ToString("F2") + UIParamMeta.Unit;
                TargetViewModel.UpdateValue(displayValue, Index);
            }
        }
    }
}
