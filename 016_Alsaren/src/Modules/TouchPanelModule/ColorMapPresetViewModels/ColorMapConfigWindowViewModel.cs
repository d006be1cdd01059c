/*
 * Backs the modal window where the user edits a mode's working color maps, an ordered list of at
 * most eight chosen from a categorized catalog. OnActive fetches the config function, remembers
 * the map currently on display, and builds WorkingColorMaps and ColorMapCategories. Selecting a
 * catalog entry previews it, sets the Add/Remove button's state and syncs the highlighted index in
 * ChoosenColorMaps. Add/Remove and drag-and-drop edit WorkingColorMaps, and UpdateChoicesColorMaps
 * mirrors that list into the translated ChoosenColorMaps. Save writes the values back to the
 * function. Exiting to scan asks about unsaved changes, and deactivation previews a map that is
 * still in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.AdditionalFeatures;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Services.InputServices;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels
{
    public class ColorMapConfigWindowViewModel : ModalUiViewModel
    {
        #region Varialbles

        /// <summary>
        /// Resolved in OnActive. Save and OnDeActive check it for null, while PreviewColorMap,
        /// InitializeViewModels and IsWorkingColorMapsChanged use it directly.
        /// </summary>
        private ColorMapConfigFunction _colorMapConfigFunction;
        /// <summary>
        /// Compared against the active visual's mode in IsModeChanged.
        /// </summary>
        private IMode _lastActiveMode;
        private const string _mapName = "Map";
        private ColorMapViewModel _currentSelecteitem;
        private ColorMapCategoryViewModel _currentSelecteCategoryItem;
        /// <summary>
        /// The button's Description doubles as its state: OnExecuteAddRemove checks whether it ends
        /// with this text to choose between adding and removing.
        /// </summary>
        private const string AddDescription = "Add";
        private const string RemoveDescription = "Delete";
        /// <summary>
        /// Position in ChoosenColorMaps; OnActive resets it to -1, meaning no entry.
        /// </summary>
        private int _selecteIndex;
        /// <summary>
        /// The map on display when the window opened. Save and the exit path use it to decide
        /// whether the display must switch to a map that is still kept.
        /// </summary>
        private string _defaultSelectedMap;

        #endregion

        #region Properties

        public ObservableCollection<ColorMapCategoryViewModel> ColorMapCategories { get; private set; }

        /// <summary>
        /// Ordered working list; its order is the order shown in ChoosenColorMaps and the order
        /// passed to the function on Save.
        /// </summary>
        public ObservableCollection<ColorMapViewModel> WorkingColorMaps { get; private set; }

        public string MapName
        {
            get { return _mapName; }
        }

        public ButtonCommand SaveAndExit { get; private set; }

        public ButtonCommand AddRemove { get; private set; }

        public Command ItemDroppedCommand { get; private set; }

        public ICommand ColorMapItemSelectedChanged { get; private set; }

        public ICommand ChoosenColorMapSelectedChanged { get; private set; }

        /// <summary>
        /// Translated names of WorkingColorMaps in the same order, rebuilt by
        /// UpdateChoicesColorMaps.
        /// </summary>
        public ObservableCollection<string> ChoosenColorMaps { get; private set; }

        /// <summary>
        /// Indexes 0 to 7 also select the matching catalog entry. Other values, such as -1, are
        /// only stored and notified. Eight is the working-list limit also used by
        /// UpdateAddRemoveButtonState and OnActive.
        /// </summary>
        public int SelecteIndexInChoosenColorMaps
        {
            get { return _selecteIndex; }
            set
            {
                _selecteIndex = value;
                if (_selecteIndex > -1 && _selecteIndex < 8)
                {
                    OnExcuteChoosenColormapSelectedChanged(ChoosenColorMaps[_selecteIndex]);
                }
                RaisePropertyChanged(() => SelecteIndexInChoosenColorMaps);
            }
        }

        /// <summary>
        /// Switching to another category clears the selection in every other category, so only one
        /// category can show a selected map. Assigning the same category does nothing.
        /// </summary>
        public ColorMapCategoryViewModel CurrentSelecteCategoryItem
        {
            get { return _currentSelecteCategoryItem; }
            set
            {
                if (_currentSelecteCategoryItem != value)
                {
                    foreach (ColorMapCategoryViewModel categoryViewModel in ColorMapCategories)
                    {
                        if (!categoryViewModel.Equals(value))
                        {
                            foreach (ColorMapViewModel colorMap in categoryViewModel.ColorMaps)
                            {
                                if (colorMap.IsSelected)
                                    colorMap.IsSelected = false;
                            }
                        }
                    }
                    _currentSelecteCategoryItem = value;
                }
            }
        }

        public ColorMapViewModel CurrentSelecteColorMapItem
        {
            get { return _currentSelecteitem; }
            set { _currentSelecteitem = value; }
        }

        /// <summary>
        /// Compares the active visual's current mode with the remembered mode; it is false when the
        /// probe manager service is missing.
        /// </summary>
        public bool IsModeChanged
        {
            get
            {
                IProbeManager probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                if (probeManager != null)
                {
                    IVisual visual = probeManager.ScanImage.ActiveVisual;
                    return _lastActiveMode != visual.ActiveMode;
                }
                return false;
            }
        }

        #endregion

        #region Constructors

        public ColorMapConfigWindowViewModel()
        {
            SaveAndExit = new ButtonCommand(@"ConfirmExit", OnExecuteSaveAndExit) {Description = @"ConfirmExit", IsEnabled = true, Icon = IconEnum.YellowMeasureSetCancel};
            // The button starts in Add state; UpdateAddRemoveButtonState and OnActive adjust it
            // later.
            AddRemove = new ButtonCommand(AddDescription, OnExecuteAddRemove) { Description = AddDescription, IsEnabled = true, Icon = IconEnum.YellowMeasureSetCancel };
            ItemDroppedCommand = new Command("ItemDropped", OnItemDroppedCommandExecuted);
            ColorMapCategories = new ObservableCollection<ColorMapCategoryViewModel>();
            WorkingColorMaps = new ObservableCollection<ColorMapViewModel>();

            ChoosenColorMaps = new ObservableCollection<string>();
        }

        /// <summary>
        /// Moves a dragged working map to its drop position and rebuilds the chosen list. For
        /// example, [A,B,C] dragged from 0 to 2 removes A to give [B,C], then inserts at 2 to give
        /// [B,C,A]. The move runs only when the drop source's DataContext is a window model of this
        /// type.
        /// </summary>
        private void OnItemDroppedCommandExecuted(object obj)
        {
            ItemDroppedEventArgs arg = obj as ItemDroppedEventArgs;

            if (arg != null && arg.CurrentIndex >= 0 && arg.PreviousIndex >= 0 && arg.CurrentIndex != arg.PreviousIndex)
            {
                int previousIndex = arg.PreviousIndex;//当前托动的Item之前的位置
                int currentIndex = arg.CurrentIndex;//托动之后的位置

                ColorMapConfigWindowViewModel vm =
                    ((FrameworkElement)arg.Source).DataContext as ColorMapConfigWindowViewModel;
                if (vm != null)
                {
                    ColorMapViewModel item = WorkingColorMaps[previousIndex];
                    WorkingColorMaps.Remove(item);
                    WorkingColorMaps.Insert(currentIndex, item);
                    UpdateChoicesColorMaps();
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Matches catalog entries whose Description ends with the chosen name. Each match is
        /// selected, and the last one becomes the current item. Setting IsSelected to true fires
        /// OnColorMapSelecteChanged for entries that were not already selected.
        /// </summary>
        private void OnExcuteChoosenColormapSelectedChanged(string selecteItem)
        {
            if (selecteItem != null && !String.IsNullOrEmpty(selecteItem))
            {
                foreach (ColorMapCategoryViewModel categoryViewModel in ColorMapCategories)
                {
                    foreach (ColorMapViewModel colorMap in categoryViewModel.ColorMaps)
                    {
                        if (colorMap.Description.EndsWith(selecteItem))
                        {
                            colorMap.IsSelected = true;
                            CurrentSelecteColorMapItem = colorMap;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only when an entry becomes selected; deselection events are ignored.
        /// </summary>
        private void OnColorMapSelecteChanged(object sender, EventArgs e)
        {
            ColorMapViewModel vm = sender as ColorMapViewModel;
            if (vm != null && vm.IsSelected)
            {
                CurrentSelecteColorMapItem = vm;

                foreach (ColorMapCategoryViewModel categoryViewModel in ColorMapCategories)
                {
                    foreach (ColorMapViewModel colorMap in categoryViewModel.ColorMaps)
                    {
                        // Deselects entries in other categories by a suffix test on the category
                        // name, so it complements the CurrentSelecteCategoryItem setter for
                        // selections made directly on an entry.
                        if (colorMap.IsSelected && !colorMap.Category.EndsWith(vm.Category)) colorMap.IsSelected = false;
                    }
                }

                PreviewColorMap(vm.Value);
                UpdateAddRemoveButtonState(vm.Description);
                // This runs last so that the button state and preview are already set before the
                // chosen-list highlight moves.
                SyncSelectedInChoosenColorMaps(vm);

            }

        }

        /// <summary>
        /// Moves the highlight only when the index differs. The setter reselects the entry, which
        /// is already selected, so IsSelected does not change and the handler chain stops there.
        /// </summary>
        private void SyncSelectedInChoosenColorMaps(ColorMapViewModel selectedColorMap)
        {
            if (selectedColorMap != null && ChoosenColorMaps.Contains(selectedColorMap.Description))
            {
                int indexOfSelectedMap = ChoosenColorMaps.IndexOf(selectedColorMap.Description);
                if (indexOfSelectedMap != _selecteIndex)
                {
                    SelecteIndexInChoosenColorMaps = indexOfSelectedMap;
                }
            }
        }

        private void OnExecuteSaveAndExit(object e)
        {
            Save();
            // Saves first, then closes through the base Cancel command.
            Cancel.Execute(null);
        }

        /// <summary>
        /// Collects raw values in working order. If the map on display was dropped, the first
        /// remaining map is previewed before saving; for example, with the default C and working
        /// list [A,B], A is previewed. An empty list is saved without any preview.
        /// </summary>
        private void Save()
        {
            if (_colorMapConfigFunction != null)
            {
                List<string> workingColorMaps = new List<string>();
                foreach (ColorMapViewModel colorMapViewModel in WorkingColorMaps)
                {
                    workingColorMaps.Add(colorMapViewModel.Value);
                }
                if (workingColorMaps.Count > 0 && !workingColorMaps.Contains(_defaultSelectedMap))
                {
                    PreviewColorMap(workingColorMaps[0]);
                }

                _colorMapConfigFunction.UpdateWorkingModeColorMaps(workingColorMaps);
            }
        }

        /// <summary>
        /// Adding puts the selected catalog instance itself into the working list, unless a working
        /// value already ends with its value. The button state is recomputed at once, so it flips
        /// to Remove. The catalog entry is then marked as working.
        /// </summary>
        private void OnExecuteAddRemove(object e)
        {
            if (CurrentSelecteColorMapItem != null)
            {
                if (AddRemove.Description.EndsWith(AddDescription))
                {
                    List<ColorMapViewModel> displayedColorMaps = new List<ColorMapViewModel>(WorkingColorMaps);
                    if (!displayedColorMaps.Exists(x => x.Value.EndsWith(CurrentSelecteColorMapItem.Value)))
                    {
                        WorkingColorMaps.Add(CurrentSelecteColorMapItem);
                        UpdateAddRemoveButtonState(CurrentSelecteColorMapItem.Description);

                        foreach (ColorMapCategoryViewModel colorMapCategory in ColorMapCategories)
                        {
                            if (colorMapCategory.Category.EndsWith(CurrentSelecteColorMapItem.Category))
                            {
                                foreach (ColorMapViewModel colorMap in colorMapCategory.ColorMaps)
                                {
                                    if (colorMap.Value.EndsWith(CurrentSelecteColorMapItem.Value))
                                    {
                                        colorMap.IsWorking = true;
                                    }
                                }
                            }

                        }
                    }

                }
                else
                {
                    // Removing takes the last working entry whose value ends with the selected
                    // value, resets the button to disabled Add, and unmarks and deselects the
                    // matching catalog entry.
                    ColorMapViewModel vm = null;
                    foreach (ColorMapViewModel colorMapViewModel in WorkingColorMaps)
                    {
                        if (colorMapViewModel.Value.EndsWith(CurrentSelecteColorMapItem.Value))
                        {
                            vm = colorMapViewModel;
                        }
                    }

                    if (vm != null)
                    {
                        WorkingColorMaps.Remove(vm);
                        UpdateAddRemoveButtonState(null);

                        foreach (ColorMapCategoryViewModel colorMapCategory in ColorMapCategories)
                        {
                            if (CurrentSelecteColorMapItem != null && colorMapCategory.Category.EndsWith(CurrentSelecteColorMapItem.Category))
                            {
                                foreach (ColorMapViewModel colorMap in colorMapCategory.ColorMaps)
                                {
                                    if (CurrentSelecteColorMapItem != null && colorMap.Value.EndsWith(CurrentSelecteColorMapItem.Value))
                                    {
                                        colorMap.IsWorking = false;
                                        colorMap.IsSelected = false;
                                    }
                                }
                            }
                        }
                    }
                }

                RaisePropertyChanged(() => WorkingColorMaps);
                RaisePropertyChanged(() => ColorMapCategories);
                // Runs in both branches, so ChoosenColorMaps always reflects the edited list
                // before the handler returns.
                UpdateChoicesColorMaps();

            }

        }

        /// <summary>
        /// Null input gives a disabled Add button. A name already in the working list gives an
        /// enabled Remove button. Any other name gives Add, disabled when eight maps are already
        /// working and enabled otherwise. Matching is by Description suffix.
        /// </summary>
        private void UpdateAddRemoveButtonState(string currentColorMaps = null)
        {
            List<ColorMapViewModel> displayedColorMaps = new List<ColorMapViewModel>(WorkingColorMaps);
            if (currentColorMaps != null)
            {
                if (displayedColorMaps.Find(x => x.Description.EndsWith(currentColorMaps)) == null)
                {
                    if (WorkingColorMaps.Count == 8)
                    {
                        AddRemove.Description = AddDescription;
                        AddRemove.IsEnabled = false;
                    }
                    else
                    {
                        AddRemove.Description = AddDescription;
                        AddRemove.IsEnabled = true;
                    }
                }
                else
                {
                    AddRemove.Description = RemoveDescription;
                    AddRemove.IsEnabled = true;
                }
            }
            else
            {
                AddRemove.Description = AddDescription;
                AddRemove.IsEnabled = false;
            }

            UpdateChoicesColorMaps();
        }


        /// <summary>
        /// Each preview is wrapped in an AuditTrial scope that formats the map value into its
        /// message.
        /// </summary>
        private void PreviewColorMap(string colorMapParamterValue)
        {
            using (new AuditTrial("Preview color map {0}", colorMapParamterValue))
            {
                _colorMapConfigFunction.PreviewColorMap(colorMapParamterValue);
            }

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Working entries are built as separate instances from the catalog entries, so later
        /// matching between the two lists goes by value suffix rather than by reference. The chosen
        /// list is rebuilt before the catalog exists.
        /// </summary>
        private void InitializeViewModels()
        {
            List<string> workingColorMaps = _colorMapConfigFunction.GetWorkingColorMaps();

            WorkingColorMaps.Clear();

            if (workingColorMaps != null)
            {
                foreach (string colormap in workingColorMaps)
                {
                    ColorMapViewModel vm = new ColorMapViewModel
                    {
                        Description =ColorMapConfigFunction.TranslateColorMapDescription(colormap),
                        Value = colormap
                    };
                    WorkingColorMaps.Add(vm);
                }
                RaisePropertyChanged(() => WorkingColorMaps);
            }

            UpdateChoicesColorMaps();
                
            Dictionary<string, IList<string>> categoryColorMaps = _colorMapConfigFunction.GetColorMapsWithCategories();

            ColorMapCategories.Clear();

            if (categoryColorMaps != null)
            {
                foreach (KeyValuePair<string, IList<string>> pair in categoryColorMaps)
                {
                    List<ColorMapViewModel> colorMaps = new List<ColorMapViewModel>();
                    foreach (string colorMap in pair.Value)
                    {
                        ColorMapViewModel colorMapVM = new ColorMapViewModel()
                        {
                            Description = ColorMapConfigFunction.TranslateColorMapDescription(colorMap),
                            Value = colorMap,
                            Category = pair.Key,
                            IsSelected = false,                           
                            IsWorking = workingColorMaps != null && workingColorMaps.Exists(x=> x.EndsWith(colorMap))
                        };

                        // Every catalog entry is created with IsSelected false, so the call below
                        // does not run during initialization.
                        colorMapVM.IsSelectedChanged += OnColorMapSelecteChanged;                  
                        if (colorMapVM.IsSelected)
                        {
                            OnColorMapSelecteChanged(colorMapVM, null);
                        }

                        colorMaps.Add(colorMapVM);
                    }

                    // The category's raw key stays in Category, and only its Description is
                    // translated.
                    ColorMapCategoryViewModel vm = new ColorMapCategoryViewModel(pair.Key, colorMaps) {Description = ColorMapConfigFunction.TranslateColorMapDescription(pair.Key)};
                    
                    ColorMapCategories.Add(vm);
                }

                RaisePropertyChanged(() => ColorMapCategories);
            }
        }

        /// <summary>
        /// Clears and refills ChoosenColorMaps only when the translated names differ, so an
        /// unchanged list raises no collection changes. After a refill, the highlight is moved back
        /// onto the current item.
        /// </summary>
        private void UpdateChoicesColorMaps()
        {
         
                List<string> translatedColorMaps = new List<string>();
                foreach (ColorMapViewModel colorMapViewModel in WorkingColorMaps)
                {
                    translatedColorMaps.Add(colorMapViewModel.Value);
                }

                if (ChoosenColorMaps.SequenceEqual(ColorMapConfigFunction.TranslateColorMapDescription(translatedColorMaps)) == false)
                {
                    ChoosenColorMaps.Clear();
                    ChoosenColorMaps.AddRange(ColorMapConfigFunction.TranslateColorMapDescription(translatedColorMaps));
                    SyncSelectedInChoosenColorMaps(CurrentSelecteColorMapItem);
                    RaisePropertyChanged(() => ChoosenColorMaps);
                }
            
        }

        #endregion

        #region Overrides of ModalUiViewModel

        /// <summary>
        /// Order matters here. The display map is captured before the lists are built, the function
        /// is flagged as configuring, and the highlight is cleared. A full list of eight then shows
        /// Remove disabled until an entry is selected.
        /// </summary>
        public override void OnActive()
        {
            IProbeManager probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager != null)
            {
                IVisual visual = probeManager.ScanImage.ActiveVisual;
                _colorMapConfigFunction =
                    visual.SupportedFunctions.TryGetItem("ColorMapConfigFunction") as ColorMapConfigFunction;
                if (_colorMapConfigFunction != null)
                {
                    _defaultSelectedMap = _colorMapConfigFunction.GetCurrentDisplayColorMap();
                    InitializeViewModels();
                    _colorMapConfigFunction.IsColorMapsConfiging = true;
                    SelecteIndexInChoosenColorMaps = -1;
                }
            }

            if (WorkingColorMaps.Count == 8)
            {
                AddRemove.Description = RemoveDescription;
                AddRemove.IsEnabled = false;
            }

            base.OnActive();
        }

        /// <summary>
        /// Previews the original display map if it is still in the working list, otherwise the
        /// first working map. Nothing is previewed for an empty list.
        /// </summary>
        private void SetDefaultMapSelctedOnExit()
        {
            if (WorkingColorMaps != null && WorkingColorMaps.Count > 0)
            {
                List<ColorMapViewModel> displayedColorMaps = new List<ColorMapViewModel>(WorkingColorMaps);

                ColorMapViewModel defaultMap = displayedColorMaps.Find(x => x.Value.EndsWith(_defaultSelectedMap));
                if (defaultMap != null)
                {
                    _colorMapConfigFunction.PreviewColorMap(defaultMap.Value);
                }
                else
                {
                    _colorMapConfigFunction.PreviewColorMap(WorkingColorMaps[0].Value);
                }
            }
        }

        /// <summary>
        /// Clears the configuring flag before restoring the preview.
        /// </summary>
        public override void OnDeActive()
        {
            if (_colorMapConfigFunction != null)
            {
                _colorMapConfigFunction.IsColorMapsConfiging = false;
                SetDefaultMapSelctedOnExit();
            }
            base.OnDeActive();
        }

        /// <summary>
        /// Offers three choices in one column and returns whichever the message box service
        /// reports; the caller handles null.
        /// </summary>
        private SelectionItem ShowExitMessageBox()
        {
            IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();

            List<SelectionItem> selections = new List<SelectionItem>()
			{
                new SelectionItem("ConfirmExit") { Description = "ConfirmExit" },
                new SelectionItem("ExitWithoutSave") { Description = "ExitWithoutSave" },
				new SelectionItem("Back") { Description = "Back" }
			};

            ChoicesViewModel<SelectionItem> choices = new ChoicesViewModel<SelectionItem>("MultiChoice")
            {
                Columns = 1,
                Rows = 3
            };
            choices.UpdateItems(selections.ToArray());
            SelectionItem result = messageBoxService.ShowMultiChoiceMessageBox("Question", "SettingChanged", choices, false);
            return result;
        }

        /// <summary>
        /// Asks only when the working list differs from the saved one. Back cancels the exit, and
        /// ConfirmExit saves before leaving. ExitWithoutSave or a null result leaves without
        /// saving.
        /// </summary>
        protected override void OnExitToScan(object arg2)
        {
            if (IsWorkingColorMapsChanged())
            {
                SelectionItem result = ShowExitMessageBox();

                if (result != null)
                {
                    if (result.Value == "Back")
                    {
                        return;
                    }
                    if (result.Value == "ConfirmExit")
                    {
                        Save();
                    }
                }
            }
            base.OnExitToScan(arg2);
        }

        /// <summary>
        /// Compares count and membership only, so a pure reorder does not count as a change. For
        /// example, saved [A,B] against working [B,A] returns false.
        /// </summary>
        private bool IsWorkingColorMapsChanged()
        {
            List<string> colormaps = _colorMapConfigFunction.GetWorkingColorMaps();
            if (colormaps.Count != WorkingColorMaps.Count)
            {
                return true;
            }

            foreach (ColorMapViewModel colorMapViewModel in WorkingColorMaps)
            {
                if (!colormaps.Contains(colorMapViewModel.Value))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion


    }
}
