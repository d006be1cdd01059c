/*
 * Base for a setting category that holds a list of groups and forwards Register and Unregister to
 * each of them, giving derived categories the shared system setting manager.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.SystemServices;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public abstract class SettingCategoryVm : ActivableViewModel, ISettingItemVm
    {
        protected readonly ISystemSettingManager SystemSettingManager;

        public IList<GroupVm> Groups { get; private set; }

        protected SettingCategoryVm(ISystemSettingManager systemSettingManager)
        {
            SystemSettingManager = systemSettingManager;
            Groups = new List<GroupVm>();
        }

        public void Register()
        {
            // Each group is handled through ISettingItemVm, and null entries in Groups are skipped
            // instead of throwing.
            foreach (ISettingItemVm group in Groups)
                group?.Register();
        }

        public void Unregister()
        {
            foreach (ISettingItemVm group in Groups)
                group?.Unregister();
        }
    }
}
