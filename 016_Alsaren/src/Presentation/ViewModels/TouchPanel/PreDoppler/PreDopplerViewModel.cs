/*
 * Drives the pre-Doppler (PW) touch-panel mode from the state of the live visual's pre-Doppler
 * function. The constructor subscribes to the function's StateChanged and runs the handler once to
 * match the current state. Each state change re-initializes the view model and sets IsActive and
 * IsVisible from InPre. Initialize binds the base to the function's Doppler mode while in pre
 * mode, and to no mode otherwise. It then refreshes control state, which hides the sample-volume
 * control when no probe is active or when the Doppler mode is CWD. The only bottom key is
 * SampleVolume, placed in the last of six slots.
 */
using Alsaren.Models.Base.Functions;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.ViewModels.TouchPanel.PreDoppler
{
    public class PreDopplerViewModel : ModeViewModelBase
    {
        private IPreDopplerFunction _preDopplerFunction;
        private ILiveVisual _liveVisual;

        public PreDopplerViewModel(ModesContainer rootViewModel) : base(rootViewModel, "PreDoppler")
        {
            Description = "PW";
            _liveVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual;
            _preDopplerFunction = (IPreDopplerFunction)_liveVisual.SupportedFunctions["PreDopplerFunction"];
            _preDopplerFunction.StateChanged += OnFunctionStateChanged;
            IsEnabled = true;
            // Runs the handler once by hand so the initial visibility matches the function's state
            // before any event fires.
            OnFunctionStateChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Both controls use PreDopplerParamAdapter, so their value changes are written to the
        /// active MD line's sample volume data.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            var paras = new List<NamedViewModelBase>();

            paras.Add(new UpDownViewModel("SampleVolume") { Adapter = new PreDopplerParamAdapter(RecordParams.SampleVolume) });

            paras.Add(new UpDownViewModel("AngleCorrect") { Adapter = new PreDopplerParamAdapter(RecordParams.AngleCorrect) });
            return paras;
        }

        /// <summary>
        /// The mode argument is ignored; which mode gets bound depends only on whether the function
        /// is in pre mode.
        /// </summary>
        public override void Initialize(IMode mode)
        {
            if (!_preDopplerFunction.InPre)
            {
                base.Initialize(null);
            }
            else
            {
                base.Initialize(_preDopplerFunction.Doppler);
                IsEnabled = true;
            }

            UpdateControlState();
        }

        /// <summary>
        /// Left empty, so mode visibility changes start nothing here; visibility comes from
        /// OnFunctionStateChanged instead.
        /// </summary>
        protected override void OnModeVisibleChanged(object sender, System.EventArgs e)
        {
        }

        void OnFunctionStateChanged(object sender, System.EventArgs e)
        {
            // Initialize must run before the flags are set, because it rebinds the mode based on
            // the current InPre value.
            Initialize(null);
            IsActive = IsVisible = _preDopplerFunction.InPre;
        }

        public UpDownViewModel SampleVolume
        {
            // Throws if PreLoadParameters has not filled Paras, since the cast and the key lookup
            // expect the SampleVolume entry.
            get { return (UpDownViewModel)Paras["SampleVolume"]; }
        }
        public override void UpdateBottomKeys()
        {
            BottomKeys.Clear();
            var list = new List<NamedViewModelBase>();

            // Six slots are created; the null entries leave those bottom-key positions empty.
            for (int i = 0; i < 6; i++)
            {
                list.Add(null);
            }

            list[5] = SampleVolume;

            BottomKeys.AddRange(list);
        }

        public override void UpdateControlState()
        {
            base.UpdateControlState();

            // Skipped when no Doppler mode is bound, for example when the function is not in pre
            // mode.
            if (Mode != null && SampleVolume != null && _preDopplerFunction != null)
            {
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                var isProbeConnected = probeManager.ActiveVisualProbe != null;
                // CW Doppler has no sample gate here, so the sample-volume control is hidden in
                // that mode.
                var isCWDMode = isProbeConnected
                                && _preDopplerFunction.Doppler != null
                                && _preDopplerFunction.Doppler.Name == N.CWD;
                SampleVolume.IsVisible = isProbeConnected && !isCWDMode;
            }
        }
    }
}
