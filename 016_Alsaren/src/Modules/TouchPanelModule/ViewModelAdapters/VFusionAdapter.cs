namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Models.Base.Modes;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.Base.Parameters;

    /// <summary>
    /// VFusion的参数
    /// </summary>
    internal class VFusionAdapter : FloatParameterAdapter
    {
        /// <summary>
        /// VFusion 参数.
        /// </summary>
        private FloatParameter _vfusionParam;

        /// <summary>
        ///   模式。
        /// </summary>
        private IMode _mode;

        /// <summary>
        /// 初始化VFusionAdapter的新实例。
        /// </summary>
        /// <param name="parameterId">
        ///   parameterId。
        /// </param>
        public VFusionAdapter(RecordParams parameterId)
            : base(parameterId)
        {
        }

        /// <summary>
        /// 更新对应的Parameter
        /// </summary>
        /// <param name="mode">
        ///   模式。
        /// </param>
        /// <param name="uiParamMeta">
        ///   控件对应的Meta。
        /// </param>
        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            // The meta is always stored, even when the mode is unchanged, so OnVfusionChanged maps
            // the latest ParamId.
            UIParamMeta = uiParamMeta;
            if (_mode == mode)
            {
                return;
            }

            _mode = mode;

            // The handler is detached from the old mode's parameter before rebinding, so a stale
            // mode cannot switch Parameter.
            if (_vfusionParam != null)
            {
                _vfusionParam.ValueChanged -= OnVfusionChanged;
                _vfusionParam = null;
            }

            if (_mode != null)
            {
                // The mode is assumed to contain VFusion; the handler is attached without a null
                // check.
                _vfusionParam = mode.Parameters.GetItem<FloatParameter>(RecordParams.VFusion);
                _vfusionParam.ValueChanged += OnVfusionChanged;
                // Runs once immediately so Parameter is bound for the new mode.
                OnVfusionChanged(this, EventArgs.Empty);
            }
        }

        private void OnVfusionChanged(object sender, EventArgs e)
        {
            RecordParams paramId = VName.ToEnum(UIParamMeta.ParamId);
            // With VFusion active (index above 0), each frequency control is redirected to its
            // harmony-ratio parameter; the other controls the B page gives this adapter (focus, focus
            // width, persistence, line density) keep their own. At index 0 the original parameter
            // is used.
            if (_vfusionParam.Index > 0)
            {
                switch (paramId)
                {
                    case RecordParams.SCFrequency:
                        paramId = RecordParams.SCHarmonyRatio;
                        break;
                    case RecordParams.CFFrequency:
                        paramId = RecordParams.CFHarmonyRatio;
                        break;
                    case RecordParams.BHEFrequency:
                        paramId = RecordParams.BHEHarmonyRatio;
                        break;
                    case RecordParams.FHEFrequency:
                        paramId = RecordParams.FHEHarmonyRatio;
                        break;
                    default:
                        break;
                }
            }

            Parameter = _mode.Parameters[paramId];
        }
    }
}
