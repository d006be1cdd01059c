/*
 * Binds a checkbox view model to a BoolParameter. The constructor rejects any other parameter type
 * and loads the parameter's name and index, and each checked change afterwards writes 1 or 0 back
 * to the parameter's Index.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public class BoolItemVm : BoolViewModel
    {
        private readonly BoolParameter _parameter;

        public BoolItemVm(ParameterBase parameter) : base(parameter.Name)
        {
            _parameter = parameter as BoolParameter;
            if (_parameter == null)
            {
                throw new ArgumentException("Wrong parameter type.");
            }
            Initialize();
        }

        private void Initialize()
        {
            UpdateValue(_parameter.Name, _parameter.Index);
        }

        protected override void OnIsCheckedChanged()
        {
            base.OnIsCheckedChanged();
            _parameter.Index = IsChecked ? 1 : 0;
        }
    }
}
