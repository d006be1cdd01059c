/*
 * Configuration item for a protocol. At construction it wraps each child meta through
 * CreateConfigItem, keeping meta order and skipping children for which no item is made, such as a
 * null meta or one without a base type.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigProtocolItem : ConfigItem
    {
        private readonly NamedList<ConfigItem>  _childItems;
        public INamedList<ConfigItem> ChildItems { get { return _childItems; } }

        public ConfigProtocolItem(ItemMeta meta) : base(meta)
        {
            _childItems = new NamedList<ConfigItem>();
            LoadProtocolItem();
        }

#region Protected methods
        protected void LoadProtocolItem()
        {
            foreach (ItemMeta childMeta in Meta.ChildItems)
            {
                var childItem = CreateConfigItem(childMeta);
                if (childItem != null)
                {
                    _childItems.Add(childItem);
                }
            }
        }
        #endregion
    }
}
