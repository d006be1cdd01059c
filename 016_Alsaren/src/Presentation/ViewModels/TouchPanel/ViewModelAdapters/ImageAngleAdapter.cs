/*
 * A touch-panel adapter that shows the TView elevation angle in whole degrees on an
 * UpDownViewModel. Update tracks the mode's live visual and its TViewFunction. It moves its event
 * handlers whenever either object changes and then forces an immediate refresh. Every refresh path
 * ends in OnParamterValueChanged, which reads the elevation in radians from the mode record,
 * converts it to degrees and applies probe-specific display adjustments.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.TView;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using System;
namespace Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters
{
    class ImageAngleAdapter : FloatParameterAdapter
    {
        TViewFunction _tviewFunction;
        ILiveVisual _visual;
        /// <summary>
        /// Read once at construction. A later change in tend mode is not picked up by this
        /// instance.
        /// </summary>
        readonly bool _isTendRunMode;
        public ImageAngleAdapter(RecordParams paramId)
            : base(paramId)
        {
            ITendManager tendmanager = ServiceManager.Instance.GetService<ITendManager>();
            this._isTendRunMode = tendmanager != null && tendmanager.IsTendMode;
        }
        /// <summary>
        /// Only the TView function and visual are rewired. Events on unchanged objects stay
        /// subscribed once.
        /// </summary>
        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            base.Update(mode, uiParamMeta);
            TViewFunction tViewFunction = null;
            ILiveVisual visual = null;
            if (mode != null)
            {
                visual = this.Mode.Visual as ILiveVisual;
                if (visual != null)
                {
                    tViewFunction = this.Mode.Visual.SupportedFunctions.TryGetItem("TViewFunction") as TViewFunction;
                }
            }

            // Unsubscribes from the old function before switching, so handlers do not pile up on
            // objects that are no longer current.
            if (tViewFunction != _tviewFunction)
            {
                if (_tviewFunction != null)
                {
                    _tviewFunction.TViewStateChanged -= OnTViewStateChanged;
                }
                _tviewFunction = tViewFunction;
                if (_tviewFunction != null)
                {
                    _tviewFunction.TViewStateChanged += OnTViewStateChanged;
                    // The refresh is raised as a Tissue event so that the mode-type filter lets it
                    // through.
                    OnTViewStateChanged(this, new TViewStateChangeEventArgs(ModeTypeEnum.Tissue));
                }
            }

            if (_visual != visual)
            {
                if (_visual != null)
                {
                    _visual.StateChanged -= OnVisualStateChanged;
                }
                _visual = visual;
                if (_visual != null)
                {
                    _visual.StateChanged += OnVisualStateChanged;
                    OnVisualStateChanged(this, EventArgs.Empty);
                }
            }
        }
        void OnVisualStateChanged(object sender, EventArgs e)
        {
            // A visual state change is passed on as a Tissue event, so it always reaches the angle
            // refresh.
            OnParamterValueChanged(this, new TViewStateChangeEventArgs(ModeTypeEnum.Tissue));
        }

        void OnTViewStateChanged(object sender, TViewStateChangeEventArgs e)
        {
            OnParamterValueChanged(this, e);
        }

        protected override void OnParamterValueChanged(object sender, System.EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);
            TViewStateChangeEventArgs args = e as TViewStateChangeEventArgs;
            // TView events for other mode types are ignored. Plain EventArgs, as opposed to TView
            // args, always pass.
            if (args != null && args.ModeType != ModeTypeEnum.Tissue) return;
            try
            {
                var upDownViewModel = TargetViewModel as UpDownViewModel;
                // Any exception in this block, including a failed cast of the mode to IDMMode, is
                // caught and logged instead of propagating.
                if (upDownViewModel != null && this.Mode != null && this.Mode.Visual != null && ((IDMMode)this.Mode).ModeRecord != null && _tviewFunction != null)
                {
                    bool tissueTViewOn = _tviewFunction.TissueTViewOn;
                    double value = Convert.ToDouble(((IDMMode)this.Mode).ModeRecord.GetParameter<double>(RecordParams.TVIEW_ELEVATION_Direction, 0.0d));
                    bool compute490degreeIDE = _isTendRunMode && (this.Mode.Visual.Probe != null && this.Mode.Visual.Probe.Name.Contains("4-9E"));
                    // Radians are converted to degrees and truncated toward zero. For example,
                    // 2.72 rad gives 155.8°, which displays as 155.
                    int angleValue = (int)(value * 180 / (Math.PI));
                    // Angles of zero or below are never written by this method.
                    if (angleValue > 0)
                    {
                        if (tissueTViewOn)
                        {
                            // In tend mode, with a probe whose name contains "4-9E" and tissue
                            // TView on, 179 is raised to 180. Other angles are shown as computed.
                            if (compute490degreeIDE && angleValue >= 179)
                            {
                                  angleValue = 180;
                            }
                            upDownViewModel.DisplayValue = string.Format("{0} °", angleValue); 
                        }
                        else
                        {
                           
                            // With tissue TView off, this method sets the display only for the
                            // 156-to-160 case of that probe. Any other angle leaves DisplayValue
                            // untouched here.
                            if (compute490degreeIDE && angleValue == 156)
                            {
                                angleValue = 160;
                                upDownViewModel.DisplayValue = string.Format("{0} °", angleValue); 
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The display keeps whatever value it had.
                Logger.WriteLineError("Failed to get ImageAngle of TView. ex:{0}", ex.Message);
            }
        }
    }
}
