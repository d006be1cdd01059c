/*
 * Turns one worksheet feature node into view models for its rows and columns, built once in the
 * constructor. While the node is active, it listens to the node's working-state, statistic and
 * working-items events and passes the changes on to the rows and to its own bindable properties.
 * During editing, a nested lock takes a snapshot of the working columns and holds back the node's
 * working-items event. When the last lock is released, the rows are refreshed only if the set of
 * working columns differs from the snapshot. Statistic is read from and written to the node
 * directly.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.WorkSheets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    public class WSFeatureNodeVM : WSNodeVMBase
    {
        private readonly FeatureNode _featureNode;
        /// <summary>
        /// Passed to each value row view model when it is created; feature rows do not receive it.
        /// </summary>
        private readonly bool _showRootValueOnly;
        /// <summary>
        /// Set by LockOnWorkingItemsChanging and cleared by the locker's final Dispose. Nested edit
        /// locks share this one instance through its counter.
        /// </summary>
        private WorkingColumnChangedLocker _locker;
        private bool _hasWorkingColumn = false;

        public ObservableCollection<WSRowVM> Rows { get; private set; }

        public IReadableList<WSColumnVM> Columns { get; private set; }

        /// <summary>
        /// The setter writes straight to the node and raises no notification itself. The view hears
        /// of the change through the node's StatisticChanged event, which OnStatisticChanged
        /// handles while the node is active.
        /// </summary>
        public StatisticEnum Statistic
        {
            get
            {
                return _featureNode.Statistic;
            }
            set
            {
                _featureNode.Statistic = value;
            }
        }

        public FeatureNode WorkSheetNode
        {
            get { return _featureNode; }
        }

        /// <summary>
        /// Recomputed in OnWorkingColumsChanged as whether any node column is working. A change
        /// also raises an IsEmpty notification so bindings that read IsEmpty are refreshed at the
        /// same time.
        /// </summary>
        public bool HasWorkingColumn
        {
            get
            {
                return _hasWorkingColumn;
            }
            private set
            {
                if (_hasWorkingColumn != value)
                {
                    _hasWorkingColumn = value;
                    RaisePropertyChanged(() => HasWorkingColumn);
                    RaisePropertyChanged(() => IsEmpty);
                }
            }
        }

        /// <summary>
        /// Rows and columns are copied from the node once, here. Later changes reach these view
        /// models only through the working and statistic events handled while active.
        /// </summary>
        public WSFeatureNodeVM(FeatureNode featureNode, bool showRootValueOnly = false)
        {
            _featureNode = featureNode;
            _showRootValueOnly = showRootValueOnly;

            Rows = new ObservableCollection<WSRowVM>();

            foreach (WorkSheetRow row in featureNode.Rows)
            {
                Rows.Add(CreateWorkSheetRowVM(row));
            }

            NotificationList<WSColumnVM> columnVM = new NotificationList<WSColumnVM>();
            foreach (WorkSheetColumn col in featureNode.Columns)
            {
                columnVM.Add(new WSColumnVM(col));
            }
            Columns = columnVM;

            // A node with no columns counts as empty, whatever rows it has.
            this.IsEmpty = _featureNode.Columns.Count <= 0;
        }

        /// <summary>
        /// A FeatureRow gets a feature row view model and a ValueRow gets a values row view model;
        /// any other row type yields null.
        /// </summary>
        private WSRowVM CreateWorkSheetRowVM(WorkSheetRow row)
        {
            FeatureRow featureRow = row as FeatureRow;
            if (featureRow != null)
            {
                return new WSFeatureRowVM(featureRow);
            }

            ValueRow valueRow = row as ValueRow;
            if (valueRow != null)
            {
                return new WSValuesRowVM(valueRow, _showRootValueOnly);
            }

            return null;
        }

        /// <summary>
        /// Active state is pushed down to every row and column first, then the node events are
        /// attached or detached. Detaching on deactivation keeps inactive view models from reacting
        /// to the node.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            foreach (var rowVM in Rows)
            {
                rowVM.IsActive = IsActive;
            }

            foreach (var colVm in Columns)
            {
                colVm.IsActive = IsActive;
            }

            if (IsActive)
            {
                _featureNode.IsWorkingChanged += OnIsWorkingChanged;
                _featureNode.StatisticChanged += OnStatisticChanged;
                _featureNode.WorkingItemsChanged += OnWorkingColumsChanged;
                // The handlers run once right after subscribing, so working state, statistic and
                // working columns changed while inactive are picked up at once.
                OnIsWorkingChanged(_featureNode, EventArgs.Empty);
                OnStatisticChanged(_featureNode, EventArgs.Empty);
                OnWorkingColumsChanged();
            }
            else
            {
                _featureNode.IsWorkingChanged -= OnIsWorkingChanged;
                _featureNode.StatisticChanged -= OnStatisticChanged;
                _featureNode.WorkingItemsChanged -= OnWorkingColumsChanged;
            }
            base.OnIsActiveChanged();
        }

        /// <summary>
        /// Working-column events are acted on only while no locker exists, i.e. outside editing;
        /// during editing the node's event is ignored here and the locker's release refreshes.
        /// </summary>
        private void OnWorkingColumsChanged(object sender, EventArgs e)
        {
            if (_locker == null)
            {
                OnWorkingColumsChanged();
            }
        }

        /// <summary>
        /// Tells every row that the working columns changed, then recomputes HasWorkingColumn from
        /// the node's columns. Called directly on activation and by the locker, and through the
        /// event handler only when no lock is held.
        /// </summary>
        private void OnWorkingColumsChanged()
        {
            foreach (WSRowVM ws in Rows)
            {
                ws.OnWorkingColumnsChanged();
            }

            HasWorkingColumn = _featureNode.Columns.Any(x => x.IsWorking);
        }

        private void OnStatisticChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => this.Statistic);
        }

        private void OnIsWorkingChanged(object sender, EventArgs eventArgs)
        {
            this.IsWorking = _featureNode.IsWorking;
        }

        /// <summary>
        /// Starting an edit takes a lock. Ending one releases one level of it, so the
        /// working-column refresh waits for the outermost release.
        /// </summary>
        protected override void OnIsEditingChanged()
        {
            if (IsEditing)
            {
                LockOnWorkingItemsChanging();
            }
            else
            {
                _locker.Dispose();
            }
            RaisePropertyChanged(() => IsEmpty);
        }

        /// <summary>
        /// A second call while a lock exists only raises the counter. The snapshot taken by the
        /// first call stays the baseline for comparison.
        /// </summary>
        private IDisposable LockOnWorkingItemsChanging()
        {
            if (_locker != null)
            {
                _locker.Counter++;
            }
            else
            {
                _locker = new WorkingColumnChangedLocker(this);
            }

            return _locker;
        }

        /// <summary>
        /// Rows and columns are built synchronously in the constructor, so there is nothing pending
        /// to wait for.
        /// </summary>
        protected override bool OnCheckIsSynchronized()
        {
            return true;
        }

        /// <summary>
        /// A counted lock that records which columns were working when the first lock was taken,
        /// and decides on the final release whether a refresh is needed.
        /// </summary>
        private class WorkingColumnChangedLocker : IDisposable
        {
            private WSFeatureNodeVM _owner;
            private List<WSColumnVM> _previousWorkingColumns = new List<WSColumnVM>();
            public int Counter { get; set; }
            
            public WorkingColumnChangedLocker(WSFeatureNodeVM featureNode)
			{
                if (featureNode == null)
                {
                    throw new ArgumentNullException("featureNode");
                }
                this._owner = featureNode;

                // The snapshot is a new list, so later changes to the columns do not alter the
                // baseline.
                _previousWorkingColumns = new List<WSColumnVM>(_owner.Columns.Where(x => x.IsWorkging));
                // The first holder brings the counter from 0 to 1; each later
                // LockOnWorkingItemsChanging adds one.
                Counter++;
			}

			public void Dispose()
            {
                // Only the release that brings the counter to zero compares and refreshes. Earlier
                // releases just count down.
                Counter--;
                if (Counter>0)
                    return;
                
                var currentColumns = new List<WSColumnVM>(_owner.Columns.Where(x => x.IsWorkging));
                var samesBetweenArrays = currentColumns.Intersect(_previousWorkingColumns);
                // Example: previous {A,B}, current {A,C}. The counts are equal at 2, but the
                // intersection {A} has 1 element, not 2, so the columns count as changed. A
                // different count alone also counts as changed.
                bool isChanged = (currentColumns.Count != _previousWorkingColumns.Count) ||
                                 ( samesBetweenArrays.Count() != currentColumns.Count);
                if (isChanged)
                {
                    this._owner.OnWorkingColumsChanged();
                }
                // Clearing the owner's reference lets the node's working-items event reach
                // OnWorkingColumsChanged again, and lets the next edit create a new snapshot.
                _owner._locker = null;
                _owner = null;
            }
        }
    }
}
