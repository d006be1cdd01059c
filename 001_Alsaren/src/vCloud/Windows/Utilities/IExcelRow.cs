/*
 * Row of Excel cells with an optional height. Cells can be appended, inserted at an index, or
 * padded with a given number of empty cells.
 */
using System.Collections.Generic;

namespace vCloud.Windows.Utilities
{
    public interface IExcelRow
    {
        short? Height { get; set; }

        List<ExcelCell> Cells { get; }

        /// <summary>
        /// Get row cell count.
        /// </summary>
        int CellCount { get; }

        void Add(ExcelCell cell);

        void AddEmptyCell(int qty);

        void Insert(int index, ExcelCell cell);
    }
}
