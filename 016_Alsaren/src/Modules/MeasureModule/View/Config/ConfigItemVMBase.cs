/*
 * Wraps one measurement configuration item for display, together with the folder and the
 * configuration window it belongs to, and shows a detailed description when a translation exists.
 * Derived view models use the shared factory method to turn child or method items into the
 * matching view model type, passing on the same folder and window.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Modules.MeasureModule.Config;

    public class ConfigItemVMBase<T> : ViewModel, INamedObject<string> where T : ConfigTopItem
    {
        public T ConfigItem { get; private set; }

        protected internal ConfigTopItem ConfigTopItem
        {
            get
            {
                return this.ConfigItem;
            }
        }

        protected MeasureConfigWindowVM ConfigWindow;

        protected ConfigFolder ConfigFolder;

        public string Name
        {
            get
            {
                return ConfigItem.Name;
            }
        }

        public string ItemDetailedDescription { get; private set; }

        public ConfigItemVMBase(ConfigTopItem configTopItem, ConfigFolder configFolder, MeasureConfigWindowVM rootWindow)
        {
            // The cast throws if the item passed in is not a T, so callers must hand over an item
            // of the type argument.
            this.ConfigItem = (T)configTopItem;
            this.Description = configTopItem.Description;
            this.ConfigFolder = configFolder;
            this.ConfigWindow = rootWindow;
            // The text is looked up under "Measure." plus the description, so "Voltage" looks up
            // "Measure.Voltage". If the lookup gives back the description unchanged, it is treated
            // as having no entry and the detailed text stays empty.
            var detailDes = TranslateHelper.GetTranslation(string.Format("Measure.{0}", configTopItem.Description));
            this.ItemDetailedDescription = string.Equals(detailDes, configTopItem.Description) ? string.Empty : detailDes;
        }

        protected ConfigItemVM CreateConfigItemVM(ConfigItem measureItem)
        {
            // Multi-method and protocol items are tried before the plain case so that each gets
            // its own view model. A null item yields null, which callers skip.
            var multiItem = measureItem as ConfigMultiMethodItem;
            if (multiItem != null)
            {
                return new ConfigMultiMethodItemVM(multiItem, this.ConfigFolder, this.ConfigWindow);
            }
            else
            {
                var protocolItem = measureItem as ConfigProtocolItem;
                if (protocolItem != null)
                {
                    return new ConfigProtocolItemVM(protocolItem, this.ConfigFolder, this.ConfigWindow);
                }
                else if (measureItem != null)
                {
                    return new ConfigItemVM(measureItem, this.ConfigFolder, this.ConfigWindow);
                }
            }

            return null;
        }
    }
}
