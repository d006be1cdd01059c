/*
 * Groups the configuration item view models of one category, using the category name as its id.
 * The detailed description follows the same translation fallback as the item view models.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System.Collections.ObjectModel;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Modules.MeasureModule.Config;

    public class ItemsCategoryVM : ViewModel
    {
        public ConfigCategory ConfigCategory { get; private set; }

        public string Id
        {
            get { return ConfigCategory.Name; }
        }

        /// <summary>
        /// Starts empty. This class never fills it.
        /// </summary>
        public ObservableCollection<ConfigTopItemVM> ConfigItems { get; private set; }

        public string ItemDetailedDescription { get; private set; }

        public ItemsCategoryVM(ConfigCategory category)
        {
            ConfigItems = new ObservableCollection<ConfigTopItemVM>();
            ConfigCategory = category;
            this.Description = category.Description;
            // When no translation exists, the lookup returns the description unchanged and the
            // detailed description stays empty.
            var detailDes = TranslateHelper.GetTranslation(string.Format("Measure.{0}", category.Description));
            this.ItemDetailedDescription = string.Equals(detailDes, category.Description) ? string.Empty : detailDes;
        }
    }
}
