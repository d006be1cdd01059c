/*
 * Adapts the EnableDepthMappingInSrv record parameter to a bool view model whose visibility
 * follows the system setting EnableDepthMapping. The setting is looked up once in the constructor.
 * Visibility is re-evaluated when that setting changes, and after each Update once the base
 * adapter has bound the mode and meta.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    class EnableDepthMappingAdapter : BoolParameterAdapter
    {

        private readonly BoolParameter _allowEnableDepthMapping;
        public EnableDepthMappingAdapter()
            : base(RecordParams.EnableDepthMappingInSrv) 
        {
            var systemParameterManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemParameterManager != null)
            {
                // If the setting is missing or is not a BoolParameter, the field stays null and
                // the control stays hidden.
                _allowEnableDepthMapping = systemParameterManager.Parameters.TryGetItem("EnableDepthMapping") as BoolParameter;
                if (_allowEnableDepthMapping != null)
                {
                    _allowEnableDepthMapping.ValueChanged += OnAllowEnableDepthMappingChanged;
                }
            }
        }

        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            base.Update(mode, uiParamMeta);
            UpdateVisibility();
        }

        private void OnAllowEnableDepthMappingChanged(object sender, EventArgs e)
        {
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            if (TargetViewModel != null)
            {
                // Visible only when the bound parameter is a BoolParameter and the system setting
                // exists and is true.
                TargetViewModel.IsVisible = Parameter is BoolParameter
                    && _allowEnableDepthMapping != null
                    && _allowEnableDepthMapping.Value;
            }
        }
    }
}
