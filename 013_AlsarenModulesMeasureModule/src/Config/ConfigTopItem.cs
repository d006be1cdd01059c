/*
 * Lightweight entry for an item meta, exposing its name, description and categories. It also holds
 * the factory that turns a meta into the right configuration item. CreateConfigItem picks the
 * multi-method form first, then the protocol form for metas with children, and otherwise a plain
 * ConfigItem. It returns null for a null meta or a missing base type.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigTopItem : INamedObject<string>
    {
        protected ItemMeta Meta;

        public IList<string> Categories { get; set; }
        public string Description { get; private set; }
        public string Name
        {
            get { return Meta.Name; }
        }

        public bool NeedConfig
        {
            get
            {
                return IsAnyConfigable(Meta);
            }
        }

        public ConfigTopItem(ItemMeta meta)
        {
            if (meta == null)
                throw new System.ArgumentNullException();

            Meta = meta;
            var description = Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
            // A present description argument is used even if empty; only a missing one falls back
            // to the name.
            Description = description != null ? (description.Value) : Name;

            var categoriesParam = Meta.Args.TryGetItem(MeasureParam.CategoriesKey);
            // Categories stays null, not an empty list, when the argument is missing or empty.
            if (categoriesParam != null && !string.IsNullOrEmpty(categoriesParam.Value))
            {
                Categories = categoriesParam.Value.Split(';').ToList();
            }
        }

        public ConfigItem CreateConfigDetailModel()
        {
            return CreateConfigItem(Meta);
        }

        public static ConfigItem CreateConfigItem(ItemMeta meta)
        {
            if (meta == null ||
                meta.BaseType == null)
                return null;

            // The order of checks matters: a multi-method meta that also has children still
            // becomes a ConfigMultiMethodItem, not a protocol item.
            if (meta.BaseType.IsMultiMethod)
            {
                return new ConfigMultiMethodItem(meta);
            }

            if (meta.ChildItems.Count > 0)
            {
                return new ConfigProtocolItem(meta);
            }

            return new ConfigItem(meta);
        }

        /// <summary>
        /// Any meta with a base type counts as needing configuration.
        /// </summary>
        private bool IsAnyConfigable(ItemMeta meta)
        {
            if (meta.BaseType == null)
                return false;

            return true;
        }
    }
}
