/*
 * Keeps an observable list of ConfigWorkingItemVM in step with one ConfigFolder's working items.
 * Load attaches to a folder, clears the list and subscribes to its WorkingItemsChanged and
 * DefaultItemChanged events. It then replays the current items through the same change handler,
 * and UnLoad detaches the events. Dropping a dragged item asks the folder to move it, and
 * selecting an item opens a configuration window when its detail model needs one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Config;
using Alsaren.Modules.MeasureModule.View.Config;

namespace Alsaren.Modules.MeasureModule.View.Config
{
    public class WorkingItemsPanelVM : ViewModel
    {
        #region Fields

        private readonly MeasureConfigWindowVM _configWindow;
        private ConfigFolder _configFolder;
        private ConfigWorkingItemVM _selectedItem;
        private ObservableCollection<ConfigWorkingItemVM> _workingItems;
        #endregion

        #region Properties
        /// <summary>
        /// Every change of selection goes through ClickItemExecuted, including a change to null;
        /// picking the already selected item does not reopen its window.
        /// </summary>
        public ConfigWorkingItemVM SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    RaisePropertyChanged(() => SelectedItem);
                    ClickItemExecuted(_selectedItem);
                }
            }
        }
        public ObservableCollection<ConfigWorkingItemVM> WorkingItems
        {
            get { return _workingItems; }
            private set { _workingItems = value; }
        }

        public Command ItemDroppedCommand { get; private set; }

        #endregion

        #region Constructors

        public WorkingItemsPanelVM(MeasureConfigWindowVM configWindowVM)
        {
            _configWindow = configWindowVM;
            _workingItems = new ObservableCollection<ConfigWorkingItemVM>();
            ItemDroppedCommand = new Command("ItemDropped", OnItemDroppedCommandExecuted);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Unsubscribes from the current folder first, so a repeated Load never subscribes twice. A
        /// null argument keeps the previous folder, so Load(null) after an earlier Load reattaches
        /// and rebuilds; it returns false only when no folder was ever given.
        /// </summary>
        public bool Load(ConfigFolder configFolder)
        {
            if (_configFolder != null)
            {
                UnLoad();
            }

            if (configFolder != null)
            {
                _configFolder = configFolder;
            }

            if (_configFolder == null)
            {
                return false;
            }

            _workingItems.Clear();
            _configFolder.WorkingItemsChanged += OnWorkingItemsChanged;
            _configFolder.DefaultItemChanged += OnDefaultItemChanged;

            // Replays a snapshot of the folder's current working items through the change handler,
            // so the cleared list is rebuilt by the same code that handles later changes.
            OnWorkingItemsChanged(this, new CollectionChangedArgs<ConfigTopItem>(null, _configFolder.WorkingItems.ToList()));

            return true;

        }

        /// <summary>
        /// Detaches the events but keeps _configFolder, which Refresh and a later Load(null) still
        /// use; returns false if no folder was ever loaded.
        /// </summary>
        public bool UnLoad()
        {
            if (_configFolder == null)
            {
                return false;
            }
            _configFolder.WorkingItemsChanged -= OnWorkingItemsChanged;
            _configFolder.DefaultItemChanged -= OnDefaultItemChanged;
            return true;
        }

        public void Refresh()
        {
            if (_configFolder != null)
            {
                _configFolder.Reload();
            }
        }
        private void OnWorkingItemsChanged(object sender, CollectionChangedArgs<ConfigTopItem> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                // Matches on ConfigItem with ==, so each removed folder item removes at most the
                // first view model wrapping it.
                var removedItemVM = _workingItems.FirstOrDefault(x => x.ConfigItem == removedItem);
                if (removedItemVM != null)
                {
                    WorkingItems.Remove(removedItemVM);
                }
            }

            foreach (var item in e.AddedItems)
            {
                // A view model is built for every added item but appended only when no entry
                // already wraps that ConfigItem, so duplicates are dropped and new entries go to
                // the end.
                var addedItem = new ConfigWorkingItemVM(item, _configFolder, _configWindow);
                var itemVM = _workingItems.FirstOrDefault(x => x.ConfigItem == addedItem.ConfigItem);
                if (itemVM == null)
                {
                    _workingItems.Add(addedItem);
                }
            }
        }

        private void OnDefaultItemChanged(object sender, EventArgs e)
        {
            // Moves the default flag: clears it on the first flagged entry, then sets it on the
            // first entry whose item name equals the folder's default item name.
            var defautItem = _workingItems.FirstOrDefault(x => x.IsDefault);
            if (defautItem != null)
            {
                defautItem.IsDefault = false;
            }

            var wkItemVM = _workingItems.FirstOrDefault(x => x.ConfigItem.Name == _configFolder.DefaultItem.Name);
            if (wkItemVM != null)
            {
                wkItemVM.IsDefault = true;
            }
        }

        private void OnItemDroppedCommandExecuted(object obj)
        {
            var eventArgs = obj as ItemDroppedEventArgs;
            if (eventArgs != null)
            {
                // Ignores negative indices and drops that land where they started.
                if (eventArgs.CurrentIndex >= 0 && eventArgs.PreviousIndex >= 0 && eventArgs.CurrentIndex != eventArgs.PreviousIndex)
                {
                    _configFolder.MoveItem(eventArgs.PreviousIndex, eventArgs.CurrentIndex);
                }
            }
        }


        #region Config
        /// <summary>
        /// Looks up IUiService on every call. Nothing happens for a null item or a missing service,
        /// and a window opens only when the item's detail model exists and reports NeedConfig.
        /// </summary>
        public void ClickItemExecuted(ConfigWorkingItemVM itemVM)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            if (itemVM != null && uiService != null)
            {
                var configItem = itemVM.ConfigItem.CreateConfigDetailModel();
                if (configItem != null && configItem.NeedConfig)
                {
                    var configItemVM = CreateConfigItemVM(configItem);
                    if (configItemVM != null)
                    {
                        var win = uiService.CreateWindow("ConfigItemWindow", new ConfigItemWindowVM(configItemVM));
                        uiService.ShowUi(win);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the view model by runtime type, tested in this order: ConfigMultiMethodItem, then
        /// ConfigProtocolItem, then any other ConfigItem; a null item gives null.
        /// </summary>
        public ConfigItemVM CreateConfigItemVM(ConfigItem measureItem)
        {
            return
                measureItem as ConfigMultiMethodItem != null
                    ? new ConfigMultiMethodItemVM(measureItem as ConfigMultiMethodItem, _configFolder, _configWindow)
                    :
                        measureItem as ConfigProtocolItem != null
                            ? new ConfigProtocolItemVM(measureItem as ConfigProtocolItem, _configFolder, _configWindow)
                            : measureItem != null
                                  ? new ConfigItemVM(measureItem, _configFolder, _configWindow)
                                  : null;
        }

        #endregion



        #endregion
    }
}
