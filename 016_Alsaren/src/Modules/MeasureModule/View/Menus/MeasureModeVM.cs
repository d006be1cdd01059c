/*
 * Builds the view-model tree for a measurement application: application, then modes, then folders,
 * then items. Activation drives all updates. When a view model's IsActive turns true it subscribes
 * to its model's events, rebuilds its child collection from the model, replays the model's current
 * selection and passes IsActive down to some or all children; turning false unsubscribes.
 * Selection runs both ways: the selection setters write the chosen view model's model object into
 * the model, and the model's change events map the model's current object back to the matching
 * view model. The folder view model also mirrors the state of an EFW method group. Item view
 * models form a tree that FindItemVM walks along a route of model items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.View.Menus
{
    /// <summary>
    /// Wraps one MeasureApplication and keeps CurrentMode matched to the application's current mode
    /// while active.
    /// </summary>
    public class MeasureAppViewModel : ActivableViewModel
    {
        private MeasureModeViewModel _currentMode;
        private readonly MeasureApplication _application;

        public IReadableList<MeasureModeViewModel> Modes { get; private set; }

        public MeasureModeViewModel CurrentMode
        {
            get { return _currentMode; }
            set
            {
                // The inequality check ends any round trip: writing the application's mode may
                // raise CurrentModeChanged, and the handler then looks up this same view model
                // again. Setting null clears only this view model's field and leaves the
                // application's mode as it was.
                if (_currentMode != value)
                {
                    _currentMode = value;
                    if (_currentMode != null)
                    {
                        _application.CurrentMode = _currentMode.Mode;
                    }
                    RaisePropertyChanged(() => CurrentMode);
                }
            }
        }

        public string ApplicationName { get; private set; }

        public string CategoryName { get; private set; }

        public MeasureAppViewModel(MeasureApplication app)
        {
            _application = app;
            ApplicationName = app.Description;
            CategoryName = app.Category;
            // One mode view model is created per model mode at construction. Nothing in this class
            // rebuilds the list afterwards.
            Modes = new NotificationList<MeasureModeViewModel>(app.Modes.Select(mode => new MeasureModeViewModel(mode)));
            // For example, category "A" and description "B" give "A B".
            Description = string.Format("{0} {1}", app.Category, app.Description);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                _application.CurrentModeChanged += OnCurrentModeChanged;
                // Runs the handler once right after subscribing, so CurrentMode reflects the
                // application's state at activation and not only later changes.
                OnCurrentModeChanged(this, EventArgs.Empty);
            }
            else
            {
                _application.CurrentModeChanged -= OnCurrentModeChanged;
            }

            // Every mode follows the application's activation, not only the current mode, so each
            // keeps its folder list synced while the application is active.
            foreach (var mode in Modes)
            {
                mode.IsActive = IsActive;
            }
        }

        private void OnCurrentModeChanged(object sender, EventArgs e)
        {
            CurrentMode = Modes.FirstOrDefault(mode => mode.Mode == _application.CurrentMode);
        }
    }

    /// <summary>
    /// Wraps one MeasureMode and mirrors its working folders and current folder. Of the folder view
    /// models, only CurrentFolder receives this view model's activation.
    /// </summary>
    public class MeasureModeViewModel : ActivableViewModel
    {
        private MeasureFolderViewModel _currentFolder;

        public MeasureMode Mode { get; private set; }

        public bool IsWorking
        {
            get { return Mode.IsWorking; }
        }

        public ObservableCollection<MeasureFolderViewModel> WorkingFolders { get; private set; }

        public MeasureFolderViewModel CurrentFolder
        {
            get { return _currentFolder; }
            set
            {
                // The previous folder is deactivated before the switch, so switching through this
                // setter leaves at most one folder active. Unlike the application view model,
                // setting null here also clears the model's current folder.
                if (_currentFolder != value)
                {
                    if (_currentFolder != null)
                    {
                        _currentFolder.IsActive = false;
                    }

                    _currentFolder = value;
                    if (_currentFolder != null)
                    {
                        Mode.CurrentFolder = _currentFolder.Folder;
                        _currentFolder.IsActive = true;
                    }
                    else
                    {
                        Mode.CurrentFolder = null;
                    }
                    RaisePropertyChanged(() => CurrentFolder);
                }
            }
        }

        public ButtonCommand EnterConfiguration { get; private set; }

        public Command SelectFolderCommand { get; private set; }

        public MeasureModeViewModel(MeasureMode mode)
        {
            Mode = mode;
            WorkingFolders = new ObservableCollection<MeasureFolderViewModel>();
            EnterConfiguration = new ButtonCommand("EnterConfiguration", OnEnterConfigurationExecuted)
            {
                Description="Setting",
            };
            // The command parameter is expected to be a folder view model. Executing it writes
            // only to the model; CurrentFolder follows through CurrentFolderChanged while this
            // mode is active.
            SelectFolderCommand = new Command("SelectFolderCommand", OnSelectFolderCommandExecuted) {Description="Select"};
            Description = Mode.ModeName;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                Mode.WorkingFoldersChanged += OnWorkingFoldersChanged;
                Mode.CurrentFolderChanged += OnCurrentFolderChanged;
                Mode.AssociateModeChanged += OnAssociateModeChanged;
                // The collection is cleared and the model's whole folder list is replayed through
                // the same handler that handles live changes. ToList takes a snapshot first.
                WorkingFolders.Clear();
                OnWorkingFoldersChanged(this, new CollectionChangedArgs<MeasureFolder>(null, Mode.WorkingFolders.ToList()));
                // Must run after the rebuild, because the lookup searches WorkingFolders.
                OnCurrentFolderChanged(this, EventArgs.Empty);
            }
            else
            {
                Mode.WorkingFoldersChanged -= OnWorkingFoldersChanged;
                Mode.CurrentFolderChanged -= OnCurrentFolderChanged;
                Mode.AssociateModeChanged -= OnAssociateModeChanged;
            }

            // Only the current folder is switched; other folder view models keep their own state.
            if (CurrentFolder != null)
            {
                CurrentFolder.IsActive = IsActive;
            }
        }

        private void OnSelectFolderCommandExecuted(object obj)
        {
            // A parameter that is not a folder view model, or a folder that is disabled, is
            // ignored.
            var vm = obj as MeasureFolderViewModel;
            if (vm != null && vm.IsEnabled)
            {
                Mode.CurrentFolder = vm.Folder;
            }
        }

        private void OnEnterConfigurationExecuted(object obj)
        {
            // When the service lookup returns null, the command does nothing.
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            if (uiService != null)
            {
                var configWindow = uiService.CreateWindow("MeasureConfigWindow", null);
                uiService.ShowUi(configWindow);
            }
        }

        private void OnWorkingFoldersChanged(object sender, CollectionChangedArgs<MeasureFolder> e)
        {
            // Applies the change to WorkingFolders, matching view models by their Folder and
            // creating new ones with the given lambda.
            ItemVMFactory.SyncCollection(WorkingFolders, vm => vm.Folder, folder => new MeasureFolderViewModel(folder), e);
        }

        private void OnCurrentFolderChanged(object sender, EventArgs e)
        {
            // If the model's current folder has no view model in WorkingFolders, this yields null,
            // and the setter then writes null back to Mode.CurrentFolder.
            CurrentFolder = WorkingFolders.FirstOrDefault(folder => folder.Folder == Mode.CurrentFolder);
        }

        private void OnAssociateModeChanged(object sender, EventArgs e)
        {
            // Re-reads both the mode name and IsWorking, since an associate-mode change may alter
            // both.
            Description = Mode.ModeName;
            RaisePropertyChanged(() => IsWorking);
        }
    }

    /// <summary>
    /// Wraps one MeasureFolder, mirroring its working items as TopItemVMs and its current item, and
    /// exposes the EFW method-group selection for the folder.
    /// </summary>
    public class MeasureFolderViewModel : ActivableViewModel
    {
        public MeasureFolder Folder { get; private set; }

        public ObservableCollection<TopItemVM> WorkingItems { get; private set; }

        public TopItemVM CurrentItem
        {
            // Not stored: each read searches WorkingItems for the view model whose Item is the
            // folder's current item, and returns null if none matches.
            get { return WorkingItems.FirstOrDefault(x => x.Item == Folder.CurrentItem); }
            set
            {
                // While a LockOnCurrentItemChanged transaction is open, the value is parked in the
                // transaction instead of being written to the folder.
                if (_currentItemChangeBreaker != null)
                {
                    _currentItemChangeBreaker.CurrentItem = value;
                }
                else if (value != null)
                {
                    Folder.CurrentItem = value.Item;
                }
                else
                {
                    Folder.CurrentItem = null;
                }
            }
        }

        private bool _showEfwMethodGroup;
        private CurrentItemSelectionTransaction _currentItemChangeBreaker;

        public MeasureFolderViewModel(MeasureFolder folder)
        {
            Folder = folder;
            WorkingItems = new ObservableCollection<TopItemVM>();
            Description = Folder.Name;
            // The EFW object is fetched once here; all later subscriptions and reads use this same
            // instance.
            _efw = ServiceManager.Instance.GetService<IMeasureService>().ObstetricDataProvider.EFW;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                Folder.WorkingItemsChanged += OnWorkingItemsChanged;
                Folder.CurrentItemChanged += OnCurrentItemChanged;
                // The folder's current item is captured before the rebuild, so it can be selected
                // again if the getter finds no match afterwards.
                var currentItem = Folder.CurrentItem;
                // Keeps CurrentItem writes made during the rebuild inside the transaction.
                using (LockOnCurrentItemChanged())
                {
                    WorkingItems.Clear();
                    OnWorkingItemsChanged(this,
                                          new CollectionChangedArgs<ITopItem>(null,
                                                                              Folder.WorkingItems.ToList()));
                    if (CurrentItem == null)
                    {
                        CurrentItem = WorkingItems.FirstOrDefault(x => x.Item == currentItem);
                    }
                }
                // Raises CurrentItem once the lock is released, so bindings read the rebuilt
                // state.
                OnCurrentItemChanged(this, EventArgs.Empty);
                // Visibility of the method group depends on the service state, so state changes
                // trigger a recompute.
                ServiceManager.Instance.GetService<IMeasureService>().StateChanged += OnMeasureServiceStateChanged;


                _efw.AutoMethodChanged += OnEfwAutoMethodChanged;
                _efw.MethodGroupChanged += OnEfwMethodGroupChanged;
                _efw.WorkingMethodChanged += OnEfwWorkingMethodChanged;
                // The handlers are called once to load the initial state. The method-group handler
                // must run before the working-method handler, because the latter indexes into
                // EFWMethodGroupItems, which the group handler builds.
                OnEfwAutoMethodChanged(null, null);
                OnEfwMethodGroupChanged(null, null);
                OnEfwWorkingMethodChanged(null, null);

            }
            else
            {
                ServiceManager.Instance.GetService<IMeasureService>().StateChanged -= OnMeasureServiceStateChanged;
                _efw.AutoMethodChanged -= OnEfwAutoMethodChanged;
                _efw.MethodGroupChanged -= OnEfwMethodGroupChanged;
                _efw.WorkingMethodChanged -= OnEfwWorkingMethodChanged;
                Folder.WorkingItemsChanged -= OnWorkingItemsChanged;
                Folder.CurrentItemChanged -= OnCurrentItemChanged;
                // On deactivation, every item view model is also deactivated.
                foreach (var item in WorkingItems)
                {
                    item.IsActive = false;
                }
            }
        }

        private void OnWorkingItemsChanged(object sender, CollectionChangedArgs<ITopItem> e)
        {
            // After syncing, visibility is recomputed, because it depends on the working item
            // names.
            ItemVMFactory.SyncCollection(WorkingItems, vm => vm.Item, item => new TopItemVM(item), e, true);
            UpdateEFWGroupVisibility();
        }

        private void OnCurrentItemChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CurrentItem);
        }


        #region efw 
        private void OnMeasureServiceStateChanged(object sender, Infrastructure.CustomEventArgs.NotifyEventArgs<Alsaren.Models.Base.BaseState> e)
        {
            UpdateEFWGroupVisibility();
        }


        /// <summary>
        /// Shows the group only while the measure service is Running and at least one working
        /// item's name appears among the dependent items of any candidate method. For example, with
        /// candidates depending on {P,Q} and {R}, the working items {Q} show the group and {S} hide
        /// it.
        /// </summary>
        private void UpdateEFWGroupVisibility()
        {
            var service = ServiceManager.Instance.GetService<IMeasureService>();
            if (service.State != MeasurementStatus.Running)
            {
                ShowEFWMethodGroup = false;
                return;
            }
  
            var isVisible = false;
            // Collects the union of dependent item names without duplicates.
            var itemList = new List<string>();
            foreach (var type in _efw.MethodGroup.CandidateMethods)
            {
                var dependentItems = _efw.MethodGroup.GetDependentItems(type);
                foreach (var i in dependentItems)
                {
                    if (!itemList.Contains(i))
                        itemList.Add(i);
                }
            }

            foreach (var item in Folder.WorkingItems)
            {
                if (itemList.Contains(item.Name))
                {
                    isVisible = true;
                    break;
                }

            }
            ShowEFWMethodGroup = isVisible;
         
        }

        private void OnEfwAutoMethodChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => AutoEFWCalculator);
        }

        /// <summary>
        /// Rebuilds the selection list with one SelectionItem per candidate, in candidate order and
        /// constructed with its index. Each item's description joins the dependent item names with
        /// commas.
        /// </summary>
        private void OnEfwMethodGroupChanged(object sender, EventArgs e)
        {
            UpdateEFWGroupVisibility();
            var items = new NotificationList<SelectionItem>();
            var methods = _efw.MethodGroup.CandidateMethods;
            for (var i = 0; i < methods.Count; i++)
            {
                var dependentItems = _efw.MethodGroup.GetDependentItems(methods[i]);
                var sb = new System.Text.StringBuilder();
                foreach (var d in dependentItems)
                {
                    sb.Append(d).Append(",");
                }

                if (sb.Length > 0)
                {
                    // Drops the trailing comma: "P,Q," becomes "P,Q". A candidate with no
                    // dependents keeps an empty description.
                    sb.Remove(sb.Length - 1, 1);
                }
                items.Add(new SelectionItem(i) { Description = sb.ToString() });
            }
            EFWMethodGroupItems = items;
            EFWMethodGroupName = _efw.MethodGroup.AuthorName;
        }

        private string _efwMethodGroupName;

        public string EFWMethodGroupName
        {
            get { return _efwMethodGroupName; }
            private set
            {
                if (_efwMethodGroupName != value)
                {
                    _efwMethodGroupName = value;
                    RaisePropertyChanged(() => EFWMethodGroupName);
                }
            }
        }

        private void OnEfwWorkingMethodChanged(object sender, EventArgs e)
        {
            // Maps the working method to a position in the list. This relies on
            // EFWMethodGroupItems having the same order as CandidateMethods.
            var index = _efw.MethodGroup.CandidateMethods.IndexOf(_efw.WorkingMethod);
            if (index != -1)
            {
                CurrentEFWMethod = EFWMethodGroupItems[index];
            }
            else
            {
                CurrentEFWMethod = null;
            }
        }

        public bool ShowEFWMethodGroup
        {
            get { return _showEfwMethodGroup; }
            private set
            {
                if (_showEfwMethodGroup != value)
                {
                    _showEfwMethodGroup = value;
                    RaisePropertyChanged(() => ShowEFWMethodGroup);
                }
            }
        }

        /// <summary>
        /// Read live from the EFW object; OnEfwAutoMethodChanged raises the change notice.
        /// </summary>
        public bool AutoEFWCalculator
        {
            get { return _efw.AutoMethod; }
        }

        public IReadableList<SelectionItem> EFWMethodGroupItems { get; private set; }
        private readonly Primitives.EFW.EFW _efw;

        private SelectionItem _currentEfwMethod;

        public SelectionItem CurrentEFWMethod
        {
            get { return _currentEfwMethod; }
            set
            {
                if (_currentEfwMethod != value)
                {
                    _currentEfwMethod = value;
                    // The item's position in the list selects the candidate at the same index. A
                    // null or unknown item sets the working method to None instead.
                    var index = EFWMethodGroupItems.IndexOf(_currentEfwMethod);
                    if (index != -1)
                    {
                        _efw.MethodGroup.WorkingMethod = _efw.MethodGroup.CandidateMethods[index];
                    }
                    else
                    {
                        _efw.MethodGroup.WorkingMethod = ItemMetas.MeasureTypes.None;
                    }

                    RaisePropertyChanged(() => CurrentEFWMethod);
                }
            }
        }
        #endregion


        /// <summary>
        /// Reentrant: nested calls share one transaction and increase its Count. Each using block's
        /// Dispose decreases the count again.
        /// </summary>
        private IDisposable LockOnCurrentItemChanged()
        {
            if (_currentItemChangeBreaker == null)
            {
                _currentItemChangeBreaker = new CurrentItemSelectionTransaction(this);
            }

            _currentItemChangeBreaker.Count++;
            return _currentItemChangeBreaker;
        }

        /// <summary>
        /// Counts open holders and stores the CurrentItem assignments made while at least one
        /// holder is open.
        /// </summary>
        class CurrentItemSelectionTransaction : IDisposable
        {
            public int Count { get; set; }

            public TopItemVM CurrentItem { get; set; }

            private MeasureFolderViewModel _owner;

            public CurrentItemSelectionTransaction(MeasureFolderViewModel owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                // Only the disposal that brings Count to zero or below does the release steps. It
                // passes the parked item to the owner's CurrentItem setter, detaches itself from
                // the owner and drops its references.
                Count--;
                if (Count > 0)
                {
                    return;
                }

                _owner.CurrentItem = CurrentItem;
                _owner._currentItemChangeBreaker = null;
                CurrentItem = null;
                _owner = null;
            }
        }
    }

    /// <summary>
    /// Wraps one IMeasureItem. Its children live in InnerItems, shown read-only through Items.
    /// Activation subscribes to description-postfix changes and passes IsActive to every child.
    /// </summary>
    public class MeasureItemVM : ActivableViewModel
    {
        private bool _isSelected;

        public IMeasureItem Item { get; private set; }

        public ReadOnlyObservableCollection<MeasureItemVM> Items { get; private set; }

        protected ObservableCollection<MeasureItemVM> InnerItems { get; private set; }

        public  MeasureItemVM ParentItem { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            // The setter is internal, so only code in this assembly marks an item selected.
            internal set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public MeasureItemVM(IMeasureItem item, MeasureItemVM parentItem = null)
        {
            InnerItems = new ObservableCollection<MeasureItemVM>();
            // Items wraps InnerItems, so changes subclasses make to InnerItems show up in Items.
            Items = new ReadOnlyObservableCollection<MeasureItemVM>(InnerItems);
            Item = item;
            ParentItem = parentItem;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            
            if (IsActive)
            {
                Item.DescriptionPostfixChanged += OnDescriptionPostfixChanged;
                OnDescriptionPostfixChanged(Item, EventArgs.Empty);
            }
            else
            {
                Item.DescriptionPostfixChanged -= OnDescriptionPostfixChanged;
            }

            if (Items != null)
            {
                foreach (var item in Items)
                {
                    item.IsActive = IsActive;
                }
            }
        }

        private void OnDescriptionPostfixChanged(object sender, EventArgs e)
        {
            // For example, description "X" with postfix "2" gives "X(2)"; a null or empty postfix
            // gives just "X".
            if (string.IsNullOrEmpty(Item.DescriptionPostfix))
            {
                Description = Item.Description;
            }
            else
            {
                Description = string.Format("{0}({1})", Item.Description, Item.DescriptionPostfix);
            }
        }

        /// <summary>
        /// routedItems is a path of model items starting at this item. The base version only checks
        /// the first element and returns this even when the path continues.
        /// </summary>
        internal virtual MeasureItemVM FindItemVM(List<IMeasureItem> routedItems)
        {
            if (routedItems != null && routedItems.Count > 0 && routedItems[0] == Item)
            {
                return this;
            }

            return null;
        }
    }

    public abstract class MeasureItemVM<T> : MeasureItemVM where T : IMeasureItem
    {
        /// <summary>
        /// Holds the same object as Item, typed as T for subclasses.
        /// </summary>
        protected T InnerItem { get; private set; }

        protected MeasureItemVM(T item, MeasureItemVM parentItem=null) : base(item,parentItem)
        {
            InnerItem = item;
        }
    }

    public class ProtocolItemVM : MeasureItemVM<IProtocolItem>
    {
        public ProtocolItemVM(IProtocolItem item, MeasureItemVM parentItem = null)
            : base(item, parentItem)
        {
            // Child view models are built eagerly, in order, skipping null children. The factory
            // chooses each child's view-model type.
            foreach (var childItem in InnerItem.ChildItems.Where(x => x != null))
            {
                InnerItems.Add(ItemVMFactory.CreateItemViewModel(childItem, this));
            }
        }


        /// <summary>
        /// Walks one level down per call: for the path [this, child, grandchild] it removes the
        /// first element from the caller's list and asks the matching child with [child,
        /// grandchild]. If the second element is not a direct child, it returns null rather than
        /// this.
        /// </summary>
        internal override MeasureItemVM FindItemVM(List<IMeasureItem> routedItems)
        {
            if (routedItems != null && routedItems.Count > 0 && routedItems[0] == Item)
            {
                if (routedItems.Count > 1)
                {
                    var next = Items.FirstOrDefault(x => x.Item == routedItems[1]);
                    if (next != null)
                    {
                        routedItems.RemoveAt(0);
                        return next.FindItemVM(routedItems);
                    }
                }
                else
                {
                    return this;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Builds one view model per available method up front. Items shows only the children of the
    /// current working method.
    /// </summary>
    public class MultiMethodItemVM : MeasureItemVM<IMultiMethodItem>
    {
        private readonly List<MeasureItemVM> _methods;

        private MeasureItemVM _workingMethod;

        public MeasureItemVM WorkingMethod
        {
            get { return _workingMethod; }
            private set
            {
                if (_workingMethod != value)
                {
                    // The working method's children are copied into InnerItems each time the
                    // working method switches. A null working method leaves Items empty.
                    InnerItems.Clear();
                    _workingMethod = value;
                    if (_workingMethod != null)
                    {
                        foreach (var method in _workingMethod.Items)
                        {
                            InnerItems.Add(method);
                        }
                    }
                    RaisePropertyChanged(() => WorkingMethod);
                }
            }
        }

        public MultiMethodItemVM(IMultiMethodItem item, MeasureItemVM parentItem = null)
            : base(item, parentItem)
        {
            _methods = new List<MeasureItemVM>();
            foreach (var method in InnerItem.AvailableMethods)
            {
                _methods.Add(ItemVMFactory.CreateItemViewModel(method, this));
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                InnerItem.WorkingMethodChanged += OnWorkingMethodChanged;
                OnWorkingMethodChanged(this, EventArgs.Empty);
            }
            else
            {
                InnerItem.WorkingMethodChanged -= OnWorkingMethodChanged;
            }

            // Every method view model follows this item's activation, not only the working one.
            foreach (var vm in _methods)
            {
                vm.IsActive = IsActive;
            }
        }

        private void OnWorkingMethodChanged(object sender, EventArgs e)
        {
            // Yields null when no method view model wraps the model's working method.
            WorkingMethod = _methods.Find(x => x.Item == InnerItem.WorkingMethod);
        }

        internal override MeasureItemVM FindItemVM(List<IMeasureItem> routedItems)
        {
            // A path such as [this, workingMethod, x] skips the method level: the first element is
            // removed and the search continues from the working method. If that search stops at
            // the method itself, this item is returned in its place. Any other path falls back to
            // the base match.
            if (routedItems != null && routedItems.Count > 1 && routedItems[0] == Item && WorkingMethod != null && routedItems[1] == WorkingMethod.Item)
            {
                routedItems.RemoveAt(0);
                var next = WorkingMethod.FindItemVM(routedItems);
                return next == WorkingMethod ? this : next;
            }

            return base.FindItemVM(routedItems);
        }
    }
}
