/*
 * A touch-panel adapter for the transmit-frequency parameter that can append a frequency range
 * such as "(2.0M - 5.0M)" to the view model's description. A system setting turns the range on or
 * off, and this adapter listens to that setting's ValueChanged event. The range is rebuilt after
 * each Update and after each change to the setting. The range ends come from the first and last
 * entries of a parameter's value list.
 */
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Services.SystemServices;
namespace Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters
{
    public class FrequencyAdapter : FloatParameterAdapter
    {
        private readonly string _rangeFormat;
        /// <summary>
        /// Stays null when there is no system setting manager or no boolean setting under that key.
        /// ShowFrequencyRange then reads false.
        /// </summary>
        private readonly BoolParameter _showFrequencyRangeParam = null;
        private const string DefaultFormat = "({0}M - {1}M)";

        private bool ShowFrequencyRange
        {
            get
            {
                return _showFrequencyRangeParam != null && _showFrequencyRangeParam.Value;
            }
        }

        public FrequencyAdapter()
            : base(RecordParams.TX_FREQUENCY)
        {
            ISystemSettingManager systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSettingManager != null)
            {
                _showFrequencyRangeParam = systemSettingManager.Parameters.TryGetItem("IsShowFrequencyRange") as BoolParameter;
                if (_showFrequencyRangeParam != null)
                {
                    _showFrequencyRangeParam.ValueChanged += OnShowFrequencyRangeChanged;
                }
            }
            // The format is loaded once from resources and falls back to DefaultFormat when no
            // entry is found.
            _rangeFormat = ResourceManager.GetValue("Functions", "FrequencyRangeFormat", DefaultFormat);

        }

        private void OnShowFrequencyRangeChanged(object sender, System.EventArgs e)
        {
            this.UpdateFrequencyRange();
        }

        public override void Update(IMode mode, UIParamMeta uiParamMeta)
        {
            base.Update(mode, uiParamMeta);
            UpdateFrequencyRange();
        }

        /// <summary>
        /// Always writes AdditionalDescription when a target view model exists. When the range is
        /// off or no values are found, it writes an empty string, so stale range text is cleared.
        /// </summary>
        private void UpdateFrequencyRange()
        {
            if (this.TargetViewModel != null)
            {
                string rangeDescription = string.Empty;
                if (ShowFrequencyRange && this.Parameter != null && this.UIParamMeta != null)
                {
                    // The ordering flag always comes from this adapter's own meta, even when the
                    // values are later taken from the info parameter's meta.
                    bool reverseOrder = UIParamMeta.ReverseOrder;
                    UIParamMeta paramMeta = null;
                    ParameterBase parameter = null;
                    string[] values = null;
                    // The info parameter's value list is tried first, looked up by matching its
                    // name against ParamId in the mode's UI metas.
                    if (this.InfoParameter != null && this.Mode != null)
                    {
                        parameter = this.InfoParameter;
                        // The mode meta may have no entry for the info parameter's
                        // name.
                        paramMeta = this.Mode.Meta.UiParamMetas.FirstOrDefault(match => match.ParamId == parameter.Name);
                        if (paramMeta != null)
                        {
                            values = UIParamMeta.GetParamValues(paramMeta, parameter);
                        }
                    }
                    // Falls back to this adapter's own parameter and meta when the info parameter
                    // gives no values.
                    if (values == null || values.Length ==0)
                    {
                        paramMeta = this.UIParamMeta;
                        parameter = this.Parameter;
                        values = UIParamMeta.GetParamValues(paramMeta, parameter);
                    }
                    if (values.Length != 0)
                    {
                        // The last entry is treated as the maximum. With reverseOrder and values
                        // ["5.0","3.5","2.0"], the swap gives min "2.0" and max "5.0".
                        string max = values[values.Length - 1];
                        string min = values[0];
                        if (reverseOrder)
                        {
                            string tmp = max;
                            max = min;
                            min = tmp;
                        }

                        // A resource format that string.Format rejects falls back to
                        // DefaultFormat, so the description is still produced.
                        try
                        {
                            rangeDescription = string.Format(_rangeFormat, min, max);
                        }
                        catch (System.Exception)
                        {
                            rangeDescription = string.Format(DefaultFormat, min, max);
                        }
                    }
                }
                this.TargetViewModel.AdditionalDescription = rangeDescription;
            }
        }

    }
}
