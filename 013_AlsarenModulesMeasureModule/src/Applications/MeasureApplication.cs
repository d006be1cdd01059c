/*
 * Groups measurement definitions into an application that owns seven measure modes and tracks
 * which of them is current. Switching the current mode deactivates the outgoing mode's current
 * item and activates and initializes the incoming one, unless the measure service reports that
 * item as retained. Each folder keeps two named lists. Available items are built from
 * AvailableItemMetas on the first Initialize. Working items are the subset named by the
 * semicolon-separated WorkingItemsParam value, and the default item must be one of them. Change
 * callbacks on the available list keep AvailableItemMetas and the working list in step with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Applications
{
    /// <summary>
    /// Identified by id, category, reference id and probe, which EqualsToScanApplication compares
    /// against a scan application.
    /// </summary>
    public class MeasureApplication
    {

        /// <summary>
        /// Raised only after CurrentMode has actually switched to a different mode held in Modes.
        /// </summary>
        public event EventHandler CurrentModeChanged;

        public string Category { get; private set; }

        public string Description { get; private set; }

        public INamedList<string, MeasureMode> Modes { get; private set; }

        public string ReferenceId { get; private set; }

        public string Id { get; private set; }

        public string Probe { get; private set; }

        public DefinitionPriorityEnum Priority { get; private set; }

        public MeasureMode Tisse { get; private set; }

        public MeasureMode Flow { get; private set; }

        public MeasureMode TissueTM { get; private set; }

        public MeasureMode Doppler { get; private set; }

        public MeasureMode Undefined { get; private set; }

        public MeasureMode Tissue3D { get; private set; }

        public MeasureMode EI { get; private set; }

        private IVisual _scanVisual;

        private MeasureMode _currentMode;
        /// <summary>
        /// A value not contained in Modes is ignored: the old mode stays current and no event
        /// fires.
        /// </summary>
        public MeasureMode CurrentMode
        {
            get { return _currentMode; }
            set
            {
                if (_currentMode != value)
                {
                    if (Modes.Contains(value))
                    {
                        // The cast gives null when the registered service is some other
                        // IMeasureService implementation; then no item counts as retained and
                        // activation runs on every switch.
                        MeasureServiceImpl impl = ServiceManager.Instance.GetService<IMeasureService>() as MeasureServiceImpl;

                        // The outgoing item is deactivated before the field changes, while it
                        // still belongs to the current mode; a retained item stays active across
                        // the switch.
                        if (_currentMode != null && _currentMode.CurrentFolder != null && _currentMode.CurrentFolder.CurrentItem != null
                            && (impl==null||!impl.NeedRetain(_currentMode.CurrentFolder.CurrentItem)))
                        {
                            _currentMode.CurrentFolder.CurrentItem.OnDeActivate();
                        }

                        _currentMode = value;

                        if (_currentMode != null && _currentMode.CurrentFolder != null && _currentMode.CurrentFolder.CurrentItem != null
                            && (impl == null || !impl.NeedRetain(_currentMode.CurrentFolder.CurrentItem)))
                        {
                            // Same activate-then-Initialize(null) sequence that
                            // MeasureFolder.OnCurrentItemChanging applies to items within one
                            // folder.
                            _currentMode.CurrentFolder.CurrentItem.OnActivate();
                            _currentMode.CurrentFolder.CurrentItem.Initialize(null);
                        }
                        // Raised after the field is updated, so handlers read the new mode.
                        OnCurrentModeChanged();
                    }
                }
            }
        }

        public string SpeciesDescription { get; private set; }
     
        /// <summary>
        /// A null refId is stored as an empty string, other strings as given; CurrentMode starts
        /// null until first set. Each instance creates its own MeasureMode objects, all given this
        /// application and the same priority.
        /// </summary>
        public MeasureApplication(string id, string description, string category, DefinitionPriorityEnum priority, string probe, string refId, string species)
        {
            Id = id;
            Description = description;
            Category = category;
            Priority = priority;
            Probe = probe;
            ReferenceId = refId ?? string.Empty;
                 
            Tisse = new MeasureMode(MeasureModeTypes.Tissue, this, priority);
            Flow = new MeasureMode(MeasureModeTypes.Flow, this, priority);
            TissueTM = new MeasureMode(MeasureModeTypes.TissueTM, this, priority);
            Doppler = new MeasureMode(MeasureModeTypes.Doppler, this, priority);
            Tissue3D = new MeasureMode(MeasureModeTypes.Tissue3D, this, priority);
            Undefined = new MeasureMode(MeasureModeTypes.Undefined, this, priority);
            EI = new MeasureMode(MeasureModeTypes.EI, this, priority);
       
            // Every mode created above goes into Modes, which is the set CurrentMode accepts and
            // Register walks.
            Modes = new NamedList<string, MeasureMode>()
                {
                     Tisse
                    ,Flow
                    ,TissueTM
                    ,Doppler
                    ,Tissue3D
                    ,Undefined
                    ,EI
                };
            SpeciesDescription = species;
        }
        
        /// <summary>
        /// Passes the flag to each mode in Modes order.
        /// </summary>
        internal void Register(bool isRegister)
        {
            foreach (MeasureMode item in Modes)
            {
                item.Register(isRegister);
            }
        }
        
        /// <summary>
        /// For a scan application that is not reserved, the probe argument is replaced with empty.
        /// So, with probe "P1" and IsReserved false, the probe test passes only when this
        /// application's Probe is null or empty. Id, Category and ReferenceId must also match the
        /// scan application's Id, CategoryName and OriginalId.
        /// </summary>
        public bool EqualsToScanApplication(string probe, ApplicationInfo scanApplication)
        {
            if (scanApplication == null)
            {
                return false;
            }

            if (!scanApplication.IsReserved)
            {
                probe = string.Empty;
            }

            return StringEquals(probe, Probe)
                && StringEquals(Id, scanApplication.Id)
                && StringEquals(Category, scanApplication.CategoryName)
                && StringEquals(ReferenceId, scanApplication.OriginalId);
        }

        private void OnCurrentModeChanged()
        {
            if (CurrentModeChanged != null)
            {
                CurrentModeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive equality that treats null and empty as equal: (null, "") is
        /// true, ("a", "A") is false.
        /// </summary>
        private bool StringEquals(string a, string b)
        {
            return string.Equals(a, b) || (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b));
        }

        /// <summary>
        /// True when Category is exactly "OB" or contains "REPRO" anywhere, case-sensitively; a
        /// null app or empty category gives false.
        /// </summary>
        public static bool IsOBApplication(MeasureApplication app)
        {
            return app!=null&&!string.IsNullOrEmpty(app.Category) && (app.Category == "OB" || app.Category.Contains("REPRO"));
        }
    }

    /// <summary>
    /// Named container of top-level items within one mode, with its settings kept as three
    /// MeasureParam entries keyed by MeasureParam constants.
    /// </summary>
    public class MeasureFolder : INamedObject<string>
    {
       
        public event EventHandler<CollectionChangedArgs<ITopItem>> AvailableItemsChanged;
    
        public event EventHandler<CollectionChangedArgs<ITopItem>> WorkingItemsChanged;

        public event EventHandler DefaultItemChanged;

        public event EventHandler CurrentItemChanged;

        public string Name { get; private set; }

        public MeasureMode Mode { get; private set; }

        public DefinitionPriorityEnum Priority { get; private set; }


        /// <summary>
        /// Constructed with OnAvailableItemsChanged, so adds and removes here drive the meta and
        /// working-list bookkeeping.
        /// </summary>
        private readonly NamedList<ITopItem> _availableItems;
        public INamedList<ITopItem> AvailableItems
        {
            get { return _availableItems; }
        }

        private readonly NamedList<ITopItem> _workingItems;
        public INamedList<ITopItem> WorkingItems
        {
            get { return _workingItems; }
        }

        private readonly NamedList<MeasureParam> _params;
        private ITopItem _defaultItem;
        public ITopItem DefaultItem
        {
            get { return _defaultItem; }
            set
            {
                // Accepted only when the value differs and is either null or a working item;
                // anything else is dropped without raising DefaultItemChanged.
                if (!Equals(_defaultItem, value)
                    && (_workingItems.Contains(value) || value == null))
                {
                    _defaultItem = value;
                    OnDefaultItemChanged();
                }
            }
        }

        private ITopItem _currentItem;
        public ITopItem CurrentItem
        {
            get { return _currentItem; }
            set
            {
                // Same membership rule as DefaultItem. OnCurrentItemChanging runs before the field
                // changes, so it can still reach the outgoing item.
                if (_currentItem != value
                    && (WorkingItems.Contains(value) || value == null))
                {
                    OnCurrentItemChanging(value);

                    if (_currentItem != null)
                    {
                        // The outgoing item's selection is cleared so it does not carry over when
                        // that item is selected again.
                        _currentItem.SortedSelectedItems.Clear();
                    }

                    _currentItem = value;

                    OnCurrentItemChanged();
                }
            }
        }

       
       
        internal MeasureParam DefaultItemParam
        {
            get { return _params[MeasureParam.DefaultItemKey]; }
        }

        internal MeasureParam WorkingItemsParam
        {
            get { return _params[MeasureParam.WorkingItemsKey]; }
        }

        /// <summary>
        /// Null when the ResultDigitsKey param is empty or not an integer.
        /// </summary>
        internal int? ResultDigits { get; private set; }

        internal NamedList<ItemMeta> AvailableItemMetas { get; private set; }

        internal INamedList<MeasureParam> Params
        {
            get { return _params; }
        }

        private bool _isInitialized = false;
        /// <summary>
        /// All three params start with an empty value at the folder's priority; only the
        /// result-digits param gets a change callback.
        /// </summary>
        public MeasureFolder(string name, MeasureMode mode, DefinitionPriorityEnum priority)
        {
            Name = name;

            Mode = mode;

            Priority = priority;

            _availableItems = new NamedList<ITopItem>(OnAvailableItemsChanged);

            _workingItems = new NamedList<ITopItem>(OnWorkingItemsChanged);

            _params = new NamedList<MeasureParam>()
            {
                new MeasureParam(MeasureParam.DefaultItemKey,string.Empty,priority),
                new MeasureParam(MeasureParam.WorkingItemsKey,string.Empty,priority),
                new MeasureParam(MeasureParam.ResultDigitsKey,string.Empty,priority,OnResultDigitsChanged)
            };

            // Called directly so ResultDigits reflects the initial empty value (null) without
            // waiting for a change notification.
            OnResultDigitsChanged(this, EventArgs.Empty);

            AvailableItemMetas = new NamedList<ItemMeta>();
        }


        /// <summary>
        /// Returns true when anything was refreshed. Before Initialize no items exist yet, so only
        /// dirty metas are reported. After Initialize, each available item reloads itself.
        /// </summary>
        public bool Reload()
        {
            bool isReload = false;
            if (_isInitialized)
            {
                foreach (ITopItem item in _availableItems)
                {
                    if (item.Reload())
                    {
                        isReload = true;
                    }
                }

                
            }
            else
            {
                isReload = AvailableItemMetas.Any(x => x.IsValueDirty);

            }

            // A dirty default-item name is re-resolved among working items; a name not found there
            // sets DefaultItem to null. CurrentItem is filled from it only when empty.
            if (DefaultItemParam != null && DefaultItemParam.IsValueDirty
                            && !string.IsNullOrEmpty(DefaultItemParam.Value))
            {
                DefaultItem = _workingItems.TryGetItem(DefaultItemParam.Value);

                if (CurrentItem == null)
                {
                    CurrentItem = DefaultItem;
                }
                isReload = true;
            }

            if (WorkingItemsParam != null && WorkingItemsParam.IsValueDirty
               && !string.IsNullOrEmpty(WorkingItemsParam.Value))
            {
                // The name is captured first so the same item can be reselected if it survives the
                // rebuild.
                string oldCurrentItem = _currentItem == null ? string.Empty : _currentItem.Name;

                _workingItems.Clear();
                using (_workingItems.LockOnCollectionChanged())
                {
                    // Names with no available item are skipped: "A;X;B" with no X yields A and B,
                    // in that order.
                    IList<string> workingItemNames = WorkingItemsParam.Value.Split(';').ToList();
                    foreach (string itemName in workingItemNames)
                    {
                        var item = _availableItems.TryGetItem(itemName);
                        if (item != null)
                        {
                            _workingItems.Add(item);
                        }
                    }
                }
                // If the old current item is missing from the rebuilt list, CurrentItem is not
                // reassigned here.
                ITopItem currentItem = _workingItems.TryGetItem(oldCurrentItem);
                if (currentItem != null)
                {
                    CurrentItem = currentItem;
                }

                
                if (DefaultItem == null)
                {
                    DefaultItem = _workingItems.TryGetItem(DefaultItemParam.Value);

                    if (CurrentItem == null)
                    {
                        CurrentItem = DefaultItem;
                    }
                }
                 isReload = true;

            }

            return isReload;
        }

        /// <summary>
        /// Example: a value of "2" gives 2; "" or "two" gives null.
        /// </summary>
        private void OnResultDigitsChanged(object sender, EventArgs e)
        {
            int digits = 0;
            string s = _params[MeasureParam.ResultDigitsKey].Value;
            if (!String.IsNullOrEmpty(s) && int.TryParse(s, out digits))
            {
                ResultDigits = digits;
            }
            else
            {
                ResultDigits = null;
            }
        }


        /// <summary>
        /// The list build runs only once, guarded by _isInitialized. The fallback of CurrentItem to
        /// DefaultItem runs on every call.
        /// </summary>
        internal void Initialize()
        {
            if (!_isInitialized)
            {
                using (_workingItems.LockOnCollectionChanged())
                {
                    using (_availableItems.LockOnCollectionChanged())
                    {
                        // Available items are rebuilt from the metas; null metas are skipped, and
                        // each item is a TopItem owned by this folder.
                        _availableItems.Clear();

                        foreach (var meta in AvailableItemMetas)
                        {
                            if (meta != null)
                            {
                                _availableItems.Add(new TopItem(meta, this));
                            }
                        }
                    }

                    // Empty entries are dropped here, so "A;;B" gives A and B; unknown names are
                    // skipped below.
                    string[] workingMetas = WorkingItemsParam.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string item in workingMetas)
                    {
                        ITopItem i = AvailableItems.TryGetItem(item);
                        if (i != null)
                        {
                            _workingItems.Add(i);
                        }
                    }

                    // The default is looked up among working items by the param's name; no match
                    // leaves DefaultItem null.
                    DefaultItem = _workingItems.TryGetItem(DefaultItemParam.Value);
                }
                _isInitialized = true;
            }

            if (CurrentItem == null)
            {
                CurrentItem = DefaultItem;
            }
        }


        public void AddItems()
        {
        }

        public void RemoveItems()
        {
        }

        /// <summary>
        /// A null item is ignored. Adding fires OnAvailableItemsChanged, which records the item's
        /// Meta.
        /// </summary>
        public void AddItem(ITopItem item)
        {
            if (item != null)
            {
                _availableItems.Add(item);
            }
        }

        /// <summary>
        /// The item is also taken out of the working list, so it cannot stay working once
        /// unavailable.
        /// </summary>
        public void RemoveItem(ITopItem item)
        {
            if (item != null)
            {
                if (_availableItems.Contains(item))
                {
                    _availableItems.Remove(item);
                }

                if (_workingItems.Contains(item))
                {
                    _workingItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Removed items leave the working list and have their metas dropped from
        /// AvailableItemMetas. Added items contribute their meta once, with no duplicates. The
        /// change is then forwarded to subscribers inside the lock.
        /// </summary>
        private void OnAvailableItemsChanged(object sender, CollectionChangedArgs<ITopItem> e)
        {
            using (_workingItems.LockOnCollectionChanged())
            {
                foreach (TopItem item in e.RemovedItems)
                {
                    if (_workingItems.Contains(item))
                    {
                        _workingItems.Remove(item);
                    }

                    if (AvailableItemMetas.Contains(item.Meta))
                    {
                        AvailableItemMetas.Remove(item.Meta);
                    }
                }

                foreach (IMeasureItem item in e.AddedItems)
                {
                    if (!AvailableItemMetas.Contains(item.Meta))
                    {
                        AvailableItemMetas.Add(item.Meta);
                    }
                }
                if (AvailableItemsChanged != null)
                {
                    AvailableItemsChanged(this, e);
                }
            }
        }

        private void OnWorkingItemsChanged(object sender, CollectionChangedArgs<ITopItem> e)
        {
            if (WorkingItemsChanged != null)
            {
                WorkingItemsChanged(this, e);
            }

            // When the default item leaves and is not re-added, the fallback is the item named by
            // the param's DefaultValue, then the first working item, then null for an empty list.
            if (e.RemovedItems.Contains(DefaultItem) && !e.AddedItems.Contains(DefaultItem))
            {
                DefaultItem = _workingItems.TryGetItem(DefaultItemParam.DefaultValue) ?? _workingItems.FirstOrDefault();
            }
        }

        private void OnDefaultItemChanged()
        {
            if (DefaultItemChanged != null)
            {
                DefaultItemChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The old item is deactivated before the new one is activated and then initialized.
        /// </summary>
        private void OnCurrentItemChanging(ITopItem newItem)
        {
            if (CurrentItem != null)
            {
                CurrentItem.OnDeActivate();
            }

            if (newItem != null)
            {
                newItem.OnActivate();
                newItem.Initialize(null);
            }
        }

        private void OnCurrentItemChanged()
        {
            if (CurrentItemChanged != null)
            {
                CurrentItemChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Only TopItem instances take part; other ITopItem implementations are skipped.
        /// </summary>
        internal void Register(bool isRegister)
        {
            foreach (ITopItem item in AvailableItems)
            {
                TopItem topItem = item as TopItem;
                if (topItem != null)
                {
                    topItem.Register(isRegister);
                }
            }
        }

        /// <summary>
        /// Returns a new list holding Clone(true) of each meta, so callers can change it without
        /// touching AvailableItemMetas.
        /// </summary>
        internal IList<ItemMeta> CloneItemMetas()
        {
            List<ItemMeta> metas = new List<ItemMeta>();
            foreach (var item in AvailableItemMetas)
            {
                metas.Add(item.Clone(true));
            }
            return metas;
        }
    }
}
