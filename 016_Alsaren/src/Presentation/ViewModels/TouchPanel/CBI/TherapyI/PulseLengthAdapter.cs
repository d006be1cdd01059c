/*
 * Shows the pulse-length parameter as a number of cycles, derived from it and the fire-frequency
 * parameter, instead of as its raw value. Update moves a second ValueChanged subscription onto the
 * CB_TherapyIFireFreq parameter of the bound mode, so the display is recomputed when either value
 * changes.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI.TherapyI
{
    public class PulseLengthAdapter : FloatParameterAdapter
    {
        public PulseLengthAdapter(RecordParams parameterId)
            : base(parameterId)
        {
        }

        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            // Unhooks from the frequency parameter of the mode bound before base.Update, then
            // hooks onto the one bound after it, so the handler stays attached once per update.
            if (Mode != null)
            {
                var liveTherapyIFireFreqParam = Mode.Parameters.TryGetItem(RecordParams.CB_TherapyIFireFreq);
                if (liveTherapyIFireFreqParam != null)
                {
                    liveTherapyIFireFreqParam.ValueChanged -= OnParamterValueChanged;
                }
            }
           
            base.Update(mode, uiParamMeta);
            if (Mode != null)
            {
                var liveTherapyIFireFreqParam = Mode.Parameters.TryGetItem(RecordParams.CB_TherapyIFireFreq);
                if (liveTherapyIFireFreqParam != null)
                {
                    liveTherapyIFireFreqParam.ValueChanged += OnParamterValueChanged;
                }
            }
        }

        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            if (Parameter != null)
            {
                var freq = Mode.Parameters.GetItem<FloatParameter>(RecordParams.CB_TherapyIFireFreq);
                // The shared handler recomputes the display from both current values, whichever
                // parameter raised the change.
                var displayValue = GetDisplayValue(freq.Value, ((FloatParameter)Parameter).Value);
                TargetViewModel.UpdateValue(displayValue, Index);
            }
        }


        #region Private Methods
        /// <summary>
        /// Rounds 4 × length × frequency / 1540 to a whole number, halves it and formats it with
        /// one decimal, so the result moves in steps of 0.5. For example, length 1 and frequency
        /// 500 give 1.2987, which rounds to 1 and shows "0.5 cycle"; exactly 2.5 rounds away from
        /// zero to 3 and shows "1.5 cycle".
        /// </summary>
        private string GetDisplayValue(float freqValue, float pulseLength)
        {
            var cycle = Math.Round((4* pulseLength * freqValue ) / (1540), MidpointRounding.AwayFromZero);
            return (cycle/2).ToString("F1") + " cycle";
        }
        #endregion
    }
}
