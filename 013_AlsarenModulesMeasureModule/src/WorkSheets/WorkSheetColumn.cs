/*
 * Represents one frame as a worksheet column keyed by a Guid. Its working flag decides whether
 * ValueRow statistics count the column's cells.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    /// <summary>
    /// A column in worksheet. It represents a measured frame.
    /// </summary>
    public class WorkSheetColumn : INamedObject<Guid>
    {
        /// <summary>
        /// Starts false, so a new column is ignored by ValueRow statistics until IsWorking is set.
        /// </summary>
        private bool _isWorking;

        private readonly FeatureNode _parent;

        public event EventHandler IsWorkingChanged;

        public Guid Name { get; private set; }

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

        internal WorkSheetColumn(FeatureNode parent, Guid guid)
        {
            _parent = parent;
            this.Name = guid;
        }

        private void OnIsWorkingChanged()
        {
            // The owning FeatureNode is notified before IsWorkingChanged handlers run.
            _parent.OnWorkingItemsChanged();

            var handler = IsWorkingChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

    }
}
