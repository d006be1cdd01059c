/*
 * Builds legacy .xls workbooks with NPOI. Callers fill ExcelRow lists with typed cells (string,
 * bool, date, double). Each cell writes its value, then applies its style and any merged region.
 * ExcelBuilder owns a single HSSFWorkbook: styles, formats and fonts come from it, each
 * CreateSheet call turns one row list into a new sheet, and Save writes the whole workbook to
 * disk. DefaultStyle must be set before CreateSheet, because it is only applied while a sheet is
 * being built. Save comes after all sheets are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// A cell's position in Cells becomes its column index in the sheet, so order matters and
    /// Insert shifts every later cell one column to the right.
    /// </summary>
    public class ExcelRow : IExcelRow
    {
        /// <summary>
        /// When set, this is copied to IRow.Height, which NPOI measures in twentieths of a point;
        /// null leaves the sheet's default row height.
        /// </summary>
        public short? Height { get; set; }
        public List<ExcelCell> Cells { get; }

        public int CellCount => Cells.Count;

        public ExcelRow()
        {
            Cells = new List<ExcelCell>();
        }

        public void Add(ExcelCell cell)
        {
            Cells.Add(cell);
        }

        public void Insert(int index, ExcelCell cell)
        {
            Cells.Insert(index, cell);
        }

        /// <summary>
        /// Pads with empty string cells; a qty of zero or less adds nothing. After a cell with
        /// ColSpan 3, adding two empty cells keeps the next real cell in the column just past the
        /// merge.
        /// </summary>
        public void AddEmptyCell(int qty)
        {
            for (var i = 0; i < qty; i++)
            {
                Cells.Add(new StringCell(string.Empty));
            }
        }
    }

    public abstract class ExcelCell
    {
        protected ICellStyle _style;
        protected int _rowSpan;
        protected int _colSpan;

        public ICellStyle Style
        {
            get => _style;
            set => _style = value;
        }

        public int RowSpan
        {
            get => _rowSpan;
            set => _rowSpan = value;
        }

        public int ColSpan
        {
            get => _colSpan;
            set => _colSpan = value;
        }

        public ExcelCell(ICellStyle style, int rowSpan, int colSpan)
        {
            _rowSpan = rowSpan;
            _colSpan = colSpan;
            _style = style;
        }

        /// <summary>
        /// Subclasses write their value first and then call this. It applies the style only when
        /// one is set, and adds a merged region only when a span exceeds 1.
        /// </summary>
        public virtual void PutInExcel(ICell cell)
        {
            if (_style != null)
                cell.CellStyle = _style;
            if (_rowSpan > 1 || _colSpan > 1)
            {
                // Spans below 1 are treated as 1. A cell at row 2, column 3 with RowSpan 2 and
                // ColSpan 3 merges rows 2–3 and columns 3–5.
                var rowSpan = _rowSpan < 1 ? 1 : _rowSpan;
                var colSpan = _colSpan < 1 ? 1 : _colSpan;
                cell.Sheet.AddMergedRegion(new CellRangeAddress(cell.RowIndex, cell.RowIndex + rowSpan - 1,
                    cell.ColumnIndex, cell.ColumnIndex + colSpan - 1)
                );
            }
        }
    }

    /// <summary>
    /// 字符串
    /// </summary>
    public class StringCell : ExcelCell
    {
        string _value;
        public StringCell(string value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1)
            : base(style, rowSpan, colSpan)
        {
            _value = value;
        }
        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(_value);
            base.PutInExcel(cell);
        }
    }

    /// <summary>
    /// 布尔类型
    /// </summary>
    public class BoolCell : ExcelCell
    {
        bool _value;
        public BoolCell(bool value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1)
            : base(style, rowSpan, colSpan)
        {
            _value = value;
        }
        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(_value);
            base.PutInExcel(cell);
        }
    }

    /// <summary>
    /// 日期类型
    /// </summary>
    public class DateCell : ExcelCell
    {
        DateTime _value;
        public DateCell(DateTime value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1)
            : base(style, rowSpan, colSpan)
        {
            _value = value;
        }
        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(_value);
            base.PutInExcel(cell);
        }
    }

    /// <summary>
    /// Double类型
    /// </summary>
    public class DoubleCell : ExcelCell
    {
        double _value;
        public DoubleCell(double value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1)
            : base(style, rowSpan, colSpan)
        {
            _value = value;
        }
        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(_value);
            base.PutInExcel(cell);
        }
    }

    /// <summary>
    /// Excel文件生成辅助类
    /// </summary>
    public class ExcelBuilder
    {
        /// <summary>
        /// Everything this builder creates (styles, formats, fonts and sheets) belongs to this one
        /// workbook.
        /// </summary>
        protected IWorkbook _workbook;
        /// <summary>
        /// During CreateSheet this is copied into every cell whose Style is null, so those cells
        /// keep it afterwards.
        /// </summary>
        public ICellStyle DefaultStyle { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExcelBuilder()
        {
            _workbook = new HSSFWorkbook();
        }

        /// <summary>
        /// 创建单元格样式
        /// </summary>
        /// <returns></returns>
        public ICellStyle CreateCellStyle()
        {
            return _workbook.CreateCellStyle();
        }

        /// <summary>
        /// 创建数据格式
        /// </summary>
        /// <returns></returns>
        public IDataFormat CreateDataFormat()
        {
            return _workbook.CreateDataFormat();
        }

        /// <summary>
        /// 创建字体
        /// </summary>
        /// <returns></returns>
        public IFont CreateFont()
        {
            return _workbook.CreateFont();
        }

        /// <summary>
        /// 构建工作表
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sheetName"></param>
        /// <param name="colWidths">列宽，以字符为单位，可为空；其中某列为空时该列自适应列宽</param>
        /// <returns></returns>
        public ISheet CreateSheet(List<IExcelRow> data, string sheetName = null, List<double?> colWidths = null)
        {
            // A missing name becomes "Sheet" plus the sheet count plus one. With two sheets that
            // gives "Sheet3"; if that name is taken, "Sheet3(1)", "Sheet3(2)" and so on are tried
            // until one is free.
            if (string.IsNullOrWhiteSpace(sheetName))
            {
                sheetName = $"Sheet{_workbook.NumberOfSheets + 1}";
                int idx = 1;
                while (_workbook.GetSheet(sheetName) != null)
                {
                    sheetName = $"Sheet{_workbook.NumberOfSheets + 1}({idx++})";
                }
            }
            ISheet sheet = _workbook.CreateSheet(sheetName);
            // Row indexes follow list positions. A row with null or empty Cells stays an empty
            // row, and a null cell leaves its column blank.
            for (int i = 0; i < data.Count; i++)
            {
                IRow row = sheet.CreateRow(i);
                var rowdata = data[i];

                if (rowdata.Height != null)
                {
                    row.Height = rowdata.Height.Value;
                }
                if (data[i].Cells != null && data[i].Cells.Count > 0)
                {
                    for (int j = 0; j < data[i].Cells.Count; j++)
                    {
                        ExcelCell cell = data[i].Cells[j];
                        if (cell != null)
                        {
                            ICell xlscell = row.CreateCell(j);
                            if (cell.Style == null)
                                cell.Style = DefaultStyle;
                            cell.PutInExcel(xlscell);
                        }
                    }
                }
            }

            // Widths are applied after all rows are written, so AutoSizeColumn can measure the
            // content. Columns beyond the list keep their default width.
            if (colWidths != null)
            {
                for (int i = 0; i < colWidths.Count; i++)
                {
                    double? wid = colWidths[i];
                    if (wid != null)
                    {
                        //注意单位转换
                        //https://www.codeproject.com/Questions/776106/npoi-Setcolumnwidth-meaning-is-incorrect-and-not-c
                        //https://stackoverflow.com/questions/39762922/npoi-auto-adjust-column-width-when-filtering
                        wid = (wid.Value > 0 ? wid.Value : sheet.DefaultColumnWidth) + 1.0;//在NPOI中一个字符是1.0,而原始的一个字符是256.0
                        // NPOI counts width in 1/256 of a character. A width of 10 becomes (10 +
                        // 1) × 256 = 2816, and zero or a negative value falls back to
                        // DefaultColumnWidth plus one.
                        sheet.SetColumnWidth(i, Convert.ToInt32(wid.Value * 256.0)); //单位转换
                    }
                    else
                    {
                        sheet.AutoSizeColumn(i);
                    }
                }
            }
            return sheet;
        }

        /// <summary>
        /// Serializes the whole workbook to memory first, then writes the bytes out;
        /// FileMode.Create replaces any existing file.
        /// </summary>
        public void Save(string fileName)
        {
            var stream = new MemoryStream();
            _workbook.Write(stream);
            var buf = stream.ToArray();
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                fs.Write(buf, 0, buf.Length);
                fs.Flush();
            }
        }
    }
}
