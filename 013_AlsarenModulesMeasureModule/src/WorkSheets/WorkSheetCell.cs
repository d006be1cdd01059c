using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule.WorkSheets
{
    /// <summary>
    /// Represents an intersection unit in worksheet.
    /// </summary>
    internal abstract class WorkSheetCell<T> : UpdateObjectBase, IWorkSheetCell, INamedObject<WorkSheetColumn>
        where T : WorkSheetRow
    {
        /// <summary>
        /// Gets the row which the current cell belongs to.
        /// </summary>
        public T Row { get; private set; }

        /// <summary>
        /// Row is exposed through the interface as the base type.
        /// </summary>
        WorkSheetRow IWorkSheetCell.Row
        {
            get
            {
                return Row;
            }
        }

        /// <summary>
        /// Gets the column which the current cell belongs to.
        /// </summary>
        public WorkSheetColumn Column { get; private set; }

        WorkSheetColumn INamedObject<WorkSheetColumn>.Name
        {
            get
            {
                return Column;
            }
        }

        private string _description;

        /// <summary>
        /// Gets the description of the current cell.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            // Setting a different text triggers TryUpdate; setting the same text does nothing.
            protected set
            {
                if (_description != value)
                {
                    _description = value;
                    this.TryUpdate();
                }
            }
        }

        private string _addtionalDescription;

        /// <summary>
        /// Gets the description addtional info of the current cell.
        /// </summary>
        public string AddtionalDescription
        {
            get
            {
                return _addtionalDescription;
            }
            protected set
            {
                if (_addtionalDescription != value)
                {
                    _addtionalDescription = value;
                    this.TryUpdate();
                }
            }
        }

        protected WorkSheetCell(WorkSheetColumn column, WorkSheetRow row)
        {
            if (column == null)
                throw new ArgumentNullException("column");
            if (row == null)
                throw new ArgumentNullException("row");

            this.Column = column;
            // If the row is not of type T, Row ends up null instead of an exception being thrown.
            this.Row = row as T;
        }

        /// <summary>
        /// Deactivation lets subclasses release event subscriptions when the cell leaves the sheet.
        /// </summary>
        public void DeActivate()
        {
            OnDeActivate();
        }

        protected abstract void OnDeActivate();
    }
}
