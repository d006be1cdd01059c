/*
 * Holds one measured quantity across all frame columns and turns its cells into statistics.
 * OnUpdate gathers the values of working columns, converts float values into the row's unit and
 * stores average, min, max and last results. Result exposes the one selected by
 * FeatureNode.Statistic. Changing Unit refreshes float cells and recomputes, while a statistic
 * switch only reselects from the stored results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    /// <summary>
    /// A row in worksheet. It represents a <see cref="ValueBase"/> object.
    /// </summary>
    public class ValueRow : WorkSheetRow
    {
        internal static readonly string TypeName = "ValueRow";

        /// <summary>
        /// Caches every statistic from the last OnUpdate so OnStatisticChanged can switch Result
        /// without recomputing. An entry stays null when no value qualifies.
        /// </summary>
        private readonly Dictionary<StatisticEnum, ValueBase> _results;
        private readonly NotificationList<Unit> _availableUnits;

        private ValueBase _result;
        private Unit _unit;

        /// <summary>
        /// Occurs after <see cref="Result"/> has changed.
        /// </summary>
        public event EventHandler ResultValueChanged;

        /// <summary>
        /// Occurs after <see cref="Unit"/> property has changed.
        /// </summary>
        public event EventHandler UnitChanged;

        /// <summary>
        /// Gets or sets the unit,
        /// </summary>
        public Unit Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                // A unit not in AvailableUnits is ignored and the current unit stays.
                if (_unit != value && _availableUnits.Contains(value))
                {
                    _unit = value;
                    OnUnitChanged();
                }
            }
        }

        /// <summary>
        /// Gets available units.
        /// </summary>
        public IReadableList<Unit> AvailableUnits
        {
            get
            {
                return _availableUnits;
            }
        }

        /// <summary>
        /// Gets the result value.
        /// </summary>
        public ValueBase Result
        {
            get
            {
                return _result;
            }
            private set
            {
                if (_result != value)
                {
                    _result = value;
                    OnResultValueChanged();
                }
            }
        }

        /// <summary>
        /// Gets whether the current row is a primary value row or not.
        /// </summary>
        public bool IsPrimaryValueRow
        {
            get
            {
                // The first value row under the parent counts as primary, and so does a row
                // missing from the parent's list (index -1).
                return this.Parent.ChildValueRows.IndexOf(this) <= 0;
            }
        }

        /// <summary>
        /// Gets the name of the current value.
        /// </summary>
        public string ValueName { get; private set; }

        internal ValueRow(
            FeatureNode featureNode,
            FeatureRow parentRow,
            string rowId,
            string valueName,
            string description,
            Unit unit,
            string briefDesc = null)
            : base(featureNode, parentRow, rowId, description, briefDesc)
        {
            if (this.Parent == null)
                throw new ArgumentNullException("parentRow");

            // Value rows share their parent feature row's level instead of nesting one deeper.
            this.Level = this.Parent.Level;

            _results = new Dictionary<StatisticEnum, ValueBase>()
            {
                { StatisticEnum.Average, null },
                { StatisticEnum.Max, null },
                { StatisticEnum.Min, null },
                { StatisticEnum.Last, null }
            };

            this.ValueName = valueName;

            // The unit choices are fixed at construction to the units convertible from the initial
            // unit.
            _availableUnits = new NotificationList<Unit>(null, 4);
            _unit = unit;
            var units = UnitExtension.GetConvertibleUnits(this.Unit);
            _availableUnits.AddRange(units);
        }

        private void OnResultValueChanged()
        {
            var handler = ResultValueChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected override void OnUpdate()
        {
            var measureList = new List<ValueBase>();
            var fValueList = new List<FloatValue>();

            // Only working columns count, and missing or null cells are skipped. Column order
            // decides which value is last.
            foreach (var column in this.FeatureNode.Columns.Where(x => x.IsWorking))
            {
                IWorkSheetCell cell;
                if (!this.Cells.TryGetValue(column, out cell) || cell == null)
                {
                    continue;
                }

                var fCell = cell as FloatValueCell;
                if (fCell != null)
                {
                    fValueList.Add(fCell.Value);
                    measureList.Add(fCell.Value);
                }
                var sCell = cell as StringValueCell;
                if (sCell != null)
                {
                    measureList.Add(sCell.Value);
                }
            }
            // valueList only contains all float values in consistent with measure list.
            if (fValueList.Count != measureList.Count)
            {
                // If any string value is present, the float statistics are dropped, so average,
                // min and max only describe rows whose values are all floats.
                fValueList.Clear();
            }

            var convertedValues = new List<float>();
            FloatValue firstValue = null;
            FloatValue lastValue = null;
            float minValue = float.MaxValue;
            float maxValue = float.MinValue;
            FetalGrowthIndex fgi = null;

            foreach (var fValue in fValueList)
            {
                float cValue;
                // NaN values and values that cannot be converted to the row's unit are left out of
                // average, min and max.
                if (fValue.IsNaN || !UnitExtension.TryConvertUnit(fValue.Value, fValue.Unit, this.Unit, out cValue))
                {
                    continue;
                }

                convertedValues.Add(cValue);
                // Strict comparisons keep the earliest column on ties. Example: converted values
                // 20, 30 and 25 give min 20 from the first value, max 30 from the second and an
                // average of 25.
                if (cValue < minValue)
                {
                    minValue = cValue;
                    firstValue = fValue;
                }

                if (cValue > maxValue)
                {
                    maxValue = cValue;
                    lastValue = fValue;
                }

                // The FetalGrowthIndex of the last qualifying float value that has one is cloned
                // onto the average.
                if (fValue.FetalGrowthIndex != null)
                {
                    fgi = fValue.FetalGrowthIndex;
                }
            }

            // calc average
            if (convertedValues.Count > 0 && firstValue != null && lastValue != null)
            {
                var value = convertedValues.Average(x => x);
                var avg = new FloatValue(this.Name)
                {
                    Description = this.Description,
                    Value = value,
                    Unit = this.Unit
                };
                if (fgi != null)
                {
                    avg.FetalGrowthIndex = fgi.Clone(avg);
                }
                _results[StatisticEnum.Average] = avg;

                // Min and max are clones of the original values with TargetUnit set to the row
                // unit, not new values built from the converted numbers.
                firstValue = firstValue.Clone() as FloatValue;
                firstValue.TargetUnit = this.Unit;
                lastValue = lastValue.Clone() as FloatValue;
                lastValue.TargetUnit = this.Unit;
                _results[StatisticEnum.Min] = firstValue;
                _results[StatisticEnum.Max] = lastValue;
            }
            else
            {
                _results[StatisticEnum.Average] = null;
                _results[StatisticEnum.Min] = null;
                _results[StatisticEnum.Max] = null;
            }

            // calc first value
            var firstFValue = measureList.LastOrDefault();
            // Last clones the final entry of measureList, float or string, so it is set even when
            // the float statistics were dropped.
            if (firstFValue != null)
            {
                _results[StatisticEnum.Last] = firstFValue.Clone();
            }
            else
            {
                _results[StatisticEnum.Last] = null;
            }

            // set result
            this.Result = _results[FeatureNode.Statistic];
        }

        private void OnUnitChanged()
        {
            foreach (var pair in this.Cells)
            {
                var fCell = pair.Value as FloatValueCell;
                if (fCell != null)
                {
                    fCell.Refresh();
                }
            }

            // OnUpdate is called directly, so a unit change recomputes even while updates are
            // paused on this row or an ancestor.
            OnUpdate();

            var handler = UnitChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal override void OnStatisticChanged()
        {
            this.Result = _results[FeatureNode.Statistic];
        }

        internal override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var elem = base.Serialize(xmlDoc);
            if (elem != null)
            {
                // ValueName and Unit are written so Deserialize can rebuild the row with the same
                // unit.
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", ValueRow.TypeName));
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ValueName", this.ValueName));
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Unit", this.Unit));
            }
            return elem;
        }
    }
}
