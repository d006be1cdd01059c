/*
 * View models for the cells of work-sheet tables. WSCellVM adds a supplementary description to the
 * base description and joins the two in ToString. WSValueCellVM mirrors an IWorkSheetCell while it
 * is active by listening to the cell's Updated event, and it shows the cell's supplementary text
 * in brackets only when the measure settings enable percentiles. WSResultCellVM holds GAInDays and
 * EDD values and raises FullDesription whenever either text part changes.
 */
using System;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.WorkSheets
{
    /// <summary>
    /// 表格类枚举
    /// </summary>
    public abstract class WSCellVM : ActivableViewModel
    {
        #region Properties

        private string _addtionalDescription;
        /// <summary>
        /// 补充描述
        /// </summary>
        public string AddtionalDescription
        {
            get { return _addtionalDescription; }
            set
            {
                // The hook runs after the change notification, which lets subclasses such as
                // WSResultCellVM raise the properties that depend on this text.
                if (!string.Equals(_addtionalDescription, value))
                {
                    _addtionalDescription = value;
                    RaisePropertyChanged(() => AddtionalDescription);
                    OnAddtionalDescriptionChanged();
                }
            }
        }
        #endregion Properties

        #region Methods

        public override string ToString()
        {
            // Null or empty supplementary text leaves Description on its own; otherwise the two
            // are joined by a space, e.g. "12.3" and "[50]" give "12.3 [50]".
            if (string.IsNullOrEmpty(AddtionalDescription))
            {
                return Description;
            }

            return string.Format("{0} {1}", Description, AddtionalDescription);
        }

        virtual protected void OnAddtionalDescriptionChanged()
        {
        }
        #endregion Methods

    }

    /// <summary>
    /// 测量值单位
    /// </summary>
    public class WSValueCellVM : WSCellVM
    {
        #region Constructors

        public WSValueCellVM(WorkSheetColumn column, IWorkSheetCell cell)
        {
            _column = column;
            _cell = cell;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Subscribes before the immediate refresh, so no Updated raised after activation is
        /// missed; the refresh runs even without a cell and then clears both texts. Deactivation
        /// unsubscribes, so updates stop reaching an inactive cell.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                if (_cell != null)
                {
                    _cell.Updated += OnUpdated;
                }
                OnUpdated(_cell, EventArgs.Empty);
            }
            else
            {
                if (_cell != null)
                {
                    _cell.Updated -= OnUpdated;
                }
            }
            base.OnIsActiveChanged();
        }

        private void OnUpdated(object sender, EventArgs eventArgs)
        {
            if (_cell == null)
            {
                Description = string.Empty;
                AddtionalDescription = string.Empty;
            }
            else
            {
                Description = _cell.Description;
                // ShowPercentile is read on each update, so a change to that setting takes effect
                // the next time the cell updates or is activated.
                if (string.IsNullOrEmpty(_cell.AddtionalDescription) ||
                        !MeasureSettingVM.Instance.ShowPercentile)
                {
                    AddtionalDescription = string.Empty;
                }
                else
                {
                    AddtionalDescription = string.Format("[{0}]", _cell.AddtionalDescription);
                }
            }
        }

        #endregion Methods

        #region Properties

        private readonly IWorkSheetCell _cell;
        private readonly WorkSheetColumn _column;
        internal WorkSheetColumn Column { get { return _column; } }
        #endregion Properties
    }
    /// <summary>
    /// 结果值单位
    /// </summary>
    public class WSResultCellVM : WSCellVM
    {
        /// <summary>
        /// Computed from ToString, so both text change hooks below re-raise it.
        /// </summary>
        public string FullDesription { get { return ToString(); } }

        #region Properties
        private float _ga;
        private DateTime? _edd;
        /// <summary>
        /// GA in days
        /// </summary>
        public float GAInDays
        {
            get { return _ga; }
            set
            {
                // Exact float comparison; only a changed value raises GAInDays.
                if (_ga != value)
                {
                    _ga = value;
                    RaisePropertyChanged(() => GAInDays);
                }
            }
        }

        /// <summary>
        /// EDD
        /// </summary>
        public DateTime? EDD
        {
            get { return _edd; }
            set
            {
                if (_edd != value)
                {
                    _edd = value;
                    RaisePropertyChanged(() => EDD);
                }
            }
        }
        #endregion Properties

        protected override void OnDescriptionChanged()
        {
            base.OnDescriptionChanged();
            RaisePropertyChanged(() => FullDesription);
        }

        protected override void OnAddtionalDescriptionChanged()
        {
            base.OnAddtionalDescriptionChanged();
            RaisePropertyChanged(() => FullDesription);
        }
    }
}
