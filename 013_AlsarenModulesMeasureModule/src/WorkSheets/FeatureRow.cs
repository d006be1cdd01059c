/*
 * Builds the feature side of a worksheet tree. A FeatureRow owns child feature rows and value
 * rows. Add(column, feature) walks an IMeasuredFeature recursively, creates any missing rows and
 * fills that column's cell at each level. New rows are handed to FeatureNode.AddRow together with
 * the current last row of the subtree. Column removal, nulling and statistic changes are pushed
 * down through both child lists. Value cells follow their ValueBase's Updated event, rewrite their
 * text when it fires and ask their ValueRow to recompute.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    /// <summary>
    /// A row in worksheet. It represents a <see cref="IMeasuredFeature"/> object and its child features and <see cref="ValueBase"/> objects.
    /// </summary>
    public class FeatureRow : WorkSheetRow
    {
        /// <summary>
        /// Written into serialized XML so WorkSheetRow.Deserialize can tell feature rows from value
        /// rows.
        /// </summary>
        internal static readonly string TypeName = "FeatureRow";

        /// <summary>
        /// Gets <see cref="ValueRow"/> objects that belong to this row.
        /// </summary>
        internal NamedList<ValueRow> ChildValueRows { get; private set; }

        /// <summary>
        /// Gets child <see cref="FeatureRow"/> objects.
        /// </summary>
        internal NamedList<FeatureRow> ChildFeatureRows { get; private set; }

        /// <summary>
        /// A root row with no parent gets level 0, and each nested feature row gets one more than
        /// its parent. For example, a child of a child of a root is level 2.
        /// </summary>
        internal FeatureRow(FeatureNode featureNode, FeatureRow parent, string rowId)
            : base(featureNode, parent, rowId)
        {
            if (this.Parent != null)
                this.Level = this.Parent.Level + 1;
            else
                this.Level = 0;

            this.ChildValueRows = new NamedList<ValueRow>(null, 4);
            this.ChildFeatureRows = new NamedList<FeatureRow>(null, 4);
        }

        /// <summary>
        /// 获取最后行
        /// </summary>
        /// <returns></returns>
        internal WorkSheetRow GetLastRow()
        {
            // Returns the deepest last row of this subtree. With no children it is the row itself.
            // With only value rows it is the last value row. Otherwise it recurses into the last
            // child feature row, so value rows are passed over once any child feature row exists.
            if (ChildFeatureRows.Count == 0 && ChildValueRows.Count == 0)
            {
                return this;
            }

            if (ChildFeatureRows.Count == 0) return ChildValueRows.LastOrDefault();

            var lastFeature = ChildFeatureRows.LastOrDefault();
            return lastFeature.GetLastRow();
        }

        protected override void OnUpdate()
        {
            // nothing to do
        }

        /// <summary>
        /// Drops the column from this row and then from every descendant, so the subtree keeps no
        /// cell for it.
        /// </summary>
        internal override void RemoveAt(WorkSheetColumn column)
        {
            base.RemoveAt(column);

            foreach (var item in this.ChildValueRows)
            {
                item.RemoveAt(column);
            }
            foreach (var item in this.ChildFeatureRows)
            {
                item.RemoveAt(column);
            }
        }

        /// <summary>
        /// Same cascade as RemoveAt, but each row keeps the column key mapped to null instead of
        /// dropping it.
        /// </summary>
        internal override void ReplaceToNull(WorkSheetColumn column)
        {
            base.ReplaceToNull(column);

            foreach (var item in this.ChildValueRows)
            {
                item.ReplaceToNull(column);
            }
            foreach (var item in this.ChildFeatureRows)
            {
                item.ReplaceToNull(column);
            }
        }

        /// <summary>
        /// A null feature leaves the row untouched. Otherwise this row's FeatureCell is filled,
        /// each non-null value with WorksheetAffinity gets a value-row cell, and the method then
        /// recurses into the child features.
        /// </summary>
        internal void Add(WorkSheetColumn column, IMeasuredFeature feature)
        {
            if (feature == null) return;

            IWorkSheetCell cell;
            this.Cells.TryGetValue(column, out cell);
            // An empty slot, a null slot or a cell of another type is replaced through base Add,
            // which deactivates the old cell; an existing FeatureCell only gets its feature
            // swapped.
            var fCell = cell as FeatureCell;
            if (fCell == null)
            {
                fCell = new FeatureCell(column, this, feature);
                base.Add(column, fCell);
            }
            fCell.Feature = feature;

            foreach (var item in feature.Values)
            {
                if (item.Value != null && item.Value.WorksheetAffinity)
                {
                    this.Add(column, item.Value);
                }
            }

            foreach (var item in feature.ChildFeatures)
            {
                // Child row ids join the parent name and the feature key, so parent "A" and key
                // "B" give "A_B". The same key in another column reuses the same row.
                string featureItemRowId = String.Format("{0}_{1}", this.Name, item.Key);
                var childFeature = this.ChildFeatureRows.TryGetItem(featureItemRowId);
                if (childFeature == null)
                {
                    childFeature = new FeatureRow(this.FeatureNode, this, featureItemRowId);
                    // The last row is read before the new child joins ChildFeatureRows. Read
                    // afterwards, GetLastRow would return the new, empty child itself.
                    var lastRow = this.GetLastRow();
                    this.ChildFeatureRows.Add(childFeature);
                    this.FeatureNode.AddRow(lastRow, childFeature);
                }
                childFeature.Add(column, item.Value);
            }
        }

        internal void AddChild(WorkSheetColumn column, string childKey, IMeasuredFeature childFeature)
        {
            string featureItemRowId = String.Format("{0}_{1}", this.Name, childKey);
            var childRow = this.ChildFeatureRows.TryGetItem(featureItemRowId);
            if (childRow == null)
            {
                childRow = new FeatureRow(this.FeatureNode, this, featureItemRowId);
                var lastRow = this.GetLastRow();
                this.ChildFeatureRows.Add(childRow);
                this.FeatureNode.AddRow(lastRow, childRow);
            }
            childRow.Add(column, childFeature);
        }

        /// <summary>
        /// Value rows are keyed by the parent name and the value description, so "A" and "Len" give
        /// "A,Len". Values that share a description share one row, and a later one in the same
        /// column replaces the earlier cell.
        /// </summary>
        internal void Add(WorkSheetColumn column, ValueBase measuredValue)
        {
            if (measuredValue == null) return;

            string valueName = string.Format("{0},{1}", this.Name, measuredValue.Description);
            ValueRow valueRow = this.ChildValueRows.TryGetItem(valueName);
            if (valueRow == null)
            {
                valueRow = new ValueRow(
                    this.FeatureNode,
                    this,
                    valueName,
                    measuredValue.Name,
                    measuredValue.Description,
                    measuredValue.OutputUnit,
                    measuredValue.BriefDescription);

                // The row handed to AddRow is the last existing value row, or this row when there
                // is none. It is read before the new row joins ChildValueRows.
                var lastRow = this.ChildValueRows.LastOrDefault() ?? (WorkSheetRow)this;
                this.FeatureNode.AddRow(lastRow, valueRow);

                this.ChildValueRows.Add(valueRow);
            }

            // Value types other than FloatValue and StringValue yield a null cell, so the column
            // slot is set but holds no cell.
            IWorkSheetCell valueCell = CreateValueCell(column, valueRow, measuredValue);
            valueRow.Add(column, valueCell);
        }

        private static IWorkSheetCell CreateValueCell(WorkSheetColumn column, ValueRow row, ValueBase value)
        {
            var fValue = value as FloatValue;
            if (fValue != null)
            {
                return new FloatValueCell(column, row, fValue);
            }

            var sValue = value as StringValue;
            if (sValue != null)
            {
                return new StringValueCell(column, row, sValue);
            }
            return null;
        }

        internal override void OnStatisticChanged()
        {
            foreach (var item in this.ChildFeatureRows)
            {
                item.OnStatisticChanged();
            }
            foreach (var item in this.ChildValueRows)
            {
                item.OnStatisticChanged();
            }
        }

        internal override XmlElement Serialize(XmlDocument xmlDoc)
        {
            var elem = base.Serialize(xmlDoc);
            if (elem != null)
            {
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", FeatureRow.TypeName));
            }
            return elem;
        }
    }

    /// <summary>
    /// Base for cells that show one ValueBase. It follows the value's Updated event, refreshes its
    /// own text and triggers its row's Update.
    /// </summary>
    internal abstract class ValueCell<T> : WorkSheetCell<ValueRow>
        where T : ValueBase
    {
        private T _value;

        internal T Value
        {
            get
            {
                return _value;
            }
            // Moves the Updated subscription from the old value to the new one and refreshes at
            // once. The constructor's assignment therefore already fills the text and updates the
            // row.
            private set
            {
                if (_value != value)
                {
                    if (_value != null)
                        _value.Updated -= OnValueUpdated;

                    _value = value;

                    if (_value != null)
                        _value.Updated += OnValueUpdated;

                    OnValueUpdated(_value, EventArgs.Empty);
                }
            }
        }

        protected ValueCell(WorkSheetColumn column, ValueRow row, T value)
            : base(column, row)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            this.Value = value;
        }

        private void OnValueUpdated(object sender, EventArgs e)
        {
            this.Refresh();
            this.Row.Update();
        }

        /// <summary>
        /// Unsubscribes so that a replaced or removed cell no longer refreshes or updates its row.
        /// </summary>
        protected override void OnDeActivate()
        {
            if (_value != null)
                _value.Updated -= OnValueUpdated;
        }

        /// <summary>
        /// 刷新值
        /// </summary>
        internal void Refresh()
        {
            OnRefresh();
        }

        /// <summary>
        /// The default text is element 1 of the value's FormatedValues, with no additional text.
        /// </summary>
        protected virtual void OnRefresh()
        {
            using (LockOnUpdating())
            {
                if (this.Value == null)
                {
                    this.Description = string.Empty;
                    this.AddtionalDescription = string.Empty;
                }
                else
                {
                    this.Description = this.Value.FormatedValues[1];
                    this.AddtionalDescription = string.Empty;
                }
            }
        }
    }


    internal class FloatValueCell : ValueCell<FloatValue>
    {
        internal FloatValueCell(WorkSheetColumn column, ValueRow row, FloatValue value)
            : base(column, row, value)
        { }

        /// <summary>
        /// Float cells format in the row's current unit. Element 0 of the result becomes the text
        /// and the out tag becomes the additional text, so ValueRow must call Refresh after its
        /// unit changes.
        /// </summary>
        protected override void OnRefresh()
        {
            using (LockOnUpdating())
            {
                if (this.Value == null)
                {
                    this.Description = string.Empty;
                    this.AddtionalDescription = string.Empty;
                    return;
                }

                string tag;

                this.Description = FloatValue.FormateValue(this.Value, this.Row.Unit, out tag)[0];
                this.AddtionalDescription = tag;
            }
        }
    }

    internal class StringValueCell : ValueCell<StringValue>
    {
        internal StringValueCell(WorkSheetColumn column, ValueRow row, StringValue value)
            : base(column, row, value)
        { }
    }
}
