/*
 * Shows the auto-frequency toggle only when the current mode has an OptimizeAutoFrequency bool
 * parameter and the system setting for the adapter's mode type is on. The constructor picks that
 * setting once. Update attaches or detaches a handler on the setting as the mode gains or loses
 * the parameter.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class AutoFrequencyAdapter : BoolParameterAdapter
    {
        public AutoFrequencyAdapter(RecordParams parameterId, ModeTypeEnum modeType) : base(parameterId)
        {
            _modeType = modeType;

            var service = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // Only Tissue, Flow and Doppler map to a setting; for other mode types _autoFrequency
            // stays null.
            switch (_modeType)
            {
                case ModeTypeEnum.Tissue:
                    _autoFrequency = service.Parameters["AutoFrequencyOnTissue"];
                    break;
                case ModeTypeEnum.Flow:
                    _autoFrequency = service.Parameters["AutoFrequencyOnFlow"];
                    break;
                case ModeTypeEnum.Doppler:
                    _autoFrequency = service.Parameters["AutoFrequencyOnDoppler"];
                    break;
            }
        }

        public override void Update(IMode mode, Models.Base.ParamMetas.UIParamMeta uiParamMeta)
        {
            if (mode != null)
            {
                // Looks up OptimizeAutoFrequency in the mode, whatever parameterId was passed to
                // the constructor.
                var paraValue = mode.Parameters.TryGetItem(RecordParams.OptimizeAutoFrequency);

                var value = paraValue as Models.Base.Parameters.BoolParameter;
                if (value == null)
                {
                    // A null Parameter is taken as the sign that the setting handler is not
                    // attached, so detaching here and attaching below keep at most one
                    // subscription.
                    if (Parameter != null)
                    {
                        _autoFrequency.ValueChanged -= OnUpdateState;
                        Parameter = null;
                    }
                    TargetViewModel.IsVisible = false;
                    return;
                }
                if (Parameter == null)
                {
                    _autoFrequency.ValueChanged += OnUpdateState;
                }
            }
           
            // A null mode skips the checks and goes straight to the base update and a visibility
            // refresh.
            base.Update(mode, uiParamMeta);

            OnUpdateState(this, EventArgs.Empty);
        }

        private void OnUpdateState(object sender, EventArgs e)
        {
            var util = ((BoolParameter)_autoFrequency).Value;
            // Both conditions are needed; with the setting on but no bound BoolParameter, the
            // control stays hidden.
            TargetViewModel.IsVisible = (Parameter is BoolParameter) && util;
        }

        
        private readonly ModeTypeEnum _modeType;
        private ParameterBase _autoFrequency;
    }
}
