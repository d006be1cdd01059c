/*
 * Keeps the system audio volume in step with a float touch-panel parameter whenever that
 * parameter's value changes.
 */
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.TouchPanelModule.AudioAdujst;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    class AudioVolumeAdapter : FloatParameterAdapter
    {
        public AudioVolumeAdapter(RecordParams parameterId)
            : base(parameterId)
        {
            
        }
        protected override void OnParamterValueChanged(object sender, System.EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);
            if (Parameter != null)
            {
                SetVolumeToSystem();
            }
        }

        /// <summary>
        /// Scales the value by the largest allowed value in the ArrayMeta and passes the result to
        /// AudioDeviceAdjuster. For example, allowed values up to 10 with the parameter at 5 give
        /// 0.5. A parameter that isn't a FloatParameter, or a meta that isn't an ArrayMeta, leaves
        /// the volume unchanged.
        /// </summary>
        private  void SetVolumeToSystem()
        {
            var parameter = Parameter as FloatParameter;
            if (parameter != null)
            {
                var meta = Meta as ArrayMeta;
                if (meta != null)
                {
                    var metaValues = meta.Values;
                    var max = metaValues.Max();
                    var volume = parameter.Value / max;
                    AudioDeviceAdjuster.Instance.SetVolume(volume);
                }
                
            }
        }

    }
}
