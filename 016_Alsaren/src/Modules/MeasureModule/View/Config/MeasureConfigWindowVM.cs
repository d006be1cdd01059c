/*
 * Drives the modal measurement configuration window. When IMeasureService has a working
 * application with a current mode, construction wraps that application in a ConfigApplication and
 * creates three panels in a fixed order: ConfigFolders, ConfigAvailableItems and
 * Measure.AddRemove. OnActive loads every panel and selects the ConfigAvailableItems panel, and
 * OnDeActive unloads them all. The save, cancel and exit paths all act on that one
 * ConfigApplication. The SelectAll and UnSelect buttons act on the category selected in the
 * Measure.AddRemove panel, and at most one of them is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Config;
using Alsaren.Modules.MeasureModule.View.Config;

namespace Alsaren.Modules.MeasureModule.View.Config
{
    public class MeasureConfigWindowVM : ModalUiViewModel
    {
        #region Panels

        public const string Panel1 = "ConfigFolders";
        public const string Panel2 = "ConfigAvailableItems";
        public const string Panel3 = "Measure.AddRemove";

        #endregion

        #region Fields

        private readonly IMeasureService _measureService;
        private ConfigApplication _application;
        private ConfigFoldersPanelVM _configFoldersPanelVM;
        /// <summary>
        /// _workingItemsVM holds the Panel2 panel and _configModePanelVM the Panel3 panel; both are
        /// ConfigModePanelVM, and only the Panel3 one drives SelectAll and UnSelect.
        /// </summary>
        private ConfigModePanelVM _workingItemsVM;
        private ConfigModePanelVM _configModePanelVM;
        private ConfigPanelBaseVM _selectedPanel;

        #endregion

        #region Properties
        public IList<ConfigPanelBaseVM> ConfigPanels { get; private set; }

        public ButtonCommand SelectAll { get; private set; }
        public ButtonCommand UnSelect { get; private set; }
        public ButtonCommand SaveAndExit { get; private set; }
        public ButtonCommand Exit { get; private set; }

         /// <summary>
         /// Finds the ConfigApplication mode with the same ModeType as the service's current mode;
         /// null when the service, its working application or its current mode is missing.
         /// </summary>
         public ConfigMode SelectedMode
         {
             get
             {
                 if (_measureService != null && _measureService.WorkingApplication != null && _measureService.WorkingApplication.CurrentMode != null)
                 {
                     var mode = _measureService.WorkingApplication.CurrentMode;
                     return _application.Modes.TryGetItem(mode.ModeType);
                 }
                 return null;
             }
        }

        /// <summary>
        /// Produces the translated application description and mode name joined as "A &gt; B". It
        /// also needs a current folder, though the folder is not part of the text, and it returns
        /// an empty string otherwise.
        /// </summary>
        public string Title
        {
            get
            {
                if (_measureService != null && _measureService.WorkingApplication != null &&
                    _measureService.WorkingApplication.CurrentMode != null &&
                    _measureService.WorkingApplication.CurrentMode.CurrentFolder != null)
                {
                    return string.Format("{0} > {1}",
                                         TranslateHelper.Translate(_measureService.WorkingApplication.Description, true, false),
                                         TranslateHelper.Translate(_measureService.WorkingApplication.CurrentMode.ModeName, true, false));
                }
                return string.Empty;
            }
        }

        public ConfigPanelBaseVM SelectedPanel
        {
            get { return _selectedPanel; }
            set
            {
                // Picking the same panel again does nothing. A real change updates button
                // visibility and, when the Panel2 panel becomes selected, reloads its selected
                // folder's working items.
                if (_selectedPanel != value)
                {
                    _selectedPanel = value;
                    RaisePropertyChanged(() => SelectedPanel);

                    UpdateSelectAndUnselectButtonState();

                    if (_selectedPanel == _workingItemsVM)
                    {
                        if (_workingItemsVM.SelectedFolder != null)
                        {
                            _workingItemsVM.SelectedFolder.WorkingItemsPanelVM.Refresh();
                        }
                    }
                }
            }
        }

        public ConfigApplication Application { get { return _application; } }

        public ICommand SelectedPanelChangedCommand { get; private set; }

        

        #endregion

        #region Constructors

        public MeasureConfigWindowVM()
        {
            SelectedPanelChangedCommand = new Command("SelList", OnSelectedPanelChanged);
            InitializeButtons();

            // ConfigPanels must exist before Initialize appends to it. InitializeButtons can
            // change Submit because the base constructor has already run.
            ConfigPanels = new List<ConfigPanelBaseVM>();

            _measureService = ServiceManager.Instance.GetService<IMeasureService>();

            Initialize();
        }

        private void InitializeButtons()
        {
            // Both selection buttons start hidden; UpdateSelectAndUnselectButtonState decides
            // which one to show.
            SelectAll = new ButtonCommand("SelectAll", OnSelectAllExecute, null)
                             {
                                 IsEnabled = true, Description = "SelectAll", Icon = IconEnum.SelectAll, IsVisible = false
                             };

            UnSelect = new ButtonCommand("UnSelect", OnUnSelectExecuted, null)
                            {
                                IsEnabled = true, Description = "UnSelect", Icon = IconEnum.ShakeOff, IsVisible = false
                            };

            Submit.Description = "Save";
            SaveAndExit = new ButtonCommand("SaveExit", OnExecuteSaveAndExit)
                               {
                                   Description = "SaveExit",
                                   Icon = IconEnum.Save
                               };
            Exit = new ButtonCommand("Exit", OnExecuteExit){Icon = IconEnum.Close};
        }
        #endregion

        #region Methods

        private void Initialize()
        {
            // Without a working application and current mode, _application and the three panel
            // fields stay null and ConfigPanels stays empty.
            if (_measureService != null && _measureService.WorkingApplication != null && _measureService.WorkingApplication.CurrentMode != null)
            {
                _application = new ConfigApplication(_measureService.WorkingApplication);

                // Each panel receives this window view model, which exposes the shared
                // ConfigApplication; OnActive and OnDeActive walk the panels in this insertion
                // order.
                _configFoldersPanelVM = new ConfigFoldersPanelVM(Panel1, this);
                ConfigPanels.Add(_configFoldersPanelVM);

                _workingItemsVM = new ConfigModePanelVM(Panel2, this);
                ConfigPanels.Add(_workingItemsVM);

                _configModePanelVM = new ConfigModePanelVM(Panel3, this);
                ConfigPanels.Add(_configModePanelVM);
            }
        }

        public override void OnActive()
        {
            base.OnActive();
            foreach (var vm in ConfigPanels)
            {
                vm.Load();
            }

            // Set only after every panel has loaded, so the setter's button update and refresh
            // work on loaded panels. If the same panel is still selected from an earlier
            // activation, the setter does nothing.
            SelectedPanel = _workingItemsVM;
        }

        public override void OnDeActive()
        {
            foreach (var vm in ConfigPanels)
            {
                vm.UnLoad();
            }
            base.OnDeActive();
        }

        /// <summary>
        /// Saves only; unlike OnExecuteSaveAndExit it does not call base.OnSubmit.
        /// </summary>
        protected override void OnSubmit(object obj)
        {
            _application.Save();
        }



        protected override void OnCancel(object obj)
        {
            // Cancels the ConfigApplication before handing over to the base cancel handling.
            _application.Cancel();
            base.OnCancel(obj);
        }

        private void OnSelectedPanelChanged(object parameter)
        {
            var menuItem = parameter as ConfigPanelBaseVM;
            if (menuItem != null)
            {
                SelectedPanel = menuItem;
                // Raises the notification even when the same panel is clicked again, which the
                // setter alone would skip.
                RaisePropertyChanged(() => SelectedPanel);
            }
        }

        /// <summary>
        /// Sets IsWorking on every item of the Measure.AddRemove panel's selected category and
        /// shows UnSelect instead of SelectAll. With no selected category, nothing changes.
        /// </summary>
        private void OnSelectAllExecute(object e)
        {
            if (_configModePanelVM.SelectedFolder.SelectedCategory != null)
            {
                foreach (var configItem in _configModePanelVM.SelectedFolder.SelectedCategory.ConfigItems)
                {
                    configItem.IsWorking = true;
                }

                SelectAll.IsVisible = false;
                UnSelect.IsVisible = true;
            }

        }

        /// <summary>
        /// Clears IsWorking on every item and shows SelectAll instead of UnSelect, the reverse of
        /// OnSelectAllExecute.
        /// </summary>
        private void OnUnSelectExecuted(object obj)
        {
            if (_configModePanelVM.SelectedFolder.SelectedCategory != null)
            {
                foreach (var configItem in _configModePanelVM.SelectedFolder.SelectedCategory.ConfigItems)
                {
                    configItem.IsWorking = false;
                }
                SelectAll.IsVisible = true;
                UnSelect.IsVisible = false;
            }
        }

        /// <summary>
        /// Shows one button only when the Panel3 panel is selected and its selected category has
        /// items, and hides both otherwise. The shown button changes only when it would do nothing.
        /// For example, with UnSelect shown and items [working, not working], UnSelect stays; it
        /// gives way to SelectAll only once no item is working. Likewise, SelectAll gives way to
        /// UnSelect once every item is working.
        /// </summary>
        public void UpdateSelectAndUnselectButtonState()
        {
            if (SelectedPanel != null &&
                SelectedPanel == _configModePanelVM &&
                _configModePanelVM.SelectedFolder != null &&
                _configModePanelVM.SelectedFolder.SelectedCategory != null &&
                _configModePanelVM.SelectedFolder.SelectedCategory.ConfigItems.Count > 0)
            {
                if (UnSelect.IsVisible)
                {
                    var workingItemVM = _configModePanelVM.SelectedFolder.SelectedCategory.ConfigItems.FirstOrDefault(x => x.IsWorking);
                    if (workingItemVM == null)
                    {
                        UnSelect.IsVisible = false;
                        SelectAll.IsVisible = true;
                    }
                    else
                    {
                        SelectAll.IsVisible = false;
                    }
                }
                else
                {
                    var workingItemVM = _configModePanelVM.SelectedFolder.SelectedCategory.ConfigItems.FirstOrDefault(x => !x.IsWorking);
                    if (workingItemVM == null)
                    {
                        UnSelect.IsVisible = true;
                        SelectAll.IsVisible = false;
                    }
                    else
                    {
                        SelectAll.IsVisible = true;
                    }
                }
            }
            else
            {
                SelectAll.IsVisible = false;
                UnSelect.IsVisible = false;
            }
        }

        

        #region SaveExit
        /// <summary>
        /// Saves first, then runs the base submit that the plain OnSubmit override leaves out.
        /// </summary>
        private void OnExecuteSaveAndExit(object obj)
        {
            _application.Save();
            base.OnSubmit(obj);
        }

        private void OnExecuteExit(object obj)
        {
            // Leaves through the base cancel only when ConfigApplication.Submit returns true;
            // ConfigApplication.Cancel is not called on this path.
            if(_application.Submit())
                base.OnCancel(obj);
        }
        #endregion
        #endregion
    }
}
