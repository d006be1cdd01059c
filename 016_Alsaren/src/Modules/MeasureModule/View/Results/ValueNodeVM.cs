/*
 * Shows one measured value as a row of five text cells: description, additional description and
 * three formatted value strings. Assigning MeasuredValue moves the Updated subscription to the new
 * value and rebuilds all cells through OnUpdated, which also runs on every later update of the
 * value. Cell texts depend on the measure service's settings, both for brief descriptions and for
 * converting GA values into the configured unit.
 */
using System;

using System.Linq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure;
using System.Globalization;

namespace Alsaren.Modules.MeasureModule.View.Results
{
    /// <summary>
    /// Simulates the physical structure(each node has one value)
    /// but actually only one node contains the values
    /// </summary>
    public class ValueNodeVM : ViewModel, INamedObject<string>
    {
        private ValueBase _measuredValue;
        private readonly NotificationList<ViewModel> _innerItems;
        /// <summary>
        /// Holds one space per tree level and is put in front of the description as indentation, so
        /// level 2 gives two spaces.
        /// </summary>
        private string _prefix = "";

        private bool _isShowAcrossColumns;

        internal ValueBase MeasuredValue
        {
            get
            {
                return _measuredValue;
            }
            set
            {
                if (!ReferenceEquals(_measuredValue, value))
                {
                    if (_measuredValue != null)
                    {
                        _measuredValue.Updated -= OnUpdated;
                    }

                    _measuredValue = value;

                    if (_measuredValue != null)
                    {
                        _measuredValue.Updated += OnUpdated;
                    }

                    // This runs even for null, blanking every cell so a detached node shows
                    // nothing.
                    OnUpdated(_measuredValue, EventArgs.Empty);

                    IsVisible = _measuredValue != null;
                    // Only string values are flagged to span across columns.
                    IsShowAcrossColumns = _measuredValue is StringValue;
                }
            }
        }

        /// <summary>
        /// The items follow the order Description->Additional description->FormatedValue[3]->FormatedValue[2]->FormatedValue[4]
        /// </summary>
        public Alsaren.Infrastructure.Collections.IReadableList<ViewModel> Items
        {
            get { return _innerItems; }
        }

        public bool IsShowAcrossColumns
        {
            get
            {
                return _isShowAcrossColumns;
            }

            private set
            {
                if (_isShowAcrossColumns != value)
                {
                    _isShowAcrossColumns = value;
                    RaisePropertyChanged(() => IsShowAcrossColumns);
                }
            }
        }

        public string Name { get; private set; }

        public ValueNodeVM(string name, int level, ValueBase measuredValue)
        {
            this.Name = name;
            for (var i = 0; i < level; i++)
            {
                _prefix += " ";
            }

            // Five entries are added in the initializer, matching the indices 0 to 4 that
            // OnUpdated writes by position.
            _innerItems = new NotificationList<ViewModel>(null, 4)
            {
                new ValueItemVM(), new ValueItemVM(), new ValueItemVM(), new ValueItemVM(), new ValueItemVM()
            };

            this.MeasuredValue = measuredValue;
            // The setter skips a null argument because the field already starts null, so
            // visibility is set here again to hide a node created without a value.
            this.IsVisible = this.MeasuredValue != null;
        }

        private void OnUpdated(object sender, EventArgs e)
        {
            string description = String.Empty;
            string additional = string.Empty;
            string normal = string.Empty;
            string warning = string.Empty;
            string measured = string.Empty;
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            if (_measuredValue != null)
            {
                // The brief description replaces the full one only when the setting is on and the
                // value has a non-empty brief text.
                if (measureService != null && measureService.Settings.ShowBriefAnnotation && !string.IsNullOrEmpty(_measuredValue.BriefDescription))
                {
                    description = _prefix + _measuredValue.BriefDescription;
                }
                else
                {
                    description = _prefix + _measuredValue.Description;
                }
                
                additional = _measuredValue.AdditinalDescription;

                if (!string.IsNullOrEmpty(additional))
                {
                    // A non-empty additional text is wrapped in parentheses, so "left" becomes
                    // "(left)".
                    additional = string.Format(CultureInfo.InvariantCulture, "({0})", additional);
                }

                // Cells 2, 3 and 4 take FormatedValues entries 3, 2 and 4 in that order.
                normal = _measuredValue.FormatedValues[3];
                warning = _measuredValue.FormatedValues[2];
                measured = _measuredValue.FormatedValues[4];

                //IF it is a floatvalue that has GA value in mm unit,
                //just check the current unit setting of GA, and convert the displaying unit.
                var floatValue = _measuredValue as Alsaren.Modules.MeasureModule.Results.FloatValue;
                // Only a FloatValue whose Description is exactly "GA", which is not NaN and whose
                // unit can convert to mm, has its displayed unit switched.
                if (floatValue != null && string.Equals(floatValue.Description, "GA")
                    && !floatValue.IsNaN
                    && floatValue.Unit.GetConvertibleUnits().Contains(Infrastructure.Enums.Unit.mm))
                {
                    if (measureService != null && measureService.Settings != null)
                    {
                        float convertedValue;
                        if (floatValue.Value.TryConvertUnit(floatValue.Unit, measureService.Settings.GAUnit, out convertedValue))
                        {
                            // The converted value is rounded to two decimals before formatting, so
                            // 12.3456 becomes 12.35. The first two formatted strings replace cells
                            // 2 and 3 while cell 4 keeps its original text, and a failed
                            // conversion leaves all three unchanged.
                            var values = measureService.Settings.GAUnit.FormatedValue((float)Math.Round(convertedValue, 2), false);
                            normal = values[0];
                            warning = values[1];
                        }
                    }
                }
            }

            _innerItems[0].Description = description;
            _innerItems[1].Description = additional;
            _innerItems[2].Description = normal;
            _innerItems[3].Description = warning;
            _innerItems[4].Description = measured;
        }

        /// <summary>
        /// Adds nothing to ViewModel; it exists so that each cell is a separate object with its own
        /// Description.
        /// </summary>
        private class ValueItemVM : ViewModel
        {
            public ValueItemVM()
            {

            }
        }
    }
}
