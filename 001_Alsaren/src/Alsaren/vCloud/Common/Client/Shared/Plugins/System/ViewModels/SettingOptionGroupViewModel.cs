/*
 * A tab page holding an ordered list of setting options. Options are appended through AddOption
 * and exposed in insertion order through SettingOptions. The base receives an empty string, so the
 * creator sets Description after construction.
 */
using System.Collections.Generic;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{

    public class SettingOptionGroupViewModel : TabItemViewModel
    {
        private readonly List<ISettingOptionViewModel> _options;

        public IReadOnlyList<ISettingOptionViewModel> SettingOptions
        {
            get { return _options; }
        }

        public SettingOptionGroupViewModel() : base(string.Empty)
        {
            _options = new List<ISettingOptionViewModel>();
        }

        public void AddOption(ISettingOptionViewModel optioin)
        {
            // There is no null or duplicate check, so the same option can appear twice.
            _options.Add(optioin);
        }
    }
}
