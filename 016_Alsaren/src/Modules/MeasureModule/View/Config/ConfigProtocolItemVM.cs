/*
 * Presents a protocol item by building a view model for each of its child items, through the
 * shared factory, into ItemVMs.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using Alsaren.Modules.MeasureModule.Config;

    public class ConfigProtocolItemVM : ConfigItemVM
    {
        public ConfigProtocolItemVM(ConfigItem configItem, ConfigFolder configFolder, MeasureConfigWindowVM rootWindow)
            : base(configItem, configFolder, rootWindow)
        {
            LoadChildItemsVM();
        }

        private void LoadChildItemsVM()
        {
            var protocolItem = ConfigItem as ConfigProtocolItem;
            if (protocolItem != null)
            {
                // Children are built in model order, and a child that produces no view model is
                // left out.
                foreach (var childItem in protocolItem.ChildItems)
                {
                    var childItemVM = CreateConfigItemVM(childItem);
                    if (childItemVM != null) ItemVMs.Add(childItemVM);
                }
            }
        }
    }
}
