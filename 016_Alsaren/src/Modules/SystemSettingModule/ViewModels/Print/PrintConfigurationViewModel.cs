/*
 * Drives the settings entry for one configurable key. It asks the print service which action is
 * bound to the key, then fills a drop-down whose first entry describes that binding and whose
 * other entries are the labels of the known action kinds. A private lookup table maps each action
 * type to its menu label, its detail window name and a translated description template. The
 * Details command opens the printer or store settings window for the current action; when that
 * window closes with Ok, the returned action replaces PressKeyAction and the drop-down is rebuilt.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Services.InputServices.KeyboardViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    ///<summary>
    ///打印配置数据模型
    ///</summary>
    public class PrintConfigurationViewModel : NamedViewModelBase
    {
        #region Public Properties
        ///<summary>
        ///打印配置选项项目
        ///</summary>
        public ObservableCollection<string> ConfigureOptions { get; private set; }

        ///<summary>
        ///打印配置键
        ///</summary>
        public PressKeyAction PressKeyAction { get; private set; }

        ///<summary>
        ///当前打印配置选项项目
        ///</summary>
        public string ConfigureOptionItem
        {
            get
            {
                return _configureOptionItem;
            }
            set
            {
                // Assigning the same string raises no PropertyChanged, so bound views refresh only
                // on a real change.
                if (_configureOptionItem == value)
                    return;

                _configureOptionItem = value;
                RaisePropertyChanged(() => ConfigureOptionItem);
            }
        }

        ///<summary>
        ///详细打印配置命令
        ///</summary>
        public ButtonCommand ConfigDetailCommand { get; private set; }

        ///<summary>
        ///显示细节类型
        ///</summary>
        public bool ShowDetailVisibility
        {
            get
            {
                return _showDetailVisibility;
            }
            set
            {
                if (_showDetailVisibility == value)
                    return;

                _showDetailVisibility = value;
                RaisePropertyChanged(() => ShowDetailVisibility);
            }
        }

        ///<summary>
        ///按键
        ///</summary>
        public string PressKey { get; private set; }

        ///<summary>
        ///存储设置数据
        ///</summary>
        public StoreSettingsViewModel StoreSettings
        {
            get
            {
                // Created on first access and cached, so the CloseViewRequested handler is
                // attached only once however often the property is read.
                if (_storeSettings == null)
                {
                    _storeSettings = new StoreSettingsViewModel();
                    _storeSettings.CloseViewRequested += delegate
                    {
                        // Only an Ok result replaces PressKeyAction, with a new StoreAction
                        // wrapping the edited configuration. The options are rebuilt on every
                        // close, so after a cancel the list is rebuilt from the unchanged action.
                        if (_storeSettings.Result == ModalUiViewModel.ModalUiResult.Ok)
                        {
                            PressKeyAction = new StoreAction()
                            {
                                StoreConfiguration = _storeSettings.StoreConfiguration
                            };
                        }

                        UpdateConfigurationOptions();
                    };
                }
                return _storeSettings;
            }
        }

        ///<summary>
        ///打印机设置数据
        ///</summary>
        public PrinterSettingsViewModel PrinterSettings
        {
            get
            {
                if (_printerSettings == null)
                {
                    _printerSettings = new PrinterSettingsViewModel();
                    _printerSettings.CloseViewRequested += delegate
                    {
                        if (_printerSettings.Result == ModalUiViewModel.ModalUiResult.Ok)
                        {
                            // An Ok close with no PrintConfiguration keeps the previous action;
                            // UpdateConfigurationOptions reads PrintConfiguration.PrinterName for
                            // print actions, so a print action without one could not be described.
                            if (_printerSettings.PrintAction.PrintConfiguration != null)
                            {
                                PressKeyAction = _printerSettings.PrintAction;
                            }
                        }

                        UpdateConfigurationOptions();
                    };
                }
                return _printerSettings;
            }
        }

        /// <summary>
        /// Starts true but is overwritten by UpdateConfiguration during construction.
        /// </summary>
        private bool _showDetailVisibility = true;
        private string _configureOptionItem;
        private PrinterSettingsViewModel _printerSettings = null;
        private StoreSettingsViewModel _storeSettings = null;
        private readonly IPrintService _printService;
        /// <summary>
        /// Built per instance, so the labels are translated when this view model is constructed.
        /// </summary>
        private readonly PrintConfigurationDatabase _printConfigurationDatabase;
        #endregion
        #region Constructor
        ///<summary>
        ///构造打印数据
        ///</summary>
        public PrintConfigurationViewModel(string title, string presskey)
            : base(presskey)
        {
            PressKey = presskey;

            _printService = ServiceManager.Instance.GetService<IPrintService>();
            _printConfigurationDatabase = new PrintConfigurationDatabase();

            ConfigureOptions = new ObservableCollection<string>();

            Description = title;

            ConfigDetailCommand = new ButtonCommand("ShowDetail", OnShowDetail)
            {
                Description = "Details"
            };
            //初始化查询配置
            UpdateConfiguration();
        }
        #endregion
        #region Public Method
        ///<summary>
        ///更新配置
        ///</summary>
        public void UpdateConfiguration()
        {
            // Overwrites whatever PressKeyAction held with the service's current binding for this
            // key. A null binding raises InvalidDataException, which later steps rely on because
            // they call PressKeyAction.GetType().
            PressKeyAction = _printService.GetPressKeyAction(PressKey);
            if (PressKeyAction == null)
                throw new InvalidDataException();

            //uilevel按键值和action没有配置关系时
            if ((PressKeyAction is FreezeAction || PressKeyAction is DoNothingAction ||
                PressKeyAction is PrintScreenShotAction))
            {
                ShowDetailVisibility = false;
            }
            else
            {
                ShowDetailVisibility = true;
            }

            UpdateConfigurationOptions();
        }
        #endregion
        #region Private Method
        //条目详细
        private void OnShowDetail(object obj)
        {
            // The table lookup uses exact type equality, so an action whose type is not itself
            // listed finds no entry and the command does nothing.
            var selectedConfig = _printConfigurationDatabase.GetPresskeyConfigurationByType(PressKeyAction.GetType());

            if (selectedConfig != null)
            { ConfigDetails(selectedConfig, PressKeyAction); }
        }

        //细节配置
        private void ConfigDetails(PrintConfigurationOptionItem configurationOption, PressKeyAction action)
        {
            // Exact type checks again. The printer window edits the action object itself, while
            // the store window receives the result of Clone() rather than the action's own
            // configuration; the bound StoreAction is replaced only on an Ok close.
            if (action.GetType() == typeof(PrintAction))
            {
                PrinterSettings.PrintAction = (PrintAction)action;
                CreateWindow(windowName: configurationOption.WindowName, dataContext: PrinterSettings);
            }
            else if (action.GetType() == typeof(StoreAction))
            {
                StoreSettings.StoreConfiguration = ((StoreAction)action).StoreConfiguration.Clone();
                CreateWindow(windowName: configurationOption.WindowName, dataContext: StoreSettings);
            }
        }

        //创建窗口
        private void CreateWindow(string windowName, object dataContext)
        {
            //获取UiService
            var uiService = ServiceManager.Instance.GetService<IUiService>();

            //创建窗口
            var uiElement = uiService.CreateWindow(windowName, dataContext);

            //显示窗口
            if (uiElement != null)
            {
                // When the UI service returns null for the window name, nothing is shown and no
                // error is raised.
                uiService.ShowUi(uiElement);
            }
        }
        ///更新配置选项
        private void UpdateConfigurationOptions()
        {
            //获取数据
            var config = _printConfigurationDatabase.GetPresskeyConfigurationByType(PressKeyAction.GetType());
            // When the action type is not in the table, ConfigureOptions, the selection and the
            // detail flag are all left as they were.
            if (config != null)
            {
                ShowDetailVisibility = config.ShowConfigDetails;

                string selectedDescription;
                if ((PressKeyAction is PrintAction))
                {
                    // SelectedDescriptionKey is already a translated format string, and {0}
                    // receives the printer name; for example, a template "Print: {0}" with printer
                    // P1 gives "Print: P1".
                    selectedDescription = string.Format(config.SelectedDescriptionKey,
                        ((PrintAction)PressKeyAction).PrintConfiguration.PrinterName);
                }
                else if ((PressKeyAction is StoreAction))
                {
                    var storeConfiguration = ((StoreAction)PressKeyAction).StoreConfiguration;
                    // For store actions, {0} is filled with the file format label and {1} with the
                    // description of the storage destination.
                    selectedDescription = string.Format(config.SelectedDescriptionKey,
                        FileFormatViewModel.GetDescription(storeConfiguration.FileFormat),
                        new StoreDestinationViewModel(storeConfiguration.StoreDestination).Description);
                }
                else
                {
                    // The freeze, screenshot and do-nothing entries use their translated text
                    // without formatting.
                    selectedDescription = config.SelectedDescriptionKey;
                }

                // Gives the current-binding text followed by the table labels in table order:
                // print, store, freeze, screenshot, do-nothing.
                var options = _printConfigurationDatabase.PressKeyPrintDictionary.Select(p => p.Description).ToList();
                options.Insert(0, selectedDescription);

                ConfigureOptions.Clear();
                foreach (var option in options)
                {
                    // Skips exact duplicates, so when the selected text equals a menu label only
                    // the top occurrence is kept.
                    if (!ConfigureOptions.Contains(option))
                    {
                        ConfigureOptions.Add(option);
                    }
                }

                // The collection was just cleared, so the first entry added is always the
                // current-binding text, and that text becomes the selection.
                ConfigureOptionItem = ConfigureOptions.FirstOrDefault();
            }
        }
        #endregion

        /// <summary>
        /// A fixed table with one entry per action type, filled once in the constructor; each
        /// lookup returns the first match or null.
        /// </summary>
        private class PrintConfigurationDatabase
        {
            public IList<PrintConfigurationOptionItem> PressKeyPrintDictionary { get; private set; }

            public PrintConfigurationDatabase()
            {
                PressKeyPrintDictionary = new List<PrintConfigurationOptionItem>();
                InitializeData();
            }

            private void InitializeData()
            {
                // The print and store labels get a trailing "..." after their translated text; all
                // labels are translated once, here.
                var prinfMenu = string.Format("{0}...", TranslateHelper.Translate("Print"));
                var storeMenu = string.Format("{0}...", TranslateHelper.Translate("Store"));
                var doNothingMenu = TranslateHelper.Translate("Donothing");
                var setFreezeMenu = TranslateHelper.Translate("SwitchFreeze");

                PressKeyPrintDictionary.Add(new PrintConfigurationOptionItem(prinfMenu, typeof(PrintAction), "PrintSettingsWindow", "PrintToConfiguration"));
                PressKeyPrintDictionary.Add(new PrintConfigurationOptionItem(storeMenu, typeof(StoreAction), "StoreSettingsWindow", "StoretoConfiguration"));
                // An empty window name makes ShowConfigDetails false for this entry, and for the
                // next two as well.
                PressKeyPrintDictionary.Add(new PrintConfigurationOptionItem(setFreezeMenu, typeof(FreezeAction), string.Empty, "SwitchFreeze"));
                PressKeyPrintDictionary.Add(new PrintConfigurationOptionItem(TranslateHelper.Translate("PrintScreen"), typeof(PrintScreenShotAction), string.Empty, "PrintScreen"));
                // The do-nothing entry passes its already translated label as the description key,
                // and the item constructor translates it once more.
                PressKeyPrintDictionary.Add(new PrintConfigurationOptionItem(doNothingMenu, typeof(DoNothingAction), string.Empty, doNothingMenu));
            }

            public PrintConfigurationOptionItem GetPresskeyConfigurationByType(Type type)
            {
                return PressKeyPrintDictionary.FirstOrDefault(p => p.ActionType == type);
            }

            /// <summary>
            /// Matches the label string exactly, returning the first hit or null.
            /// </summary>
            public PrintConfigurationOptionItem GetPresskeyConfigurationByDescription(string description)
            {
                return PressKeyPrintDictionary.FirstOrDefault(p => p.Description == description);
            }
        }

        public class PrintConfigurationOptionItem
        {
            public string Description { get; private set; }
            public string WindowName { get; private set; }
            public Type ActionType { get; private set; }
            public string SelectedDescriptionKey { get; private set; }
            /// <summary>
            /// Derived on every read, so an entry offers details only when it names a window.
            /// </summary>
            public bool ShowConfigDetails { get { return !string.IsNullOrEmpty(WindowName); } }

            public PrintConfigurationOptionItem(string description, Type actionType, string windowName, string selectedDescriptionKey)
            {
                Description = description;
                ActionType = actionType;
                WindowName = windowName;
                // Only the description key is translated here; Description is stored as given, so
                // callers pass labels they have already translated.
                SelectedDescriptionKey = TranslateHelper.Translate(selectedDescriptionKey);
            }
        }
    }
}
