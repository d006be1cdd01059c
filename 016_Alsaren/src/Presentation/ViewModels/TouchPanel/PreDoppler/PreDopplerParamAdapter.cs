/*
 * Connects the pre-Doppler touch-panel controls to the sample volume of the active MD line on the
 * live visual. When the bound parameter changes, the base adapter handles it first. Then a
 * SampleVolume value goes to the ROI size and an AngleCorrect value goes to the angle. The live
 * visual is captured once, at construction, so the probe manager and its scan image must already
 * exist by then.
 */
using Alsaren.Models.Base.Functions;
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Adorners.RoiLayers;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

namespace Alsaren.Presentation.ViewModels.TouchPanel.PreDoppler
{
    public class PreDopplerParamAdapter : ParameterAdapterBase
    {
        private readonly RecordParams _paramId;
        private IPreDopplerFunction _preDopplerFunction;
        private ILiveVisual _liveVisual;

        public PreDopplerParamAdapter(RecordParams paramId) : base(paramId)
        {
            _paramId = paramId;
            // Caches the live visual; later MD line lookups always go through this visual captured
            // at construction.
            _liveVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual;
            _preDopplerFunction = (IPreDopplerFunction)_liveVisual.SupportedFunctions["PreDopplerFunction"];
        }

        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);

            // The MD line layer is looked up again on each change, so the line that is active at
            // that moment receives the value.
            var mdLine = ((MdLineLayer)_liveVisual.SupportedFunctions["MdLineLayer"]).ActiveMdLine;

            if (Parameter != null && mdLine != null)
            {
                // Only the two parameters listed here have an effect; any other parameter falls
                // through and nothing happens.
                switch (Parameter.NameId())
                {
                    case RecordParams.SampleVolume:
                        mdLine.SampleVolumeData.RoiSize = ((FloatParameter)Parameter).Value;
                        break;
                    case RecordParams.AngleCorrect:
                       mdLine.SampleVolumeData.Angle = ((FloatParameter)Parameter).Value;
                        break;
                }
            }
        }
    }
}
