/*
 * Settings page with a single features group, which is built once in the constructor.
 */
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    public class FeatureSettingsViewModel : ListPageViewModel
    {
        public  const string KeyFeaturesGroup = "sysSettingFeatures";

        public FeatureSettingsViewModel(string description, SystemSettingWindowViewModel parent)
            : base(description, parent)
        {
            CreateParameters();
        }

        /// <summary>
        /// Sealed, so the call from the constructor always runs this body.
        /// </summary>
        protected override sealed void CreateParameters()
        {
            var group = new FeaturesGroupViewModel(KeyFeaturesGroup);
            GroupViewModels.Add(group);
        }
    }
}
