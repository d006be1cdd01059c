/*
 * Wraps one measurement configuration item for the settings window and exposes its outputs,
 * supported formulas and configurable arguments as child view models. The constructor builds every
 * collection and then calls LoadConfigItem, which fills them from the model and works out which
 * panels and buttons are shown. The select-all command uses EnableSelectAll as a toggle. The flag
 * decides whether the next click selects or clears every output, and the button label always names
 * that next action.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule.Config;

namespace Alsaren.Modules.MeasureModule.View.Config
{
    public class ConfigItemVM : ConfigItemVMBase<ConfigItem>
    {
        private bool _isShowOutputs;
        private bool _isShowDefaultMethod;
        private bool _isSelected;
        private bool _isShowFormulars;

        private bool _isShowConfigurableArgs;

        private bool _isShowSelectButton;
        private string _selectAllDescription;

        public ObservableCollection<ConfigItemVM> ItemVMs { get; private set; }
        
        public bool IsSelected
        {
            get { return _isSelected; }
            internal set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public bool IsShowOutputs
        {
            get { return _isShowOutputs; }
            set
            {
                if (_isShowOutputs != value)
                {
                    _isShowOutputs = value;
                    this.RaisePropertyChanged(() => IsShowOutputs);
                }
            }
        }

        public bool IsShowFormulars
        {
            get { return _isShowFormulars; }
            set
            {
                if (_isShowFormulars != value)
                {
                    _isShowFormulars = value;
                    this.RaisePropertyChanged(() => IsShowFormulars);
                }
            }
        }

        public bool IsShowDefaultMethod
        {
            get { return _isShowDefaultMethod; }
            set
            {
                if (_isShowDefaultMethod != value)
                {
                    _isShowDefaultMethod = value;
                    this.RaisePropertyChanged(() => IsShowDefaultMethod);
                }
            }
        }

        public ObservableCollection<OutputItemVM> Outputs { get; private set; }


        public IList<FormularItemVM> SupportFormulars { get; private set; }


        /// <summary>
        /// Maps the model's working formula to the FormularItemVM with the same name. The setter
        /// changes the model only when the model already has a working formula and the new value's
        /// name differs. It picks the model formula by that name, and a null value is ignored.
        /// </summary>
        public FormularItemVM WorkingFormular
        {
            get 
            {
                if (ConfigItem.WorkingFormular != null)
                    return this.SupportFormulars.FirstOrDefault(x => x.Name == this.ConfigItem.WorkingFormular.Name); 
                 else return null;   
            }
            set
            {
                if (this.ConfigItem.WorkingFormular != null &&
                   (value != null && this.ConfigItem.WorkingFormular.Name != value.Name))
                {
                    this.ConfigItem.WorkingFormular = this.ConfigItem.SupportFormulars.FirstOrDefault(x =>
                        x.Name == value.Name);
                }
            }
        }

        public ObservableCollection<ConfigurableArgItemVM> ConfigurableArgs { get; private set; }

        public bool IsShowConfigurableArgs
        {
            get { return _isShowConfigurableArgs; }
            protected set
            {
                if (_isShowConfigurableArgs != value)
                {
                    _isShowConfigurableArgs = value;
                    this.RaisePropertyChanged(() => IsShowConfigurableArgs);
                }
            }
        
        }
        /// <summary>
        /// True means the next select-all click selects every output. False means it clears them.
        /// </summary>
        public bool EnableSelectAll { get; set; }
        public bool IsShowSelectButton
        {
            get { return _isShowSelectButton; }
            set
            {
                if (_isShowSelectButton != value)
                {
                    _isShowSelectButton = value;
                    this.RaisePropertyChanged(() => IsShowSelectButton);
                }
            }
        }

        public string SelectAllDescription
        {
            get { return _selectAllDescription; }
            set
            {
                if (_selectAllDescription != value)
                {
                    _selectAllDescription = value;
                    this.RaisePropertyChanged(() => SelectAllDescription);
                }
            }
        }

        public ButtonCommand SelectAllCommand { get; private set; }

        public ConfigItemVM(
            ConfigItem configItem,
            ConfigFolder configFolder,
            MeasureConfigWindowVM rootWindow)
            : base(configItem, configFolder, rootWindow)
        {
            Description = configItem.Description;
            this.ItemVMs = new ObservableCollection<ConfigItemVM>();
            IsShowOutputs = false;
            IsShowDefaultMethod = false;
            EnableSelectAll = false;
            this.Outputs = new ObservableCollection<OutputItemVM>();
            this.SupportFormulars = new List<FormularItemVM>();
            this.ConfigurableArgs = new ObservableCollection<ConfigurableArgItemVM>();

            this.SelectAllCommand = new ButtonCommand("SelectAll", OnSelectAllCommandExecuted)
                                        {
                                            Description = "SelectAll",
                                            Icon = IconEnum.MeasureItem_Master_SelectAll
                                        };

            // The outputs, formulas and arguments must be loaded before IsShowConfigurableArgs is
            // computed on the next line.
            LoadConfigItem();

            this.IsShowConfigurableArgs = ConfigurableArgs.Count > 0;

        }

        /// <summary>
        /// Every output is first set to the current flag, and then the flag and label flip. For
        /// example, with EnableSelectAll true, all outputs become selected, the label becomes the
        /// "UnSelect" translation, and the flag becomes false.
        /// </summary>
        private void OnSelectAllCommandExecuted(object obj)
        {
            foreach (var output in this.Outputs)
            {
                output.IsSelected = EnableSelectAll;                
            }

            if (EnableSelectAll)
            {
                SelectAllDescription = Alsaren.Infrastructure.Utilities.TranslateHelper.Translate("UnSelect",true,false);
                EnableSelectAll = false;
            }
            else
            {
                SelectAllDescription = Alsaren.Infrastructure.Utilities.TranslateHelper.Translate("SelectAll", true, false);
                EnableSelectAll = true;
            }

        }
        /// <summary>
        /// Returns false and leaves IsVisible untouched for a null or empty category. Otherwise it
        /// sets IsVisible from membership and returns true whether or not the item is in that
        /// category.
        /// </summary>
        public bool CheckWhetherInCategory(string currentCategory)
        {
            if (string.IsNullOrEmpty(currentCategory))
            {
                return false;
            }
            this.IsVisible = this.ConfigItem.Categories.Contains(currentCategory);
            return true;
        }

        /// <summary>
        /// Outputs keep the model's order, except that the primary output is moved to the front.
        /// For example, available [a, b, c] with b primary gives [b, a, c].
        /// </summary>
        private void LoadConfigItem()
        {
            foreach (var configItem in ConfigItem.AvailableOutputs)
            {
                var outputVM = new OutputItemVM(configItem,this);
                if (configItem == ConfigItem.PrimaryOutputItem)
                {
                    Outputs.Insert(0, outputVM);
                }
                else
                {
                    Outputs.Add(outputVM);
                }
            }
            IsShowOutputs = Outputs.Count > 0;

            //可见子项数达到配置的最小值时才显示全选和反选按钮
            int minOutputItemNumInConfig = Alsaren.Infrastructure.ResourceManager.GetValue<int>(
                 "FactoryDebug", "MinOutputItemNumInMeasureConfig", 3);
            int count = 0;
            foreach (var output in this.Outputs)
            {
                if (output.IsVisible) count++;
            }
            // Only visible outputs count toward the limit. For example, 4 outputs with 3 visible
            // and a minimum of 3 shows the button. The flag is only ever set true here, never
            // cleared.
            if (count >= minOutputItemNumInConfig)
                this.IsShowSelectButton = true;
            //最后确定全选按钮状态
            var tempIsSelectedAll = true;
            foreach (var tempOpt in Outputs)
            {
                if (tempOpt.IsSelected == false)
                {
                    tempIsSelectedAll = false;
                }
            }
            // The flag is true when at least one output is unselected, so the first click selects
            // everything. With no outputs the loop never clears tempIsSelectedAll, so the flag is
            // false and the label reads "UnSelect".
            EnableSelectAll = tempIsSelectedAll == true ? false : true;

            SelectAllDescription = EnableSelectAll == true ? TranslateHelper.Translate("SelectAll", true, false) : TranslateHelper.Translate("UnSelect", true, false);
            
            foreach (var formular in this.ConfigItem.SupportFormulars)
            {
                this.SupportFormulars.Add(new FormularItemVM(formular));
            }

            if (this.SupportFormulars.Count > 0 && ConfigItem.WorkingFormular != null)
                this.WorkingFormular = this.SupportFormulars.FirstOrDefault(x => x.Name == this.ConfigItem.WorkingFormular.Name);

            // The formula chooser appears only when there is more than one formula to pick from.
            IsShowFormulars = this.SupportFormulars.Count > 1;

            foreach (var configurableArgItem in ConfigItem.ConfigurableArgs)
            {
                this.ConfigurableArgs.Add(new ConfigurableArgItemVM(configurableArgItem));
            }
        }
    }
}
