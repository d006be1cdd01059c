/*
 * Binds a choice list view model to a settings parameter: on construction it fills the display
 * values from the parameter's metadata and takes the current text and index. Afterwards each index
 * change is written back to the parameter. EfwChoiceItemVm changes the display text of one entry
 * before the list is stored.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using System.Globalization;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public class ChoiceItemVm : ChoicesViewModel
    {
        protected ParameterBase _parameter;

        public ChoiceItemVm(ParameterBase parameter)
            : base(parameter.Name, false)
        {
            _parameter = parameter;
            Initialize();
        }

        protected virtual void Initialize()
        {
            // Enum metadata supplies the display strings directly, and range metadata has each
            // value formatted with the current UI culture; with neither, the value list is left as
            // it was.
            var enumMeta = _parameter.Meta as EnumMeta;
            if (enumMeta != null)
            {
                UpdateValues(enumMeta.Values);
            }
            else
            {
                IList<string> displayValues = new List<string>();
                var measureMeta = _parameter.Meta as IRangeMeta;
                if (measureMeta != null)
                {
                    foreach (var value in measureMeta.Values)
                    {
                        displayValues.Add(value.ToString(CultureInfo.CurrentUICulture));
                    }
                    UpdateValues(displayValues.ToArray());
                }
            }
            UpdateValue(_parameter.GetAsString(), _parameter.Index);
        }
        protected override void OnIndexChanged()
        {
            base.OnIndexChanged();
            _parameter.Index = this.Index;
        }
    }

    public class EfwChoiceItemVm : ChoiceItemVm
    {
        public EfwChoiceItemVm(ParameterBase parameter)
            : base(parameter)
        {

        }

        /// <summary>
        /// Because UpdateValues is virtual, this override also runs from ChoiceItemVm's Initialize
        /// during construction.
        /// </summary>
        public override void UpdateValues(params string[] displayValues)
        {
            // Null, empty and single-entry lists are dropped without calling the base, so the
            // shown values stay as they were; only the exact entry Osaka-U has its hyphen turned
            // into a space.
            if (displayValues != null && displayValues.Length > 1)
            {
                base.UpdateValues(
                    displayValues.Select(displayValue =>
                         "Osaka-U" == displayValue ? displayValue.Replace("-", " ") : displayValue).ToArray());
            }
        }
    }
}
