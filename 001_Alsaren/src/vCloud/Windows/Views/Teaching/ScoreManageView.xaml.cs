/*
 * Code-behind for a score list. Scrolling to the bottom runs the view model's ShowMoreCommand, and
 * the export button copies the model's AnswerSheets into a list and writes it to an .xls file the
 * user picks. The export first builds NPOI cell styles through ExcelBuilder. It then builds a
 * title row, a header row and one row per record, each five cells wide. Finally it turns these
 * rows into a single sheet, saves it, and reports success or the exception message through the UI
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using vCloud.Windows.Utilities;
using Microsoft.Win32;
using NPOI.SS.UserModel;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// ScoreManageView.xaml 的交互逻辑
    /// </summary>
    public partial class ScoreManageView : UserControl
    {
        #region ctor
        /// <summary>
        /// 构造函数
        /// </summary>
        public ScoreManageView()
        {
            this.InitializeComponent();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 滚动条刷新
        /// </summary>
        private void DataGridName_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroll = e.OriginalSource as ScrollViewer;

            // This only fires when the content overflows and the offset equals ScrollableHeight
            // exactly, e.g. 600 and 600.
            if (scroll != null && scroll.ScrollableHeight > 0)
            {
                if (scroll.ScrollableHeight.Equals(scroll.VerticalOffset))
                {
                    if (DataContext is ScoreManageViewModel viewModel)
                    {
                        viewModel.ShowMoreCommand.Execute(null);
                    }
                }
            }
        }
        /// <summary>
        /// OnExport builds the whole workbook in memory from the given records and writes it only
        /// after the user confirms a file name.
        /// </summary>
        private void OnExport(object sender, List<AnswerSheetDataViewModel> records)
        {
            // 保存
            SaveFileDialog sfd = new SaveFileDialog();
            var accountDetail = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
            sfd.Filter = "Excel|*.xls";
            // The translated ExportStudentScoreTitle text is a format string filled with the
            // account's display name. An underscore and today's date as year-month-day joined by
            // hyphens are then appended.
            sfd.FileName = string.Format(TranslateHelper.Translate("ExportStudentScoreTitle"), accountDetail.DisplayName)
                + "_" + DateTime.Now.ToString("yyyy-MM-dd");
            // If the dialog is cancelled, the method returns without building or writing anything.
            if (sfd.ShowDialog() == true)
            {
                // 创建
                ExcelBuilder builder = new ExcelBuilder();
                List<IExcelRow> rows = new List<IExcelRow>();

                #region 样式
                // 样式
                ICellStyle titleStyle = builder.CreateCellStyle();
                IFont titleFont = builder.CreateFont();
                titleFont.IsBold = true;
                titleFont.FontHeightInPoints = 12;
                titleStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                titleStyle.SetFont(titleFont);
                titleStyle.BorderLeft = BorderStyle.Thin;
                titleStyle.BorderTop = BorderStyle.Thin;
                titleStyle.BorderRight = BorderStyle.Thin;
                titleStyle.BorderBottom = BorderStyle.Thin;

                ICellStyle textStyle = builder.CreateCellStyle();
                IFont textFont = builder.CreateFont();
                textFont.FontHeightInPoints = 12;
                textStyle.SetFont(textFont);
                textStyle.BorderLeft = BorderStyle.Thin;
                textStyle.BorderTop = BorderStyle.Thin;
                textStyle.BorderRight = BorderStyle.Thin;
                textStyle.BorderBottom = BorderStyle.Thin;
                // The text style is 12-point with thin borders and becomes the builder's default.
                // The cells below that pass a null style are the ones not given an explicit style.
                builder.DefaultStyle = textStyle;

                // A centred, bordered style with no font set, used for the serial number and score
                // cells.
                ICellStyle centerTextStyle = builder.CreateCellStyle();
                centerTextStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                centerTextStyle.BorderLeft = BorderStyle.Thin;
                centerTextStyle.BorderTop = BorderStyle.Thin;
                centerTextStyle.BorderRight = BorderStyle.Thin;
                centerTextStyle.BorderBottom = BorderStyle.Thin;
                #endregion

                string userName = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail?.DisplayName;
                // 标题行
                IExcelRow exportTitle = new ExcelRow();
                // The title cell joins the display name, a double hyphen and the translated title.
                // The four empty cells after it make the title row five cells, as wide as the
                // header.
                exportTitle.Add(new StringCell(userName + "-- " + TranslateHelper.Translate("ExportStudentScoreTitle"), titleStyle, 1, 5));
                exportTitle.AddEmptyCell(4);
                rows.Add(exportTitle);

                // 第一行表头
                IExcelRow headerRow = new ExcelRow();
                // Header columns in order: serial number, class, student name, subject, score.
                // Each data row below follows this order.
                headerRow.Add(new StringCell(TranslateHelper.Translate("SerialNumber2"), null, 1, 1));
                headerRow.Add(new StringCell(TranslateHelper.Translate("Class"), null, 1, 1));
                headerRow.Add(new StringCell(TranslateHelper.Translate("StudentName"), null, 1, 1));
                headerRow.Add(new StringCell(TranslateHelper.Translate("Subject"), null, 1, 1));
                headerRow.Add(new StringCell(TranslateHelper.Translate("Score"), null, 1, 1));
                rows.Add(headerRow);

                // 数据导出
                int count = 1;
                    foreach (var row in records)
                    {
                        IExcelRow excelrow = new ExcelRow();
                        excelrow.Add(new DoubleCell(count, centerTextStyle, 1, 1));
                        excelrow.Add(new StringCell(row.ClassName, null, 1, 1));
                        excelrow.Add(new StringCell(row.StudentName, null, 1, 1));
                        excelrow.Add(new StringCell(row.ExamName, null, 1, 1));
                        double dem = 0;
                        // TryParse uses the current culture and sets dem to 0 on failure. Under a
                        // culture with '.' as the decimal separator, "87.5" exports 87.5, while
                        // null or non-numeric text exports 0.
                        double.TryParse(row.Score, out dem);
                        excelrow.Add(new DoubleCell(dem, centerTextStyle, 1, 1));
                        rows.Add(excelrow);
                        count++;
                    }
                    // 列
                    var cols = new double?[5].ToList();
                builder.CreateSheet(rows, "Sheet1", cols);
                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                // A failed save is shown to the user as the exception message rather than thrown;
                // a successful one shows the ExportSuccess hint.
                try
                {
                    // 保存
                    builder.Save(sfd.FileName);
                    uiManager.ShowHintMessage("ExportSuccess");
                }
                catch (Exception ex)
                {
                    uiManager.ShowHintMessage(ex.Message.ToString());
                }
            }
        }
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is ScoreManageViewModel viewModel)
            {
                // ToList copies the current AnswerSheets into a new list, so the export works on
                // the records present at click time. With any other DataContext, the click does
                // nothing.
                this.OnExport(this, viewModel.AnswerSheets.ToList());
            }
        }
        #endregion
    }
}
