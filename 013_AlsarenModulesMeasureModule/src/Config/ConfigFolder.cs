/*
 * Exposes one measure folder's items for configuration as two named lists. Items holds every
 * available item, and WorkingItems holds those named in the folder's semicolon-separated
 * working-items parameter. Initialize builds both lists from the folder, and Reload clears them
 * and reruns it. AddWorkingItem, RemoveWorkingItem, MoveItem and the DefaultItem setter rewrite
 * the folder's parameters, so each edit is written back to them. List change callbacks are raised
 * again as ItemsChanged and WorkingItemsChanged with this folder as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigFolder : INamedObject<string>
    {
        static ConfigFolder()
        {
            InitilizeCategories();
        }
        private readonly MeasureFolder _folder;
        /// <summary>
        /// Working items come first in parameter order, followed by the rest in AvailableItemMetas
        /// order.
        /// </summary>
        private readonly NamedList<ConfigTopItem> _items;
        /// <summary>
        /// Holds the same ConfigTopItem instances as _items, so reference checks such as the
        /// default-item test work across both lists.
        /// </summary>
        private readonly NamedList<ConfigTopItem> _workingitems;
        private ConfigTopItem _defaultItem;

        public EventHandler<CollectionChangedArgs<ConfigTopItem>> ItemsChanged;
        public EventHandler<CollectionChangedArgs<ConfigTopItem>> WorkingItemsChanged;
        public event EventHandler<ItemIndexChangedEventArgs> ItemMoved;
        public EventHandler DefaultItemChanged;

        public string Name => _folder.Name;

        public ConfigTopItem DefaultItem
        {
            get => _defaultItem;
            // The parameter is written and DefaultItemChanged raised only when the folder has a
            // default-item parameter and the new value is not null. Assigning null clears the
            // field and leaves the parameter as it was.
            set
            {
                if (_defaultItem != value)
                {
                    _defaultItem = value;
                    if (_folder.DefaultItemParam != null && _defaultItem != null)
                    {
                        _folder.DefaultItemParam.Value = _defaultItem.Name;
                        DefaultItemChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }
        public INamedList<ConfigTopItem> Items => _items;
        public INamedList<ConfigTopItem> WorkingItems => _workingitems;
        /// <summary>
        /// Shared by all folders and set by the static constructor; stays null when the resource
        /// value is neither 0 nor 1.
        /// </summary>
        public static INamedList<ConfigCategory> ConfigCategories
        {
            get;
            private set;
        }
        public ConfigFolder(MeasureFolder folder)
        {
            _folder = folder;
            _items = new NamedList<ConfigTopItem>(OnItemsChanged);
            _workingitems = new NamedList<ConfigTopItem>(OnWorkingItemsChanged);
            Initialize();
        }

        /// <summary>
        /// Empties the working list, then the full list, inside LockOnCollectionChanged scopes
        /// before rebuilding; always returns true.
        /// </summary>
        public bool Reload()
        {
            using (_workingitems.LockOnCollectionChanged())
            {
                _workingitems.Clear();
                using (_items.LockOnCollectionChanged())
                {
                    _items.Clear();
                    Initialize();
                }
            }
            return true;
        }

        private void Initialize()
        {
            IList<ConfigTopItem> complexItems = new List<ConfigTopItem>();
            IList<ConfigTopItem> normalItems = new List<ConfigTopItem>();
            IList<string> workingItemNames = new List<string>();
            // Without this parameter the name list stays empty, so every item goes to normalItems
            // and WorkingItems stays empty.
            if (_folder.WorkingItemsParam != null)
            {
                workingItemNames = _folder.WorkingItemsParam.Value.Split(';');
            }

            foreach (ItemMeta itemMeta in _folder.AvailableItemMetas)
            {
                if (itemMeta != null)
                {
                    ConfigTopItem configItem = new ConfigTopItem(itemMeta);
                    if (workingItemNames.Contains(configItem.Name))
                    {
                        complexItems.Add(configItem);
                        continue;
                    }
                    normalItems.Add(configItem);
                }
            }
            IList<ConfigTopItem> sortedWorkingItems = new List<ConfigTopItem>();
            // Order follows the parameter, not the metas. With the value B;A and metas A, B, C,
            // WorkingItems becomes B, A and Items becomes B, A, C. Names with no matching meta are
            // dropped.
            foreach (string workingItem in workingItemNames)
            {
                ConfigTopItem sortedWorkingItem = complexItems.FirstOrDefault(x => x.Name == workingItem);
                if (sortedWorkingItem != null)
                {
                    sortedWorkingItems.Add(sortedWorkingItem);
                }
            }
            _workingitems.AddRange(sortedWorkingItems);
            _items.AddRange(sortedWorkingItems);
            _items.AddRange(normalItems);

            // A name that is not in Items gives null, which the setter stores without changing the
            // parameter.
            if (_folder.DefaultItemParam != null && !string.IsNullOrEmpty(_folder.DefaultItemParam.Value))
            {
                DefaultItem = _items.TryGetItem(_folder.DefaultItemParam.Value);
            }
        }

        /// <summary>
        /// Only an item already in Items can be added, and a repeat is ignored. The name is
        /// appended, so the value A becomes A;B, which keeps the parameter in list order.
        /// </summary>
        public void AddWorkingItem(string itemId)
        {
            ConfigTopItem configItem = _items.TryGetItem(itemId);
            if (configItem != null)
            {
                if (!_workingitems.Contains(configItem))
                {
                    _workingitems.Add(configItem);
                    if (_folder.WorkingItemsParam != null)
                    {
                        _folder.WorkingItemsParam.Value = _folder.WorkingItemsParam.Value + ";" + configItem.Name;
                    }
                }
            }
        }

        /// <summary>
        /// If the removed item was the default, the first remaining working item becomes the
        /// default. The string is rebuilt without every occurrence of the name: removing B from
        /// A;B;C builds A;C; and the trim leaves A;C. It is written only when it differs.
        /// </summary>
        public void RemoveWorkingItem(string itemId)
        {
            ConfigTopItem configItem = _workingitems.TryGetItem(itemId);
            if (configItem != null)
            {
                _workingitems.Remove(configItem);

                if (configItem == _defaultItem)
                {
                    DefaultItem = _workingitems.FirstOrDefault();
                }
                string[] names = _folder.WorkingItemsParam != null
                    ? _folder.WorkingItemsParam.Value.Split(new char[] { ';' })
                    : new string[0];
                var name = string.Empty;
                foreach (string str in names)
                {
                    if (str != configItem.Name)
                    {
                        name += str + ";";
                    }
                }

                name = name.TrimEnd(new char[] { ';' });

                if (_folder.WorkingItemsParam != null)
                {
                    if (name != _folder.WorkingItemsParam.Value)
                    {
                        _folder.WorkingItemsParam.Value = name;
                    }
                }
            }
        }

        /// <summary>
        /// Both indices must be below the working-list count and the parameter's entry count. Only
        /// the parameter string is reordered, and _workingitems keeps its order. Listeners learn of
        /// the move through ItemMoved, which carries the moved name and both indices, read before
        /// Move.
        /// </summary>
        public void MoveItem(int oldIndex, int newIndex)
        {
            if (_workingitems.Count > oldIndex && _workingitems.Count > newIndex)
            {
                if (_folder.WorkingItemsParam != null)
                {
                    if (!string.IsNullOrEmpty(_folder.WorkingItemsParam.Value))
                    {
                        var itemNames = _folder.WorkingItemsParam.Value.Split(';');
                        var workingItems = new ObservableCollection<string>(itemNames);
                        if (workingItems.Count > oldIndex && workingItems.Count > newIndex)
                        {
                            var movedItemName = workingItems[oldIndex];
                            workingItems.Move(oldIndex, newIndex);
                            var workingItem = workingItems.Aggregate(string.Empty,
                                (current, item) => current + item + ";");
                            workingItem = workingItem.TrimEnd(new[] { ';' });
                            _folder.WorkingItemsParam.Value = workingItem;
                            ItemMoved?.Invoke(this, new ItemIndexChangedEventArgs(movedItemName, oldIndex, newIndex));
                            // A move to or from index 0 changes the first entry, so the default is
                            // reset to it. For example, MoveItem(2, 0) on A;B;C gives C;A;B and
                            // makes C the default.
                            if (workingItems.Count > 0 && (newIndex == 0 || oldIndex == 0))
                            {
                                DefaultItem = _items.FirstOrDefault(x => x.Name == workingItems.First());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised again with this folder as sender instead of the list.
        /// </summary>
        private void OnItemsChanged(object sender, CollectionChangedArgs<ConfigTopItem> e)
        {
            ItemsChanged?.Invoke(this, e);
        }

        private void OnWorkingItemsChanged(object sender, CollectionChangedArgs<ConfigTopItem> e)
        {
            WorkingItemsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Reads an integer product setting that defaults to 0. Both known values give six
        /// categories in the same order. Value 1 swaps two ids and gives GYN its own description;
        /// every other description is its id.
        /// </summary>
        private static void InitilizeCategories()
        {
            int value = ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            if (value == 0)
            {
                NamedList<ConfigCategory> categories = new NamedList<ConfigCategory>();
                categories.Add(new ConfigCategory("Common"));
                categories.Add(new ConfigCategory("ABD"));
                categories.Add(new ConfigCategory("CARD"));
                categories.Add(new ConfigCategory("GYN"));
                categories.Add(new ConfigCategory("OB"));
                categories.Add(new ConfigCategory("VAS"));
                ConfigCategories = categories;
            }
            else if (value == 1)
            {
                NamedList<ConfigCategory> categories = new NamedList<ConfigCategory>();
                categories.Add(new ConfigCategory("Common"));
                categories.Add(new ConfigCategory("ABD"));
                categories.Add(new ConfigCategory("CARD"));
                categories.Add(new ConfigCategory("GYN", "OVARY"));
                categories.Add(new ConfigCategory("REPRO"));
                categories.Add(new ConfigCategory("VAS"));
                ConfigCategories = categories;
            }
        }
    }
}
