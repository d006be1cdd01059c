/*
 * Builds the installed options tab's list of licensed features that are already installed. The
 * base constructor calls CreateParameters, which builds InstalledFeatureItems from
 * LicenseManager.InstalledFeatures, skipping hidden features and logging each one it shows.
 */
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class InstalledOptionsViewModel : FeaturesTabViewModelBase
    {
        public InstalledOptionsViewModel(string name)
            : base(name)
        {

        }

        #region public properties

        public ObservableCollection<FeatureItem> InstalledFeatureItems { get; private set; }

        #endregion public properties

        protected sealed override void CreateParameters()
        {
            // Construct
            this.BuildCollection();
        }

        public void UpdateParameters()
        {
            this.BuildCollection();
        }

        private void BuildCollection()
        {
            var itemList = new ObservableCollection<FeatureItem>();
            // The list is built only while InstalledFeatureItems is null. After the first build,
            // UpdateParameters leaves the existing list unchanged.
            if (InstalledFeatureItems == null)
            {
                foreach (var o in LicenseManager.InstalledFeatures)
                {
                    if (this.CheckNeedHidden(o))
                    {
                        continue;
                    }

                    // The display name falls back to the raw feature name when the lookup returns
                    // nothing or returns the key unchanged. For example, feature "Foo" looks up
                    // "FeatureKey_Foo" and shows "Foo" if no translation exists.
                    var key = FeatureKeyPrefix + o.Name;
                    var translation1 = TranslateHelper.GetTranslation(key);
                    if (translation1 == key || string.IsNullOrEmpty(translation1))
                    {
                        translation1 = o.Name;
                    }
                    Logger.WriteLineInfo("Installed Option: {0}:{1}, {2}", o.Name, key, translation1);

                    // Details are looked up with the "Feature " prefix. The status text comes from
                    // the shared GetStatus.
                    var item = new FeatureItem
                    {
                        Name = translation1,
                        Details = TranslateHelper.GetTranslation(FeatureNamePrefix + o.Name),
                        Status = GetStatus(o)
                    };
                    itemList.Add(item);
                }
                InstalledFeatureItems = itemList;
            }
        }
    }
}
