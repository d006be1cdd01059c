/*
 * Holds a named group of setting view models for display, with an optional border, and itself acts
 * as a setting item. Register and Unregister pass through to every parameter that also implements
 * ISettingItemVm and skip the rest.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public class GroupVm : ViewModel, ISettingItemVm
    {
        public bool ShowBorder { get; private set; }

        public IList<NamedViewModelBase> Parameters { get; private set; }

        public GroupVm(string name, bool showBorder = true)
        {
            Description = name;
            ShowBorder = showBorder;
            // The list starts empty; callers add parameters after construction.
            Parameters = new List<NamedViewModelBase>();
        }

        public void Register()
        {
            foreach (var viewModel in Parameters)
            {
                var vm = viewModel as ISettingItemVm;
                if (vm != null)
                {
                    vm.Register();
                }
            }
        }

        public void Unregister()
        {
            foreach (var viewModel in Parameters)
            {
                var vm = viewModel as ISettingItemVm;
                if (vm != null)
                {
                    vm.Unregister();
                }
            }
        }
    }
}
