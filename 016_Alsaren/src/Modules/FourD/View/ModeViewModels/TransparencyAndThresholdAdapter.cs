/*
 * Points a float slider adapter at the parameter variant that matches the mode's render type, gray
 * map and 4D state. Update moves the subscriptions from the old mode to the new one. OnAdaptParam
 * maps the requested transparency or debone id to its variant and assigns Parameter. It re-runs
 * whenever the gray map, render type or FourD state changes, so the slider always edits the
 * variant that is currently in effect.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Infrastructure;
using Alsaren.Models.FourDMode;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    #region Transparency slider and threshold slider adapter
    /// <summary>
    /// Adaptor to parameter value that is target against transparency slider or debone slider
    /// </summary>
    class TransparencyAndThresholdAdapter : FloatParameterAdapter
    {
        /// <summary>
        /// Render grey map parameter
        /// </summary>
        StringParameter _renderParam;
        /// <summary>
        /// Render type parameter
        /// </summary>
        StringParameter _renderTypeParam;
        /// <summary>
        /// Current mode
        /// </summary>
        IMode _mode;
        /// <summary>
        /// Id of target parameter depends on Render type and Render grey map selection
        /// </summary>
        RecordParams _parameterId;
        /// <summary>
        /// Constructor
        /// </summary>
        public TransparencyAndThresholdAdapter(RecordParams parameterId) : base(parameterId)
        {
            // The requested id is kept unchanged and used as the key for choosing a variant each
            // time.
            _parameterId = parameterId;
        }
        /// <summary>
        /// Update adapter
        /// </summary>
        /// <param name="mode">Target mode</param>
        /// <param name="uiParamMeta">UI parameter meta for slider</param>
        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            // The slider meta is refreshed on every call, even when the mode is the same.
            UIParamMeta = uiParamMeta;
            // Subscriptions are rebuilt only when the mode instance changes. Calling again with
            // the same mode does not add handlers twice.
            if (_mode != mode)
            {
                // Handlers are detached from the previous mode before it is replaced, so they do
                // not keep firing for a mode that is no longer current.
                var threeD = _mode as IThreeD;
                if (threeD != null)
                {
                    threeD.FourDStateChanged -= OnAdaptParam;
                }

                _mode = mode;
                if (_renderParam != null)
                {
                    _renderParam.ValueChanged -= OnAdaptParam;
                    _renderParam = null;
                }
                if (_renderTypeParam != null)
                {
                    _renderTypeParam.ValueChanged -= OnAdaptParam;
                    _renderTypeParam = null;
                }
                if (_mode != null)
                {
                    threeD = _mode as IThreeD;
                    if (threeD != null)
                    {
                        threeD.FourDStateChanged += OnAdaptParam;
                    }
                    _renderParam = mode.Parameters.GetItem<StringParameter>(RecordParams.D3_RENDER_GRAY_MAP_NAME);
                    _renderTypeParam = mode.Parameters.GetItem<StringParameter>(RecordParams.D3_RENDER_TYPE_NAME);
                    _renderParam.ValueChanged += OnAdaptParam;
                    _renderTypeParam.ValueChanged += OnAdaptParam;
                    // Adapting at once makes Parameter valid as soon as a mode is set, without
                    // waiting for a change event.
                    OnAdaptParam(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// This formula below is used to decide what combination of grey map and render type is selected as well as parameter id 
        /// RecordParams.D3_SEG_COLOR_THRESHOLD_FACTOR shall not be used in this adapter in any case
        /// </summary>
        void OnAdaptParam(object sender, EventArgs e)
        {
            // The selected index of each string parameter is read directly as the enum value.
            var grayMap = (RenderGrayMapsEnum)_renderParam.Index;
            var renderType = (RenderTypeEnum)_renderTypeParam.Index;
            var newParameterId = _parameterId;
            var tissueMode = _mode as IThreeD;
            switch (_parameterId)
            {
                #region Transparency slider
                // Transparency: Gray with Kidney maps to MTS, and Gray in the FreeView state maps
                // to the 94 variant. GrayInv uses MTS_INV for Kidney and FACTOR_INV otherwise.
                // FreeView is checked only for Gray.
                case RecordParams.D3_TRANSPARENCY_FACTOR:
                    if (renderType == RenderTypeEnum.Gray)
                    {
                        if (grayMap == RenderGrayMapsEnum.Kidney)
                        {
                            newParameterId = RecordParams.D3_TRANSPARENCY_MTS;
                        }
                        else if (tissueMode != null && tissueMode.FourDState == ThreeDModeStates.FreeView)
                        {
                            newParameterId = RecordParams.D3_TRANSPARENCY_94;
                        }
                        else
                        {
                            newParameterId = RecordParams.D3_TRANSPARENCY_FACTOR;
                        }
                    }
                    else if (renderType == RenderTypeEnum.GrayInv)
                    {
                        if (grayMap == RenderGrayMapsEnum.Kidney)
                        {
                            newParameterId = RecordParams.D3_TRANSPARENCY_MTS_INV;
                        }
                        else
                        {
                            newParameterId = RecordParams.D3_TRANSPARENCY_FACTOR_INV;
                        }
                    }
                    else
                    {
                        // Render types other than Gray and GrayInv throw, and Parameter keeps its
                        // previous value.
                        throw new NotSupportedException(string.Format("Render type {0} not supported", renderType));
                    }
                    break;
                #endregion
                #region Debone slider
                // Debone threshold follows the same table: Kidney maps to MTS, Gray FreeView maps
                // to 92, GrayInv maps to the INV variants, and otherwise the base threshold is
                // used.
                case RecordParams.D3_SEG_COLOR_THRESHOLD:
                    if (renderType == RenderTypeEnum.Gray)
                    {
                        if (grayMap == RenderGrayMapsEnum.Kidney)
                        {
                            newParameterId = RecordParams.D3_SEG_COLOR_THRESHOLD_MTS;
                        }
                        else if (tissueMode != null && tissueMode.FourDState == ThreeDModeStates.FreeView)
                        {
                            newParameterId = RecordParams.D3_SEG_COLOR_THRESHOLD_92;
                        }
                        else
                        {
                            newParameterId = RecordParams.D3_SEG_COLOR_THRESHOLD;
                        }
                    }
                    else if (renderType == RenderTypeEnum.GrayInv)
                    {
                        if (grayMap == RenderGrayMapsEnum.Kidney)
                        {
                            newParameterId = RecordParams.D3_SEG_COLOR_THRESHOLD_MTS_INV;
                        }
                        else
                        {
                            newParameterId = RecordParams.D3_SEG_COLOR_THRESHOLD_INV;
                        }
                    }
                    else
                    {
                        throw new NotSupportedException(string.Format("Render type {0} not supported", renderType));
                    }
                 
                    break;
                #endregion
                // Any other requested id throws, including D3_SEG_COLOR_THRESHOLD_FACTOR.
                default:
                    throw new NotSupportedException(string.Format("No adapter defined for parameter {0}", _parameterId));
            }
            // The chosen id is looked up in the current mode's parameter set.
            Parameter = _mode.Parameters[newParameterId];
        }
    }
    #endregion
}
