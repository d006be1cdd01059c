/*
 * Provides the state shared by every worksheet row: a column-to-cell dictionary, links to a parent
 * FeatureRow and the owning FeatureNode, and XML persistence. The dictionary's change callback
 * calls Update and then raises CellsChanged. Update runs the subclass OnUpdate unless this row or
 * an ancestor is paused through CreateUpdateBreaker. Cells are deactivated when they are replaced,
 * removed or nulled. Serialize writes one row element, and Deserialize rebuilds a FeatureRow or
 * ValueRow from it and links it under its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    /// <summary>
    /// Represents a row in worksheet.
    /// </summary>
    public abstract class WorkSheetRow : INamedObject<string>
    {
        /// <summary>
        /// Given OnCellsCollectionChanged as its change callback, so writes through Add, RemoveAt
        /// and ReplaceToNull drive recomputation.
        /// </summary>
        private readonly NotifyDictionary<WorkSheetColumn, IWorkSheetCell> _cells;
        private readonly Alsaren.Models.Base.Utilities.ProcessingBreaker _updateLocker;

        /// <summary>
        /// Rows start working. Only a false value is written to XML, and a missing attribute reads
        /// back as true.
        /// </summary>
        private bool _isWorking = true;

        /// <summary>
        /// Occurs after <see cref="IsWorking"/> property has changed.
        /// </summary>
        public event EventHandler IsWorkingChanged;

        /// <summary>
        /// Occurs after <see cref="IWorkSheetCell"/>s have changed.
        /// </summary>
        public event EventHandler<DictionaryChangedArgs<WorkSheetColumn, IWorkSheetCell>> CellsChanged;

        /// <summary>
        /// Gets the parent row.
        /// </summary>
        public FeatureRow Parent { get; private set; }

        /// <summary>
        /// Gets the feature node which the current row belongs to.
        /// </summary>
        public FeatureNode FeatureNode { get; private set; }

        /// <summary>
        /// Gets the name of the current row.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the level of the current row in the tree constructed by worksheet rows.
        /// </summary>
        public int Level
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        public string BriefDescription
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether the current row is working or not.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return _isWorking;
            }
            set
            {
                if (_isWorking != value)
                {
                    _isWorking = value;
                    OnIsWorkingChanged();
                }
            }
        }

        /// <summary>
        /// Gets all of worksheet cells whose row is the current one.
        /// </summary>
        public IReadableDictionary<WorkSheetColumn, IWorkSheetCell> Cells
        {
            get
            {
                return this._cells;
            }
        }

        internal bool IsBreakUpdate
        {
            get
            {
                // The check walks up through every parent, so pausing any ancestor suppresses
                // updates for its whole subtree.
                return this.Parent != null
                    ? (this.Parent.IsBreakUpdate || _updateLocker.Paused)
                    : _updateLocker.Paused;
            }
        }

        /// <summary>
        /// Gets whether the current row is empty or not.
        /// </summary>
        internal bool IsEmpty
        {
            get
            {
                // A column mapped to null still counts, so a row after ReplaceToNull is not empty.
                return _cells.Count == 0;
            }
        }

        /// <summary>
        /// Gets the kind of current statistic.
        /// </summary>
        public StatisticEnum Statistic
        {
            get
            {
                return this.FeatureNode.Statistic;
            }
        }

        /// <summary>
        /// Arguments are stored without checks. Subclass constructors rely on Parent being set
        /// before their own bodies run.
        /// </summary>
        protected WorkSheetRow(FeatureNode featureNode, FeatureRow parent, string rowId, string description = null, string briefDesc = null)
        {
            _cells = new NotifyDictionary<WorkSheetColumn, IWorkSheetCell>(OnCellsCollectionChanged);

            this.Description = description;
            this.BriefDescription = briefDesc;
            this.FeatureNode = featureNode;
            this.Name = rowId;
            this.Parent = parent;

            _updateLocker = new Alsaren.Models.Base.Utilities.ProcessingBreaker();
        }

        protected virtual void OnIsWorkingChanged()
        {
            var handler = IsWorkingChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal void Update()
        {
            if (!this.IsBreakUpdate)
            {
                OnUpdate();
            }
        }

        /// <summary>
        /// Returns the handle from PauseProcessing on this row's locker. While the locker reports
        /// Paused, Update skips OnUpdate here and in every descendant.
        /// </summary>
        internal IDisposable CreateUpdateBreaker()
        {
            return _updateLocker.PauseProcessing();
        }

        internal void Add(WorkSheetColumn column, IWorkSheetCell cell)
        {
            IWorkSheetCell oldCell;
            // The old cell is deactivated only when a different instance replaces it. Storing the
            // same cell again keeps its event subscription.
            if (_cells.TryGetValue(column, out oldCell) && oldCell != cell)
            {
                if (oldCell != null)
                {
                    oldCell.DeActivate();
                }
            }
            _cells[column] = cell;
        }

        internal virtual void RemoveAt(WorkSheetColumn column)
        {
            IWorkSheetCell cell;
            if(_cells.TryGetValue(column, out cell))
            {
                if (cell != null)
                {
                    cell.DeActivate();
                }
            }
            _cells.Remove(column);
        }

        internal virtual void ReplaceToNull(WorkSheetColumn column)
        {
            IWorkSheetCell cell;
            if (_cells.TryGetValue(column, out cell))
            {
                if (cell != null)
                {
                    cell.DeActivate();
                }
            }
            // Unlike RemoveAt, the key stays with a null value, which ValueRow.OnUpdate skips.
            _cells[column] = null;
        }

        protected virtual void OnCellsCollectionChanged(object sender, DictionaryChangedArgs<WorkSheetColumn, IWorkSheetCell> e)
        {
            // Recomputation runs before listeners are told, so CellsChanged handlers see the
            // updated results.
            this.Update();

            var handler = CellsChanged;
            if (handler != null) handler(this, e);
        }

        internal abstract void OnStatisticChanged();

        protected abstract void OnUpdate();

        /// <summary>
        /// Optional attributes are written only when they carry information: empty descriptions, a
        /// working row and a missing parent add nothing.
        /// </summary>
        internal virtual XmlElement Serialize(XmlDocument xmlDoc)
        {
            var elem = xmlDoc.CreateElement("row");
            elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "RowId", this.Name));
            if (!string.IsNullOrEmpty(this.Description))
            {
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Description", this.Description));
            }
            if (!string.IsNullOrEmpty(this.BriefDescription))
            {
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "BriefDescription", this.BriefDescription));
            }
            if (!this.IsWorking)
            {
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsWorking", this.IsWorking));
            }
            if (this.Parent != null)
            {
                elem.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Parent", this.Parent.Name));
            }

            return elem;
        }

        internal static WorkSheetRow Deserialize(FeatureNode featureNode, XmlElement xmlElement)
        {
            WorkSheetRow row = null;
            if (featureNode != null && xmlElement != null)
            {
                var typeName = SerializeHelper.ParseAttributeValue<string>(xmlElement, "TypeName", string.Empty);
                var rowId = SerializeHelper.ParseAttributeValue(xmlElement, "RowId", string.Empty);
                var isWorking = SerializeHelper.ParseAttributeValue(xmlElement, "IsWorking", true);

                var parentName = SerializeHelper.ParseAttributeValue<string>(xmlElement, "Parent", string.Empty);
                // Parents are looked up by name in featureNode.Rows, so a parent must already be
                // registered there before its children are read. If no parent is found, the parent
                // is null.
                var parent = featureNode.Rows.TryGetItem(parentName) as FeatureRow;

                // A feature row with no parent becomes a root. A value row without a parent, or an
                // unknown type name, yields null.
                if (string.Equals(typeName, FeatureRow.TypeName))
                {
                    var fRow = new FeatureRow(featureNode, parent, rowId)
                    {
                        IsWorking = isWorking
                    };
                    if (parent != null)
                    {
                        parent.ChildFeatureRows.Add(fRow);
                    }

                    row = fRow;
                }
                else if (string.Equals(typeName, ValueRow.TypeName) && parent != null)
                {
                    var description = SerializeHelper.ParseAttributeValue(xmlElement, "Description", string.Empty);
                    var briefDesc = SerializeHelper.ParseAttributeValue(xmlElement, "BriefDescription", string.Empty);
                    var valueName = SerializeHelper.ParseAttributeValue(xmlElement, "ValueName", string.Empty);
                    // A missing unit attribute falls back to Unit.None.
                    var unit = SerializeHelper.ParseAttributeValue(xmlElement, "Unit", Unit.None);

                    var vRow = new ValueRow(featureNode, parent, rowId, valueName, description, unit, briefDesc)
                    {
                        IsWorking = isWorking
                    };
                    // The rebuilt value row is appended to the parent's list. Reading order
                    // therefore sets the order of value rows, and with it which row is primary.
                    parent.ChildValueRows.Add(vRow);

                    row = vRow;
                }
            }
            return row;
        }

        internal void DeActivate()
        {
            // Unsubscribes every non-null cell from its value but leaves the cells in Cells.
            foreach (var pair in this.Cells)
            {
                if (pair.Value != null)
                {
                    pair.Value.DeActivate();
                }
            }
        }
    }
}
