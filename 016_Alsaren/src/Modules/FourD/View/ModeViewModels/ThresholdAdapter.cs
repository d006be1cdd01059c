/*
 * Delays a forced CaoPan recalculation until a transparency or threshold slider has been changed.
 * Each value change is first applied by the base adapter. Then a delayed action is scheduled, with
 * the delay read from the FourDModes resource THSliderReleaseDelayInMs (150 ms if not set). When
 * it fires, the active visual gets CAO_PAN_FORCE.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules;
using Alsaren.Modules.RenderModule.View.Containers.MainMonitor;
using System.Windows.Threading;
using Alsaren.Models.FourDMode;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    #region Transparency slider and threshold slider adapter

    class ThresholdAdapter : TransparencyAndThresholdAdapter
    {
        DelayAction _delayAction;
        IProbeManager _probeManager;
        public ThresholdAdapter(RecordParams parameterId) : base(parameterId) 
        {
            _probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            int releaseDelayInMs = ResourceManager.GetValue("FourDModes", "THSliderReleaseDelayInMs", 150);
            _delayAction = new DelayAction(releaseDelayInMs, DispatcherPriority.Background, OnTimeout);
        }

        private void OnTimeout()
        {
            //Do Caopan calculate if 3D image is available
            IVisual visual = _probeManager.ScanImage.ActiveVisual;
            // With no active visual nothing is forced and the timeout does nothing.
            if (visual != null)
            {
                visual.SetParameter(RecordParams.CAO_PAN_FORCE, true);
            }
        }

        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);
            // The delay is scheduled only after the base class has handled the change, so the
            // later recalculation sees the new value.
            _delayAction.BeginInvoke();
        }
    }

    #endregion
}
