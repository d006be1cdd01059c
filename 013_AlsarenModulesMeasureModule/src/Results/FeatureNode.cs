/*
 * Maintains a worksheet-style result node. Its columns track measured child features by Guid, its
 * rows group those features by name, and it keeps at most a fixed number of columns. When child
 * features are added or removed, OnChildNodesChanged adds or drops a column for each feature. It
 * also reuses or creates a FeatureRow for the feature's name and puts the feature into that row's
 * cell for the column. Changes to rows, columns, the statistic and working items are re-raised as
 * events from this node. Serialize writes the node, its columns and its rows to XML, and ToObject
 * with Initailize rebuilds them in the same order, columns first and then rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


namespace Alsaren.Modules.MeasureModule.Results
{
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Models.Base.Utilities;
    using Alsaren.Modules.MeasureModule.WorkSheets;


    public class FeatureNode : ResultsNode<IMeasuredFeature>, ISerializableData
    {
        #region constants
        /// <summary>
        /// Upper bound for the column limit and its fallback; the constructor accepts a requested
        /// limit only if it is from 1 to this value.
        /// </summary>
        public static readonly int DefaultMaxColumnsCount = 5;

        private const string TypeName = "WorkSheet.FeatureNode";
        #endregion


        #region events
        /// <summary>
        /// Raised by OnWorkingItemsChanged after every row has been updated but before IsWorking is
        /// recomputed from the columns, so handlers still see the previous IsWorking.
        /// </summary>
        public event EventHandler WorkingItemsChanged;

        /// <summary>
        /// Raised only when Statistic actually changes, after the total row has been notified.
        /// </summary>
        public event EventHandler StatisticChanged;

        /// <summary>
        /// Both collection events are re-raised from the lists' change callbacks with this node as
        /// sender rather than the list.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<WorkSheetRow>> RowsChanged;

        public event EventHandler<CollectionChangedArgs<WorkSheetColumn>> ColumnsChanged;
        #endregion


        #region fields

        private StatisticEnum _statistic;

        /// <summary>
        /// Flat list of every row, nested ones included; FeatureRow parents and children are also
        /// linked through each row's own child lists, so removals must update both.
        /// </summary>
        private readonly NamedList<WorkSheetRow> _rows;

        /// <summary>
        /// Keyed by the measured feature's Guid and kept in insertion order; index 0 is the oldest
        /// column and is the one evicted when the limit is reached.
        /// </summary>
        private readonly NamedList<Guid, WorkSheetColumn> _columns;

        private readonly int _maxColumnsCount;

        /// <summary>
        /// While paused, OnWorkingItemsChanged does nothing, so a batch of column changes does not
        /// update rows or raise WorkingItemsChanged at each step.
        /// </summary>
        private readonly ProcessingBreaker _workingItemsChangedBreaker;
        #endregion


        #region properties

        #region IMeasuredFeatureNode Members

        public INamedList<WorkSheetRow> Rows
        {
            get
            {
                return _rows;
            }
        }

        public INamedList<Guid, WorkSheetColumn> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Setting an equal value is ignored; a different value notifies the total row and raises
        /// StatisticChanged.
        /// </summary>
        public StatisticEnum Statistic
        {
            get
            {
                return _statistic;
            }
            set
            {
                if (_statistic != value)
                {
                    _statistic = value;
                    OnStatisticChanged();
                }
            }
        }

        public string Description
        {
            get;
            protected set;
        }
        #endregion

        #region ISerializableData Members
        string ISerializableData.TypeName
        {
            get
            {
                return TypeName;
            }
        }
        #endregion

        #endregion


        #region FeatureNode(constructor)
        /// <summary>
        /// The requested limit is kept only if it is from 1 to DefaultMaxColumnsCount: 3 gives 3,
        /// while null, 0 or 8 give 5. The default statistic comes from the measure service settings
        /// when the service and its settings exist, otherwise Average. It is written to the field,
        /// so no StatisticChanged is raised during construction.
        /// </summary>
        internal FeatureNode(string name, int? maxColumnsCount = null)
            : base(name, null)
        {
            _maxColumnsCount = DefaultMaxColumnsCount;
            if (maxColumnsCount != null && maxColumnsCount > 0 && maxColumnsCount <= DefaultMaxColumnsCount)
            {
                _maxColumnsCount = maxColumnsCount.Value;
            }
            StatisticEnum defUnit = StatisticEnum.Average;
            var service = ServiceManager.Instance.GetService<IMeasureService>();
            if (service != null && service.Settings != null)
            {
                defUnit = service.Settings.DefaultStatistic;
            }
            _statistic = defUnit;
            _workingItemsChangedBreaker = new ProcessingBreaker(OnWorkingItemsChanged);
            _rows = new NamedList<WorkSheetRow>(OnRowsChanged, 4);
            _columns = new NamedList<Guid, WorkSheetColumn>(OnColumnsChanged, 4);
        }
        #endregion


        #region event handlers

        private void OnColumnsChanged(object sender, CollectionChangedArgs<WorkSheetColumn> e)
        {
            if (ColumnsChanged != null)
            {
                ColumnsChanged(this, e);
            }
        }

        private void OnRowsChanged(object sender, CollectionChangedArgs<WorkSheetRow> e)
        {
            if (RowsChanged != null)
            {
                RowsChanged(this, e);
            }
        }

        protected override void OnChildNodesChanged(CollectionChangedArgs<IMeasuredFeature> e)
        {
            base.OnChildNodesChanged(e);
            // Removals run before additions, so a feature removed in the same change frees its
            // column before AddColumn checks the limit; the pause keeps OnWorkingItemsChanged from
            // acting during the batch.
            using (_workingItemsChangedBreaker.PauseProcessing())
            {
                foreach (var item in e.RemovedItems)
                {
                    RemoveColumn(item);
                }
                foreach (var item in e.AddedItems)
                {
                    AddColumn(item);
                }
            }
        }

        /// <summary>
        /// An existing column for the Guid is reused. The row is looked up by the feature's Name,
        /// so features that share a name but not a Guid end up in one row under different columns.
        /// </summary>
        private void AddColumn(IMeasuredFeature measuredFeature)
        {

            if (measuredFeature != null)
            {
                WorkSheetColumn column = _columns.TryGetItem(measuredFeature.Guid);
                if (column == null)
                {
                    using (_columns.LockOnCollectionChanged())
                    {
                        // Example with a limit of 5: adding a sixth feature first removes the
                        // column at index 0, together with its cell in every row, then appends the
                        // new column.
                        if (_columns.Count >= _maxColumnsCount)
                        {
                            RemoveColumn(_columns[0]);
                        }
                        column = new WorkSheetColumn(this, measuredFeature.Guid)
                        {
                            IsWorking = true
                        };

                        _columns.Add(column);
                    }
                }
                // Because of the as cast, a row with this name that is not a FeatureRow is not
                // reused; a new FeatureRow is added instead.
                FeatureRow row = _rows.TryGetItem(measuredFeature.Name) as FeatureRow;
                if (row == null)
                {
                    row = new FeatureRow(this, null, measuredFeature.Name);
                    _rows.Add(row);
                }
                using (row.CreateUpdateBreaker())
                {
                    row.Add(column, measuredFeature);
                }
            }
        }

        private void RemoveColumn(IMeasuredFeature measuredFeature)
        {
            if (measuredFeature != null)
            {
                WorkSheetColumn column = _columns.TryGetItem(measuredFeature.Guid);
                if (column != null)
                {
                    foreach (WorkSheetRow row in _rows)
                    {
                        row.RemoveAt(column);
                    }
                    _columns.Remove(column);
                }
            }
        }

        /// <summary>
        /// Used for eviction, where only the column is known; like the feature overload, it clears
        /// the column from every row before dropping it from the list.
        /// </summary>
        private void RemoveColumn(WorkSheetColumn column)
        {
            if (column != null)
            {
                foreach (WorkSheetRow row in _rows)
                {
                    row.RemoveAt(column);
                }
                _columns.Remove(column);
            }
        }

        private void OnStatisticChanged()
        {
            // The total row is taken to be the first row with no parent; only that row is notified
            // of the change directly.
            var totalRow = Rows.FirstOrDefault(x => (x != null && x.Parent == null));
            if (totalRow != null)
            {
                totalRow.OnStatisticChanged();
            }
            if (StatisticChanged != null)
            {
                StatisticChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs only while the breaker is not paused. It refreshes every row, raises
        /// WorkingItemsChanged, then sets IsWorking to true if at least one column is working and
        /// to false if none is or there are no columns.
        /// </summary>
        internal void OnWorkingItemsChanged()
        {
            if (!_workingItemsChangedBreaker.Paused)
            {
                foreach (var row in Rows)
                {
                    row.Update();
                }
                if (WorkingItemsChanged != null)
                {
                    WorkingItemsChanged(this, EventArgs.Empty);
                }
                IsWorking = Columns.Any(x => (x != null && x.IsWorking));
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Inserts directly after previousRow; if IndexOf reports -1 for a row that is not in the
        /// list, the new row goes to index 0.
        /// </summary>
        internal void AddRow(WorkSheetRow previousRow, WorkSheetRow row)
        {
            int index = _rows.IndexOf(previousRow) + 1;
            _rows.Insert(index, row);
        }

        /// <summary>
        /// Detaches the value row from its parent's ChildValueRows before dropping it from the flat
        /// list; a null row skips the detach and is still passed to Remove.
        /// </summary>
        internal void RemoveRow(ValueRow row)
        {
            if (row != null)
            {
                if (row.Parent != null)
                {
                    row.Parent.ChildValueRows.Remove(row);
                }
            }
            _rows.Remove(row);
        }

        /// <summary>
        /// Descendants are taken out of the flat list first, then the row is detached from its
        /// parent and removed itself.
        /// </summary>
        internal void RemoveRow(FeatureRow row)
        {
            if (row != null)
            {
                RemoveChildRow(row);
                if (row.Parent != null)
                {
                    row.Parent.ChildFeatureRows.Remove(row);
                }
            }
            _rows.Remove(row);
        }

        /// <summary>
        /// Walks the whole subtree and removes value rows and nested feature rows from the flat
        /// list only; the child collections of the removed rows are left as they are.
        /// </summary>
        private void RemoveChildRow(FeatureRow row)
        {
            foreach (var valueRow in row.ChildValueRows)
            {
                RemoveChildRow(valueRow);
            }
            foreach (var featureRow in row.ChildFeatureRows)
            {
                RemoveChildRow(featureRow);
                _rows.Remove(featureRow);
            }
        }

        private void RemoveChildRow(ValueRow row)
        {
            _rows.Remove(row);
        }
        #endregion


        #region static 
        /// <summary>
        /// Returns null when obj is not a FeatureNode.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            FeatureNode featureNode = obj as FeatureNode;
            if (featureNode != null)
            {
                return featureNode.Serialize(xmlDocument);
            }
            return null;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            XmlElement element = xmlDoc.CreateElement("FeatureNode");

            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsWorking",  IsWorking));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Statistic",  Statistic));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Name",  Name));
            #region columns            
            // Columns and rows are written only when at least one column exists, so a node without
            // columns saves no rows either.
            if (_columns.Count > 0)
            {
                var columnsXmlNode = xmlDoc.CreateElement("Columns");
                foreach (var column in _columns)
                {
                    if (column != null)
                    {                        
                        XmlElement columnXmlElement = xmlDoc.CreateElement("Column");
                        // The Feature attribute holds the column's Name, which Initailize reads
                        // back as a Guid key.
                        columnXmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Feature",  column.Name));
                        // IsWorking is written only when it is false; Initailize treats a missing
                        // attribute as true.
                        if (!column.IsWorking)
                        {
                            columnXmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsWorking",  column.IsWorking));
                        }
                        columnsXmlNode.AppendChild(columnXmlElement);                        
                    }
                }
                element.AppendChild(columnsXmlNode);

                var rowsXmlNode = xmlDoc.CreateElement("Rows");
                foreach (var row in _rows)
                {
                    if (row != null)
                    {
                        var xmlElement = row.Serialize(xmlDoc);
                        if (xmlElement != null)
                        {
                            rowsXmlNode.AppendChild(xmlElement);
                        }
                    }
                }
                element.AppendChild(rowsXmlNode);
            }
            #endregion
            return element;
        }

        /// <summary>
        /// The node is rebuilt with the default column limit, and no context is passed on to
        /// Initailize.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                string name = SerializeHelper.ParseAttributeValue(xmlElement, "Name", (string)null);
                FeatureNode item = new FeatureNode(name);
                item.Initailize(xmlElement, null);
                return item;
            }
            return null;
        }

        /// <summary>
        /// IsWorking defaults to false and Statistic to Average when their attributes are missing;
        /// Statistic is set through the property, so StatisticChanged fires if it differs from the
        /// constructor's default.
        /// </summary>
        public void Initailize(XmlElement xmlElement, object context)
        {
            if (xmlElement != null)
            {
                IsWorking = SerializeHelper.ParseAttributeValue(xmlElement, "IsWorking",  false);
                Statistic = SerializeHelper.ParseAttributeValue(xmlElement, "Statistic", StatisticEnum.Average);
                var columnsXmlNode = xmlElement.SelectSingleNode("Columns");
                if (columnsXmlNode != null)
                {
                    foreach (XmlElement columnXmlElement in columnsXmlNode.ChildNodes)
                    {
                        if (columnXmlElement != null)
                        {
                            Guid feature = SerializeHelper.ParseAttributeValue(columnXmlElement, "Feature",  Guid.Empty);
                            bool isWorking = SerializeHelper.ParseAttributeValue(columnXmlElement, "IsWorking",  true);
                            // Columns with an empty Guid are skipped and a Guid already present is
                            // not added twice; no column limit is applied here, so a saved set is
                            // restored whole.
                            if (!feature.Equals(Guid.Empty))
                            {
                                WorkSheetColumn column = _columns.TryGetItem(feature);
                                if (column == null)
                                {
                                    column = new WorkSheetColumn(this, feature)
                                    {
                                        IsWorking = isWorking
                                    };
                                    _columns.Add(column);
                                }                                                            
                            }
                        }
                    }
                }             
                // Rows are restored after the columns and built with this node passed to
                // WorkSheetRow.Deserialize; rows it returns as null are dropped.
                var rowsXmlNode = xmlElement.SelectSingleNode("Rows");
                if (rowsXmlNode != null)
                {
                    foreach (XmlElement rowXmlElement in rowsXmlNode.ChildNodes)
                    {
                        WorkSheetRow row = WorkSheetRow.Deserialize(this, rowXmlElement);
                        if (row != null)
                        {
                            _rows.Add(row);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Forwards deactivation to every row; columns and events are left untouched.
        /// </summary>
        internal void DeActivate()
        {
            foreach (var row in Rows)
            {
                row.DeActivate();
            }
        }
    }
}
