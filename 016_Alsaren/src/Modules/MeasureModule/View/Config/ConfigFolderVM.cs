/*
 * Presents one configuration folder as a set of category lists of top-level items and keeps those
 * lists in step with the folder's item collection. The categories are built once in the
 * constructor. Load subscribes to the folder's ItemsChanged event and replays the current items
 * through the same handler, so the first fill and later changes share one path. Each added item
 * gets a new ConfigTopItemVM, placed into every category whose Id the item lists. UnLoad detaches
 * the handler and unloads the working-items panel, and the _isLoaded flag makes repeated Load or
 * UnLoad calls do nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.MeasureModule.Config;

namespace Alsaren.Modules.MeasureModule.View.Config
{
    public class ConfigFolderVM : ConfigPanelBaseVM
    {
        private readonly ConfigFolder _configFolder;

        /// <summary>
        /// Backs SelectedCategory and starts as the first category. It is written directly at
        /// construction, so no change notification fires then.
        /// </summary>
        private ItemsCategoryVM _selectCategory;

        private WorkingItemsPanelVM _workingItemsPanelVM;
        public string Name
        {
            get { return this._configFolder.Name; }
        }
        public IList<ItemsCategoryVM> Categories { get; private set; }

        public ICommand SelectCategoryCommand { get; private set; }

        public ItemsCategoryVM SelectedCategory
        {
            get { return _selectCategory; }
            private set
            {
                if (_selectCategory != value)
                {
                    _selectCategory = value;
                    this.RaisePropertyChanged(() => SelectedCategory);

                    ConfigWindow.UpdateSelectAndUnselectButtonState();
                }
            }
        }

        public WorkingItemsPanelVM WorkingItemsPanelVM
        {
            get
            {
                return _workingItemsPanelVM;
            }
        }

        private bool _isLoaded = false;
        /// <summary>
        /// The base constructor reads configFolder.Name before the body runs. A null parent throws
        /// ArgumentNullException.
        /// </summary>
        public ConfigFolderVM(ConfigFolder configFolder, MeasureConfigWindowVM parent)
            : base(configFolder.Name, parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException();
            }

            this._configFolder = configFolder;
            this.Description = configFolder.Name;
            this.SelectCategoryCommand = new Command("SelectCategory", this.OnSelectCategoryCommandExecute);
            // Categories must exist before Load runs, because OnItemsChanged sorts items into
            // them.
            this.InitilizeCategoryVM();
            this._workingItemsPanelVM = new WorkingItemsPanelVM(this.ConfigWindow);
        }
        public override bool Load()
        {
            if (_configFolder == null)
            {
                return false;
            }
            if (!_isLoaded)
            {
                this._configFolder.ItemsChanged += this.OnItemsChanged;
                // The current items are passed as both removed and added. Any view models already
                // listed for them are dropped first and fresh ones are built, so no item appears
                // twice.
                OnItemsChanged(
                    this,
                    new CollectionChangedArgs<ConfigTopItem>(
                        this._configFolder.Items.ToList(),
                        this._configFolder.Items.ToList()));
                this._workingItemsPanelVM.Load(_configFolder);
                _isLoaded = true;
            }
            return true;
        }

        public override bool UnLoad()
        {
            if (_configFolder == null)
            {
                return false;
            }
            if (_isLoaded)
            {
                this._configFolder.ItemsChanged -= this.OnItemsChanged;
                _workingItemsPanelVM.UnLoad();
                _isLoaded = false;
            }
            return true;
        }

        /// <summary>
        /// Removals are handled before additions, so an item reported in both lists ends up with a
        /// single new view model.
        /// </summary>
        private void OnItemsChanged(object sender, CollectionChangedArgs<ConfigTopItem> e)
        {
            foreach (ConfigTopItem configItem in e.RemovedItems)
            {
                this.RemoveConfigItem(configItem);
            }

            foreach (ConfigTopItem configItem in e.AddedItems)
            {
                var configItemVM = new ConfigTopItemVM(
                    configItem,
                    this._configFolder,
                    this.ConfigWindow);
                this.AddConfigItem(configItemVM);
            }
        }
        /// <summary>
        /// A single view model instance is shared by every matching category. For example, an item
        /// with categories {"A","B"}, with categories A, B and C present, is added to A and B only.
        /// A category that already holds a view model for the same ConfigItem is skipped.
        /// </summary>
        private void AddConfigItem(ConfigTopItemVM configItemVM)
        {
            foreach (var categoryVM in this.Categories.Where(x => configItemVM.ConfigItem.Categories.Contains(x.Id)))
            {
                var item = categoryVM.ConfigItems.FirstOrDefault(x => x.ConfigItem == configItemVM.ConfigItem);
                if (item == null)
                {
                    categoryVM.ConfigItems.Add(configItemVM);
                }
            }
        }

        /// <summary>
        /// Items are matched by ConfigItem reference, and only categories the item lists are
        /// searched.
        /// </summary>
        private void RemoveConfigItem(ConfigTopItem configTopItem)
        {
            foreach (var categoryVM in this.Categories.Where(x => configTopItem.Categories.Contains(x.Id)))
            {
                var configItemVM = categoryVM.ConfigItems.FirstOrDefault(x => x.ConfigItem == configTopItem);
                if (configItemVM != null) categoryVM.ConfigItems.Remove(configItemVM);
            }
        }

        /// <summary>
        /// One ItemsCategoryVM is made for each entry of ConfigFolder.ConfigCategories, in that
        /// order. With no entries, the selection stays null.
        /// </summary>
        private void InitilizeCategoryVM()
        {
            this.Categories = new List<ItemsCategoryVM>();
            foreach (var configCategory in ConfigFolder.ConfigCategories)
            {
                this.Categories.Add(new ItemsCategoryVM(configCategory));
            }

            if (this.Categories.Count > 0)
            {
                this._selectCategory = this.Categories[0];
            }
        }

        /// <summary>
        /// Parameters that are not an ItemsCategoryVM, including null, are ignored.
        /// </summary>
        private void OnSelectCategoryCommandExecute(object param)
        {
            var categoryvm = param as ItemsCategoryVM;
            if (categoryvm != null)
            {
                this.SelectedCategory = categoryvm;
            }
        }
    }
}
