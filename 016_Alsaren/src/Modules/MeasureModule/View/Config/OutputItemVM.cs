/*
 * Presents one output of a configuration item: its selection, its unit and the units it can use.
 * It reacts to changes in the output model and keeps related sibling outputs, found by name in the
 * parent's Outputs, selected or deselected together with it. It also updates the parent's
 * select-all button state after each toggle. Placeholder outputs are hidden.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Modules.MeasureModule.Config;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure;

    public class OutputItemVM : ViewModel
    {
        private ConfigItemVM _parent;

        public bool IsSelected
        {
            get
            {
                return OutputItem.IsSelected;
            }

            set
            {
                if (OutputItem.IsSelected != value)
                {
                    // An indispensable output cannot be deselected. The notification is still
                    // raised, so a bound control reads the value again and goes back to selected.
                    if (value || !OutputItem.IsIndispensable)
                    {
                        OutputItem.IsSelected = value;
                    }

                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public string Name
        {
            get
            {
                return OutputItem.Name;
            }
        }

        public ConfigOutputItem OutputItem { get; private set; }

        public ToggleCommand SelectCommand { get; private set; }

        public Unit Unit
        {
            get
            {
                return OutputItem.Unit;
            }

            set
            {
                OutputItem.Unit = value;
            }
        }

        public ObservableCollection<Unit> AvailableUnits { get; private set; }

        public OutputItemVM(ConfigOutputItem outputItem, ConfigItemVM parent)
        {
            this.OutputItem = outputItem;
            this.Description = outputItem.Description;
            this._parent = parent;

            SelectCommand = new ToggleCommand("IsSelected", OnSelectCommandExecuted, null, "IsSelected")
            {
                IsChecked = outputItem.IsSelected,
            };

            OutputItem.SelectedChanged += OnSelectedChanged;
            OutputItem.UnitChanged += OnUnitChanged;
            AvailableUnits = new ObservableCollection<Unit>();
            // Unit.None is never offered as a choice.
            foreach (var unit in outputItem.AvailableUnits.Where(x => x != Unit.None && x != Unit.None))
            {
                AvailableUnits.Add(unit);
            }

            IsVisible = !outputItem.IsPlaceholder;
        }

        private void OnUnitChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Unit);
        }

        /// <summary>
        /// Toggles this output, then checks the siblings. If any is still unselected, select-all
        /// stays enabled with the "SelectAll" label; otherwise it switches to "UnSelect". For
        /// example, with three outputs and the last one just checked, all are selected, so
        /// select-all is disabled.
        /// </summary>
        private void OnSelectCommandExecuted(object obj)
        {
            IsSelected = !IsSelected;
            var enable = false;
            foreach (var item in _parent.Outputs)
            {
                if (!item.IsSelected)
                {
                    enable = true;
                    break;
                }
            }

            _parent.EnableSelectAll = enable;
            _parent.SelectAllDescription = enable ? TranslateHelper.Translate("SelectAll", true) : TranslateHelper.Translate("UnSelect", true);
        }

        private void OnSelectedChanged(object sender, EventArgs args)
        {
            // Only reacts when this output becomes selected. Deselecting it does not affect
            // related outputs.
            if (!IsSelected)
            {
                return;
            }

            if (OutputItem.InverseItemKeys.Count > 0)
            {
                foreach (var inverseItemKey in OutputItem.InverseItemKeys)
                {
                    var inverseItem = _parent.Outputs.FirstOrDefault(x => x.Name == inverseItemKey);
                    if (inverseItem != null)
                    {
                        // Since this output is selected here, each inverse output is deselected,
                        // unless it is indispensable.
                        inverseItem.IsSelected = !IsSelected;
                    }
                }
            }

            if (OutputItem.RelativeItemKeys.Count > 0)
            {
                foreach (var relativeItemKey in OutputItem.RelativeItemKeys)
                {
                    var referenceItem = _parent.Outputs.FirstOrDefault(x => x.Name == relativeItemKey);
                    if (referenceItem != null)
                    {
                        // Related outputs are selected along with this one.
                        referenceItem.IsSelected = IsSelected;
                    }
                }
            }
        }
    }
}
