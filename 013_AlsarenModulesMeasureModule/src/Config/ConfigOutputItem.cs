/*
 * Represents one selectable output of a configuration item. Its state is read from the output
 * meta's arguments at construction: description, placeholder and indispensable flags, relative and
 * inverse key lists, the unit and its convertible units, and whether the parent's outputs argument
 * lists it as selected. Changing IsSelected rebuilds the parent's outputs argument from every
 * sibling's selection, and changing Unit writes the unit argument. For a multi-method parent, both
 * changes are copied to each method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigOutputItem : INamedObject<string>
    {
        private bool _isSelected;
        private readonly OutputItemMeta _meta;
        private readonly ConfigItem _parent;
        private IList<string> _relativeItemKeys;
        private IList<string> _inverseItemKeys;
        private readonly NotificationList<Unit> _availableUnits;

        /// <summary>
        /// This is a public delegate field, not an event, so outside code can also assign or invoke
        /// it directly.
        /// </summary>
        public EventHandler SelectedChanged;
        public string Description { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;

                // Indispensable outputs can be switched on, but never off, through this setter.
                if (value == false && IsIndispensable == true)
                    return;

                _isSelected = value;

                var handler = SelectedChanged;
                if (handler != null) handler(this, EventArgs.Empty);

                // The parent's outputs argument is rebuilt after listeners are notified, using all
                // siblings' current flags.
                UpdateOutputsParam();
            }
        }

        public string Name
        {
            get { return _meta.Name; }
        }

        public IList<string> RelativeItemKeys
        {
            get { return _relativeItemKeys; }
        }

        public IList<string> InverseItemKeys
        {
            get { return _inverseItemKeys; }
        }

        public bool IsIndispensable { get; internal set; }

        private Unit _unit;
        public event EventHandler UnitChanged;
        public Unit Unit{ get { return _unit; } 
            set 
            {
                // Only units in the available list are accepted; any other value is silently
                // ignored.
                if(_unit != value && _availableUnits.Contains(value))
                {
                    _unit = value;
                    OnUnitChanged();
                }
            }
        }
        public IReadableList<Unit> AvailableUnits
        {
            get { return _availableUnits;}
        }

        public bool IsPlaceholder { get; private set; }

        public ConfigOutputItem(OutputItemMeta meta, ConfigItem parent)
        {
            _parent = parent;
            _meta = meta;
            _availableUnits = new NotificationList<Unit>();
            var placeholder = _meta.Args.TryGetItem(MeasureParam.PlaceholderKey);
            bool placeholderTmp = false;
            if (placeholder != null)
            {
                // An unparsable placeholder value leaves the flag false, because TryParse sets its
                // out value to false on failure.
                bool.TryParse(placeholder.Value, out placeholderTmp);
            }
            IsPlaceholder = placeholderTmp;
            Initialize();
        }

        private void Initialize()
        {
            var description = _meta.Args.TryGetItem(MeasureParam.DescriptionKey);
            if (description != null)
            {
                Description = description.Value;
            }
            else
            {
                Description = Name;
            }

            // IsSelected
            if (_parent.OutputsParam != null && !string.IsNullOrEmpty(_parent.OutputsParam.Value))
            {
                IList<string> outputs = _parent.OutputsParam.Value.Split(';');
                // Selection is by exact name membership in the parent's list. The field is
                // assigned directly, so no event fires and the argument is not rewritten.
                _isSelected = outputs.Contains(_meta.Name);
            }

            // Relative Outputs
            _relativeItemKeys = new List<string>();
            var relativeKeys = _meta.Args.TryGetItem(MeasureParam.RelativeItemsKey);
            if (relativeKeys != null && !string.IsNullOrEmpty(relativeKeys.Value))
            {
                _relativeItemKeys = relativeKeys.Value.Split(';');
            }

            _inverseItemKeys = new List<string>();
            var inverseKeys = _meta.Args.TryGetItem(MeasureParam.InverseItemsKey);
            if (inverseKeys != null && !string.IsNullOrEmpty(inverseKeys.Value))
            {
                _inverseItemKeys = inverseKeys.Value.Split(';');
            }

            // Indispensable
            var indispensable = _meta.Args.TryGetItem(MeasureParam.IndispensableKey);
            if (indispensable != null)
            {
                bool outIndispensable;
                if (bool.TryParse(indispensable.Value, out outIndispensable))
                {
                    IsIndispensable = outIndispensable;
                }
                else
                {
                    IsIndispensable = false;
                }
            }

            // Unit
            var unitParam = _meta.Args.TryGetItem(MeasureParam.UnitKey);
            // Without a unit argument, initialization stops here. The unit keeps its default value
            // and the available-unit list stays empty, so the Unit setter then accepts nothing.
            if(unitParam == null)
            {
                Logger.WriteLineError("Failed parse unit param from outputitme meta:{0}.{1}", _parent.Name, Description);
                return;   
            }
             
            Unit unit;
            // An unparsable unit text keeps the enum default, and that default's convertible units
            // are loaded below.
            if(Enum.TryParse<Unit>(unitParam.Value, out unit))
            {
                _unit = unit;
            }    

            // Unit Conversion
            var convertableUnits = _unit.GetConvertibleUnits();
            _availableUnits.AddRange(convertableUnits);
        }

        private void UpdateOutputsParam()
        {
            if (_parent.OutputsParam != null)
            {
                string outputsParamValue = string.Empty;
                // Joins selected sibling names in AvailableOutputs order. For example, selected X
                // and Z give "X;Z", and no selection gives an empty string.
                foreach (var availableOutput in _parent.AvailableOutputs)
                {
                    if (availableOutput.IsSelected)
                    {
                        outputsParamValue += (availableOutput.Name + ';');
                    }
                }

                if (!string.IsNullOrEmpty(outputsParamValue))
                {
                    outputsParamValue = outputsParamValue.TrimEnd(';');
                }

                _parent.OutputsParam.Value = outputsParamValue;

                var multiParent = _parent as ConfigMultiMethodItem;
                if (multiParent != null)
                {
                    foreach (var method in multiParent.AvailableMethods)
                    {
                        // Every alternative method receives the same outputs text, so each
                        // method's OutputsParam must be non-null here.
                        method.OutputsParam.Value = outputsParamValue;
                    }
                }
            }
        }

        void OnUnitChanged()
        {
            var unitParam = _meta.Args.TryGetItem(MeasureParam.UnitKey);
            if(unitParam == null)
            {
                Logger.WriteLineError("Failed parse unit param from outputitme meta:{0}.{1}", _parent.Name, Description);      
                return;
            }

            unitParam.Value = _unit.ToString();

            var parent = _parent as ConfigMultiMethodItem;
            if(parent != null)
            {
                foreach (var method in parent.AvailableMethods)
                {
                    // Each method's output with the same name gets the new unit through its own
                    // setter. It takes effect only if that unit is among its available units and
                    // differs from its current one.
                    var output = method.AvailableOutputs.FirstOrDefault(x => x.Name == this.Name);
                    if (output != null)
                    {
                        output.Unit = this.Unit;
                    }
                }
            }

            // UnitChanged fires after the unit argument and the methods' outputs have been
            // updated.
            var handler = UnitChanged;
            if(handler != null) handler(this, EventArgs.Empty);
        }
    }
}
