/*
 * Builds printable reports from XAML flow-document templates. A template file is loaded into a
 * FlowDocument, and tables for OB statistics, BPS, fetal compare and worksheet measurements are
 * filled into elements the template names, followed by clip images and graphs. The filled document
 * is rendered once to a bitmap and saved as an XPS file. Derived templates come from a static
 * registry keyed by template type string; each instance lazily builds its own snapshot document,
 * and all snapshots share one static data context. Every table generator adds its columns first
 * and then rows whose cell counts and spans are sized to those columns, so column rules and row
 * rules must change together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.View.Reports.Sections;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ClipboardModule.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Services.SystemServices;
using Size = System.Windows.Size;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    public abstract class ReportTemplate : ViewModel, INamedObject<string>
    {
        /// <summary>
        /// Fills the worksheet section with an OB features table for non-compare OB data, then the
        /// general measurement table. It then shows or hides the section title depending on whether
        /// either table received any rows.
        /// </summary>
        private static class WorkSheetSectionGenerator
        {
            /// <summary>
            /// Each named element is optional. If the document, the section or its title border is
            /// missing, nothing is generated and the title keeps the visibility the template gave
            /// it.
            /// </summary>
            public static void Generate(FlowDocument flowDocument, WorkSheetViewModel workSheet, WorkSheetStyles workSheetStyles)
            {
                if (flowDocument == null)
                {
                    return;
                }

                var workSheetSection = flowDocument.FindName("workSheetSection") as Section;

                if (workSheetSection == null)
                {
                    return;
                }

                var sectionTitleBorder = flowDocument.FindName("workSheetSectionTitle") as Border;

                if (sectionTitleBorder == null)
                {
                    return;
                }

                bool addedOBFeatureTable = false;
                bool addedWorkSheetTable = false;

                var obFeatureWorkSheetTable = flowDocument.FindName("obFeaturesWorkSheetTable") as Table;

                if (obFeatureWorkSheetTable != null)
                {
                    // The OB features table is built first because its outcome is passed on: when
                    // it was added, the worksheet table starts with a header separator row that
                    // divides the two tables.
                    addedOBFeatureTable = TryGenerateOBFeaturesTable(obFeatureWorkSheetTable, workSheet, workSheetStyles);
                }

                var workSheetTable = flowDocument.FindName("workSheetTable") as Table;

                if (workSheetTable != null)
                {
                    addedWorkSheetTable = TryGenerateWorkSheetTable(workSheetTable, workSheet, workSheetStyles, addedOBFeatureTable);
                }

                // Collapsing the title when both tables stayed empty keeps a bare heading out of
                // the report; a table element missing from the template counts as not added.
                sectionTitleBorder.Visibility = addedOBFeatureTable || addedWorkSheetTable ? Visibility.Visible : Visibility.Collapsed;
            }

            /// <summary>
            /// Returns true only when columns and rows were actually added. It makes two passes
            /// over the same fetal, scan and feature nodes: the first finds the largest count of
            /// working columns, and the second emits rows sized to that count.
            /// </summary>
            private static bool TryGenerateOBFeaturesTable(Table workSheetTable, WorkSheetViewModel workSheetVM, WorkSheetStyles workSheetStyles)
            {
                // Compare mode is left out here because that mode has its own section, built by
                // OBFetalCompareSectionGenerator.
                if (null != workSheetTable && null != workSheetVM.OBInfoVM && false == workSheetVM.OBInfoVM.FetalCompare && true == workSheetVM.OBInfoVM.HasWorkingOBFetureNodes)
                {
                    var obInfoNode = workSheetVM.OBInfoVM;
                    int workingColumnsCount = 0;

                    // Empty fetal and scan nodes are skipped in both passes, so the column count
                    // reflects only nodes that can produce rows.
                    foreach (var fetalNode in obInfoNode.OBFeaturesFetalNodes)
                    {
                        if (fetalNode.IsEmpty)
                        {
                            continue;
                        }

                        foreach (var scanNode in fetalNode.ChildNodes)
                        {
                            if (scanNode.IsEmpty)
                            {
                                continue;
                            }

                            foreach (var featureNode in scanNode.ChildNodes)
                            {
                                // The widest feature wins. If one feature has 2 working columns
                                // and another has 4, workingColumnsCount becomes 4, and narrower
                                // rows are padded with empty cells later.
                                var columnsCount = featureNode.Columns.Count(x => x.IsWorkging);
                                if (columnsCount > workingColumnsCount)
                                {
                                    workingColumnsCount = columnsCount;
                                }
                            }
                        }
                    }

                    // Capping at FetusNode.DefaultOBItemMaxColumnsCount bounds the table width.
                    // Value rows loop to the same count, so working cells beyond the cap are not
                    // printed.
                    workingColumnsCount = Math.Min(workingColumnsCount, FetusNode.DefaultOBItemMaxColumnsCount);

                    if (workingColumnsCount > 0)
                    {
                        // Column order is name, one value column per working column, then result,
                        // unit, GA and an optional EDD column. With 3 working columns and EDD on,
                        // the table has 1 + 3 + 4 = 8 columns.
                        workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.NameColumnWidth });

                        for (int column = 0; column < workingColumnsCount; column++)
                        {
                            workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.ValueColumnWidth });
                        }

                        workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.OBFeatureResultColumnWidth });
                        workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.OBFeatureUnitColumnWidth });
                        workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.GAColumnWidth });

                        // The SupportEDD setting, defaulting to 1, is read again for the header
                        // row and for every value row. All three reads must agree, or cell counts
                        // drift away from the column count.
                        if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEDD", 1) == 1)
                        {
                            workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.EDDColumnWidth });
                        }

                        var tableRowGroup = new TableRowGroup();
                        workSheetTable.RowGroups.Add(tableRowGroup);

                        tableRowGroup.Rows.Add(GenerateOBFeaturesTableHeaderRow(workingColumnsCount, workSheetStyles));

                        foreach (var fetalNode in obInfoNode.OBFeaturesFetalNodes)
                        {
                            if (fetalNode.IsEmpty)
                            {
                                continue;
                            }

                            foreach (var scanNode in fetalNode.ChildNodes)
                            {
                                if (scanNode.IsEmpty)
                                {
                                    continue;
                                }

                                // The full column count is passed so title and separator rows can
                                // span the whole table, while workingColumnsCount sizes the value
                                // cells.
                                var featureNodeRows = GenerateOBFeaturesScanNode(scanNode, workSheetStyles, workSheetTable.Columns.Count, workingColumnsCount);

                                tableRowGroup.Rows.AddRange(featureNodeRows);
                            }
                        }

                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Header cells line up with the columns added above: MeasureName, the numbers 1 to
            /// maxColumn, then Statistic, Unit, GA, and EDD when supported. With maxColumn 2 and
            /// EDD off, the labels are MeasureName, 1, 2, Statistic, Unit, GA.
            /// </summary>
            private static TableRow GenerateOBFeaturesTableHeaderRow(int maxColumn, WorkSheetStyles workSheetStyles)
            {
                var tableRow = new TableRow();

                var featureHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowName);
                tableRow.Cells.Add(GenerateCell(new CellValue("MeasureName", true), featureHeaderStyle));

                var cellHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowValue);

                // Column numbers start at 1 and are only formatted with the UI culture; the fixed
                // labels are passed through Translate by CellValue.
                for (int column = 1; column <= maxColumn; column++)
                {
                    tableRow.Cells.Add(GenerateCell(new CellValue(column.ToString(CultureInfo.CurrentUICulture)), cellHeaderStyle));
                }

                tableRow.Cells.Add(GenerateCell(new CellValue("Statistic", true), cellHeaderStyle));
                tableRow.Cells.Add(GenerateCell(new CellValue("Unit", true), cellHeaderStyle));
                tableRow.Cells.Add(GenerateCell(new CellValue("GA", true), cellHeaderStyle));

                if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEDD", 1) == 1)
                {
                    var eddHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowUnit);
                    tableRow.Cells.Add(GenerateCell(new CellValue("EDD", true), eddHeaderStyle));
                }

                return tableRow;
            }

            /// <summary>
            /// For an enabled scan node with at least one working column, this adds a title row,
            /// then each non-empty feature node's value rows followed by a separator. Any other
            /// scan node yields an empty list.
            /// </summary>
            private static List<TableRow> GenerateOBFeaturesScanNode(OBFeaturesScanNodeVM scanNodeVm, WorkSheetStyles workSheetStyles, int tableColumns, int workingColumnsCount)
            {
                List<TableRow> tableRows = new List<TableRow>();

                if (scanNodeVm != null && scanNodeVm.IsEnabled && scanNodeVm.ChildNodes.Any(x => x.Columns.Any(y => y.IsWorkging)))
                {
                    var title = new CellValue(scanNodeVm.Description);

                    var titleStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Title);
                    // The title is indented 10 on the left and spans tableColumns.
                    tableRows.Add(GenerateTitleRow(title, tableColumns, titleStyle, new Thickness(10, 0, 0, 0)));

                    foreach (var featureNode in scanNodeVm.ChildNodes)
                    {
                        if (featureNode.IsEmpty)
                        {
                            continue;
                        }

                        foreach (var row in featureNode.Rows)
                        {
                            // Rows that are not WSValuesRowVM reach GenerateOBFeatureValueRow as
                            // null and add nothing.
                            var valueRows = GenerateOBFeatureValueRow(row as WSValuesRowVM, workSheetStyles, workingColumnsCount);
                            tableRows.AddRange(valueRows);
                        }
                        var separatorRow = GenerateValueSeparatorRow(tableColumns, workSheetStyles);
                        tableRows.Add(separatorRow);
                    }

                    // Drops the separator after the last feature node so the block does not end
                    // with a divider; the title row added earlier keeps the list from being empty
                    // here.
                    if (tableRows.Count > 0)
                    {
                        tableRows.RemoveAt(tableRows.Count - 1);
                    }
                }
                return tableRows;
            }

            /// <summary>
            /// Each visible row becomes a pair of table rows: mainRow holds the values, and
            /// secondRow holds smaller additional text beneath the cells that have it. Cells with
            /// nothing below span both rows. For one plain value with EDD on, mainRow gets name,
            /// value, result, unit, GA and EDD, and secondRow gets only the statistic.
            /// </summary>
            private static List<TableRow> GenerateOBFeatureValueRow(WSValuesRowVM valueRow, WorkSheetStyles workSheetStyles, int workingColumnsCount, double indent = 5)
            {
                List<TableRow> tableRows = new List<TableRow>();

                if (valueRow != null && valueRow.IsVisible)
                {
                    var mainRow = new TableRow();
                    var secondRow = new TableRow();

                    tableRows.Add(mainRow);
                    tableRows.Add(secondRow);

                    var name = new CellValue(valueRow.Description);

                    var nameStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Name);
                    // The name spans both rows; GenerateCell turns the row span of 2 into top and
                    // bottom margins of half the font size.
                    mainRow.Cells.Add(GenerateCell(name, nameStyle, new Thickness(indent, 0, 0, 0), 2));

                    var cellStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Value);

                    for (int column = 0; column < workingColumnsCount; column++)
                    {
                        string cellValue = string.Empty;
                        string addtionalDescription = string.Empty;
                        // Cells beyond the row's WorkingCells, or null cells, still produce an
                        // empty cell. This gives every row workingColumnsCount value cells aligned
                        // with the header.
                        if (column < valueRow.WorkingCells.Count)
                        {
                            var workSheetValueCell = valueRow.WorkingCells[column];

                            if (null != workSheetValueCell)
                            {
                                cellValue = workSheetValueCell.Description;
                                addtionalDescription = workSheetValueCell.AddtionalDescription;
                            }
                        }

                        // An empty additional description lets the value span both rows. Otherwise
                        // the value stays in mainRow and the description goes to secondRow in
                        // reduced type.
                        if (string.IsNullOrEmpty(addtionalDescription))
                        {
                            mainRow.Cells.Add(GenerateCell(new CellValue(cellValue), cellStyle, rowSpan: 2));
                        }
                        else
                        {
                            mainRow.Cells.Add(GenerateCell(new CellValue(cellValue), cellStyle));
                            secondRow.Cells.Add(GenerateCell(new CellValue(addtionalDescription), cellStyle, isAdditional: true));
                        }
                    }

                    // Here the result and statistic are always split across the two rows, even
                    // when empty, so secondRow always receives at least the statistic cell.
                    // Without a Result, both cells stay blank.
                    string resultValue = string.Empty;
                    string resultStatistic = string.Empty;

                    if (valueRow.Result != null)
                    {
                        resultValue = valueRow.Result.ToString();
                        resultStatistic = EnumDescriptionHelper.GetDescription(valueRow.Statistic).Translate();
                    }


                    mainRow.Cells.Add(GenerateCell(new CellValue(resultValue), cellStyle));
                    secondRow.Cells.Add(GenerateCell(new CellValue(resultStatistic), cellStyle, isAdditional: true));

                    mainRow.Cells.Add(GenerateCell(new CellValue(valueRow.Unit.GetDescription()), cellStyle, rowSpan: 2));

                    string strGA = string.Empty;

                    // GA is read only when a result exists, like the result cells above.
                    if (valueRow.Result != null && PatientUtilities.IsValidGA(valueRow.Result.GAInDays))
                    {
                        // GA is held in days and converted to the configured GA unit; a failed
                        // conversion or a negative value leaves the cell blank. FormatedValue's
                        // second part is translated and joined to the first with a space.
                        if (UnitExtension.TryConvertUnit(valueRow.Result.GAInDays, Unit.day, MeasureSettingVM.Instance.GAUnit, out float gaValue))
                        {
                            if (gaValue >= 0f)
                            {
                                var gaFormattedValues = UnitExtension.FormatedValue(MeasureSettingVM.Instance.GAUnit, gaValue);
                                strGA = string.Format("{0} {1}", gaFormattedValues[0], gaFormattedValues[1].Translate());
                            }
                        }
                    }

                    mainRow.Cells.Add(GenerateCell(new CellValue(strGA), cellStyle, rowSpan: 2));

                    // EDD is printed with the system Dateformat parameter and a culture chosen
                    // from the Language parameter: zh-CN for Chinese, en-US for any other value. A
                    // date of zero ticks leaves the cell empty.
                    if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "SupportEDD", 1) == 1)
                    {
                        string strEDD = string.Empty;
                        if (valueRow.Result != null && PatientUtilities.IsValidDateTime(valueRow.Result.EDD))
                        {
                            var valid = valueRow.Result.EDD.Value;
                            if (valid.Ticks > 0)
                            {
                                var systemSettingService = ServiceManager.Instance.GetService<ISystemSettingManager>();

                                var dataFormat = systemSettingService.Parameters.GetItem("Dateformat");
                                var language = systemSettingService.Parameters["Language"].GetAsString();
                                var culture = CultureInfo.CreateSpecificCulture(language == "Chinese" ? "zh-CN" : "en-US");

                                strEDD = valid.ToString(dataFormat.GetAsString(), culture);
                            }
                        }

                        var eddStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Unit);
                        mainRow.Cells.Add(GenerateCell(new CellValue(strEDD), eddStyle, rowSpan: 2));
                    }
                }
                return tableRows;
            }

            /// <summary>
            /// Builds the general measurement table and returns true when it gained columns. Like
            /// the OB features table, it scans twice: first for the widest working column count,
            /// then to emit rows. Both passes must use the same skip rule so header and rows match.
            /// </summary>
            private static bool TryGenerateWorkSheetTable(Table workSheetTable, WorkSheetViewModel workSheetVM, WorkSheetStyles workSheetStyles, bool hasObFeatureWorkSheet)
            {
                if (workSheetTable != null && workSheetVM != null)
                {
                    int columnsCount = 0;

                    foreach (WSScanNodeVM scanNode in workSheetVM.ScanNodeVMs.Where(x => null != x))
                    {
                        foreach (WSFetusNodeVM fetusNode in scanNode.ChildNodes)
                        {
                            // In fetal compare mode, fetus nodes with an index of 0 or more are
                            // left out of this table; nodes without a WorkSheetNode or with a
                            // negative index are still included.
                            if (null != workSheetVM.OBInfoVM && true == workSheetVM.OBInfoVM.FetalCompare && null != fetusNode.WorkSheetNode && fetusNode.WorkSheetNode.FetusIndex >= 0)
                            {
                                continue;
                            }
                            foreach (WSFolderNodeVM folderNodeVM in fetusNode.ChildNodes)
                            {
                                foreach (WSFeatureNodeVM featureNodeVM in folderNodeVM.ChildNodes)
                                {
                                    var columnsCountInFeature = featureNodeVM.Columns.Count(x => x.IsWorkging);
                                    if (columnsCountInFeature > columnsCount)
                                    {
                                        columnsCount = columnsCountInFeature;
                                    }
                                }
                            }
                        }
                    }

                    // Uses the same cap as the OB features table, and value rows stop at the
                    // capped count.
                    columnsCount = Math.Min(columnsCount, FetusNode.DefaultOBItemMaxColumnsCount);

                    if (columnsCount > 0)
                    {
                        // Layout is name, columnsCount value columns, a result column using the
                        // value width, and a unit column. With 2 working columns the table has 5
                        // columns, matching the header cells MeasureName, 1, 2, Statistic, Unit.
                        workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.NameColumnWidth });

                        for (int column = 0; column < columnsCount; column++)
                        {
                            workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.ValueColumnWidth });
                        }

                        workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.ValueColumnWidth });
                        workSheetTable.Columns.Add(new TableColumn { Width = workSheetStyles.UnitColumnWidth });

                        var tableRowGroup = new TableRowGroup();

                        workSheetTable.RowGroups.Add(tableRowGroup);

                        // When the OB features table sits above, a thin header separator row goes
                        // first to divide the two tables.
                        if (hasObFeatureWorkSheet)
                        {
                            var separatorRow = GenerateHeaderSeparatorRow(workSheetTable.Columns.Count, workSheetStyles.HeaderRowSeparatorHeight, workSheetStyles.FolderRowBorderBrush);
                            tableRowGroup.Rows.Add(separatorRow);
                        }

                        tableRowGroup.Rows.Add(GenerateWorkSheetTableHeaderRow(columnsCount, workSheetStyles));

                        foreach (var scanNode in workSheetVM.ScanNodeVMs.Where(x => null != x))
                        {
                            // Application and category names come from the scan node and are
                            // passed down so each folder title can name them.
                            string applicationName = scanNode.WorkSheetNode.ApplicationName;
                            string categoryName = scanNode.WorkSheetNode.CategoryName;

                            foreach (var fetusNode in scanNode.ChildNodes.Where(x => null != x))
                            {
                                if (null != workSheetVM.OBInfoVM && true == workSheetVM.OBInfoVM.FetalCompare && null != fetusNode.WorkSheetNode && fetusNode.WorkSheetNode.FetusIndex >= 0)
                                {
                                    continue;
                                }
                                // The fetus description is computed once per fetus node and begins
                                // every folder title under it.
                                string fetusString = FetusNode.ParseFetusDescription(fetusNode.WorkSheetNode.FetusIndex);
                                foreach (var folderNode in fetusNode.ChildNodes)
                                {
                                    var folderNodeRows = GenerateFolderNode(folderNode, workSheetStyles, workSheetTable.Columns.Count, columnsCount, applicationName, categoryName, fetusString);
                                    tableRowGroup.Rows.AddRange(folderNodeRows);
                                }
                            }
                        }

                        return true;
                    }
                }

                return false;
            }

            private static TableRow GenerateWorkSheetTableHeaderRow(int maxColumn, WorkSheetStyles workSheetStyles)
            {
                var tableRow = new TableRow();

                var headNameStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowName);
                tableRow.Cells.Add(GenerateCell(new CellValue("MeasureName", true), headNameStyle));

                var cellHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowValue);

                for (int column = 1; column <= maxColumn; column++)
                {
                    tableRow.Cells.Add(GenerateCell(new CellValue(column.ToString(CultureInfo.CurrentUICulture)), cellHeaderStyle));
                }

                tableRow.Cells.Add(GenerateCell(new CellValue("Statistic", true), cellHeaderStyle));


                var eddHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowUnit);
                tableRow.Cells.Add(GenerateCell(new CellValue("Unit", true), eddHeaderStyle));

                return tableRow;
            }

            /// <summary>
            /// Produces a title row naming fetus, category, application, mode and folder. It then
            /// adds each visible value row of every enabled feature node that has working columns,
            /// each followed by a separator.
            /// </summary>
            private static List<TableRow> GenerateFolderNode(WSFolderNodeVM folder, WorkSheetStyles workSheetStyles, int tableColumns, int maxColumn, string applicationName, string cateogryName, string fetalDescription)
            {
                List<TableRow> tableRows = new List<TableRow>();

                if (folder != null && folder.IsEnabled && folder.ChildNodes.Any(x => x.Columns.Any(y => y.IsWorkging)))
                {
                    string category = cateogryName.Translate();
                    string application = applicationName.Translate();

                    // When the folder's own application differs from the scan node's, the folder's
                    // translated application is shown in parentheses instead. For scan application
                    // A and folder application B, the title shows (B) where A would stand.
                    if (false == string.Equals(folder.WorkSheetNode.Application, applicationName))
                    {
                        application = string.Format("({0})", folder.WorkSheetNode.Application.Translate());
                    }

                    // Empty parts still leave their spaces, and the format ends with a trailing
                    // space.
                    string title = string.Format("{0} {1} {2} {3} {4} ", fetalDescription, category, application, folder.WorkSheetNode.ModeName, folder.WorkSheetNode.FolderName);

                    var titleStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Title);
                    tableRows.Add(GenerateTitleRow(new CellValue(title), tableColumns, titleStyle));

                    foreach (var node in folder.ChildNodes)
                    {
                        if (null != node && node.IsEnabled && node.Columns.Any(y => y.IsWorkging))
                        {
                            foreach (var row in node.Rows.Where(x => (x is WSValuesRowVM) && x.IsVisible))
                            {
                                var rowXaml = GenerateValueRow(row as WSValuesRowVM, workSheetStyles, maxColumn);
                                tableRows.AddRange(rowXaml);
                                tableRows.Add(GenerateValueSeparatorRow(tableColumns, workSheetStyles));
                            }
                        }
                    }

                    // Removes the separator after the last value row. If no value row was added,
                    // the last row is the title, so it is removed as well and the folder yields
                    // nothing.
                    if (tableRows.Count > 0)
                    {
                        tableRows.RemoveAt(tableRows.Count - 1);
                    }
                }

                return tableRows;
            }

            /// <summary>
            /// Uses the same two-row layout as the OB feature rows, with two differences: the
            /// result uses Result.Description, and it splits from its statistic only when a
            /// statistic text exists. There are no GA or EDD cells.
            /// </summary>
            private static List<TableRow> GenerateValueRow(WSValuesRowVM valueRow, WorkSheetStyles workSheetStyles, int workingColumnsCount, double indent = 5)
            {
                List<TableRow> tableRows = new List<TableRow>();

                if (valueRow != null && valueRow.IsVisible)
                {
                    var mainRow = new TableRow();
                    var secondRow = new TableRow();

                    tableRows.Add(mainRow);
                    tableRows.Add(secondRow);

                    var name = new CellValue(valueRow.Description);

                    var nameStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Name);
                    mainRow.Cells.Add(GenerateCell(name, nameStyle, new Thickness(indent, 0, 0, 0), 2));

                    var cellStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Value);

                    for (int column = 0; column < workingColumnsCount; column++)
                    {
                        string cellValue = string.Empty;
                        string addtionalDescription = string.Empty;
                        if (column < valueRow.WorkingCells.Count)
                        {
                            var workSheetValueCell = valueRow.WorkingCells[column];

                            if (null != workSheetValueCell)
                            {
                                cellValue = workSheetValueCell.Description;
                                addtionalDescription = workSheetValueCell.AddtionalDescription;
                            }
                        }

                        if (string.IsNullOrEmpty(addtionalDescription))
                        {
                            mainRow.Cells.Add(GenerateCell(new CellValue(cellValue), cellStyle, rowSpan: 2));
                        }
                        else
                        {
                            mainRow.Cells.Add(GenerateCell(new CellValue(cellValue), cellStyle));
                            secondRow.Cells.Add(GenerateCell(new CellValue(addtionalDescription), cellStyle, isAdditional: true));
                        }
                    }

                    string resultValue = string.Empty;
                    string resultStatistic = string.Empty;

                    if (valueRow.Result != null)
                    {
                        resultValue = valueRow.Result.Description;
                        resultStatistic = EnumDescriptionHelper.GetDescription(valueRow.Statistic).Translate();
                    }

                    // A blank statistic lets the result span both rows, so secondRow can end up
                    // with no cells at all for plain rows.
                    if (string.IsNullOrEmpty(resultStatistic))
                    {
                        mainRow.Cells.Add(GenerateCell(new CellValue(resultValue), cellStyle, rowSpan: 2));
                    }
                    else
                    {
                        mainRow.Cells.Add(GenerateCell(new CellValue(resultValue), cellStyle));
                        secondRow.Cells.Add(GenerateCell(new CellValue(resultStatistic), cellStyle, isAdditional: true));
                    }

                    var unitStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Unit);
                    mainRow.Cells.Add(GenerateCell(new CellValue(valueRow.Unit.GetDescription()), unitStyle, rowSpan: 2));
                }
                return tableRows;
            }
        }

        /// <summary>
        /// Fills the OB average table with one row per fetus, holding GA, EDD, EFW, and the GA and
        /// EDD derived from EFW.
        /// </summary>
        private static class OBStatisticSectionGenerator
        {
            public static void Generate(FlowDocument flowDocument, WorkSheetViewModel workSheet, Type templateType, WorkSheetStyles workSheetStyles)
            {
                if (flowDocument == null)
                {
                    return;
                }
                var obStatisticSection = flowDocument.FindName("obInfoSection") as Section;

                if (obStatisticSection == null)
                {
                    return;
                }

                var obStatisticSectionTitle = flowDocument.FindName("obInfoSectionTitle") as Border;
                var obAvgTables = flowDocument.FindName("obAvgInfos") as Table;

                if (obStatisticSectionTitle == null || obAvgTables == null)
                {
                    return;
                }

                var obInfoVm = workSheet.OBInfoVM;

                FetalAvgUsOBInfoVM headerInfo = null;
                // The section appears only when the template's runtime type is exactly
                // OBReportTemplate, compare mode is off, and at least one average entry exists;
                // that first entry supplies the header texts. Any failed check collapses the
                // title. On success, visibility is left as the template defines it.
                if (workSheetStyles == null
                    || obInfoVm == null
                    || !obInfoVm.IsVisible
                    || templateType != typeof(OBReportTemplate)
					|| obInfoVm.FetalCompare
                    || (headerInfo = obInfoVm.FetalAvgUsObInfos.FirstOrDefault()) == null)
                {
                    obStatisticSectionTitle.Visibility = Visibility.Collapsed;
                    return;
                }

                // Six columns in the order of the header and value cells: name, GA, EDD, EFW, GA
                // by EFW, EDD by EFW. The GA and EDD widths are reused for the EFW-derived pair.
                obAvgTables.Columns.Add(new TableColumn { Width = workSheetStyles.NameColumnWidth });
                obAvgTables.Columns.Add(new TableColumn { Width = workSheetStyles.GAColumnWidth });
                obAvgTables.Columns.Add(new TableColumn { Width = workSheetStyles.EDDColumnWidth });
                obAvgTables.Columns.Add(new TableColumn { Width = workSheetStyles.EFWColumnWidth });
                obAvgTables.Columns.Add(new TableColumn { Width = workSheetStyles.GAColumnWidth });
                obAvgTables.Columns.Add(new TableColumn { Width = workSheetStyles.EDDColumnWidth });

                int tableColumns = obAvgTables.Columns.Count;

                var obAvgTableRowGroup = new TableRowGroup();
                obAvgTables.RowGroups.Add(obAvgTableRowGroup);
                obAvgTableRowGroup.Rows.AddRange(GenerateHeaderRow(headerInfo, workSheetStyles));
                var separatorRow = GenerateHeaderSeparatorRow(obAvgTables.Columns.Count, workSheetStyles.HeaderRowSeparatorHeight, workSheetStyles.FolderRowBorderBrush);
                obAvgTableRowGroup.Rows.Add(separatorRow);

                // Entries for which GenerateValueRow returns null are skipped together with their
                // separator.
                foreach (var fetalAvgUsObInfoVm in obInfoVm.FetalAvgUsObInfos)
                {
                    var valueRow = GenerateValueRow(fetalAvgUsObInfoVm, workSheetStyles);

                    if (valueRow != null)
                    {
                        obAvgTableRowGroup.Rows.Add(valueRow);
                        obAvgTableRowGroup.Rows.Add(GenerateValueSeparatorRow(tableColumns, workSheetStyles));
                    }
                }
            }

            /// <summary>
            /// Two header rows. Fetus, GA, EDD and EFW span both rows, while the EFW-derived GA and
            /// EDD show their description above and their suffix below in smaller type.
            /// </summary>
            private static List<TableRow> GenerateHeaderRow(FetalAvgUsOBInfoVM headerInfo, WorkSheetStyles workSheetStyles)
            {
                var result = new List<TableRow>();

                var titleRow = new TableRow();
                var descriptionRow = new TableRow();

                result.Add(titleRow);
                result.Add(descriptionRow);

                var header = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowName);
                var name = new CellValue("Fetus", true);
                var nameCell = GenerateCell(name, header, rowSpan: 2);
                titleRow.Cells.Add(nameCell);

                var cellHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowValue);
                var gaCell = GenerateCell(new CellValue(headerInfo.GestationalAge.Description, true), cellHeaderStyle, rowSpan: 2);
                titleRow.Cells.Add(gaCell);

                var eddCell = GenerateCell(new CellValue(headerInfo.EstimateDueDate.Description, true), cellHeaderStyle, rowSpan: 2);
                titleRow.Cells.Add(eddCell);

                var efwCell = GenerateCell(new CellValue(headerInfo.EFW.Description, true), cellHeaderStyle, rowSpan: 2);
                titleRow.Cells.Add(efwCell);

                var efwGACell = GenerateCell(new CellValue(headerInfo.GestationalAgeByEFW.Description, true), cellHeaderStyle);
                titleRow.Cells.Add(efwGACell);

                var efwGACell2 = GenerateCell(new CellValue(headerInfo.GestationalAgeByEFW.Suffix, true), cellHeaderStyle, isAdditional: true);
                descriptionRow.Cells.Add(efwGACell2);

                var efwEDDCell = GenerateCell(new CellValue(headerInfo.EstimateDueDateByEFW.Description, true), cellHeaderStyle);
                titleRow.Cells.Add(efwEDDCell);

                var efwEDDCell2 = GenerateCell(new CellValue(headerInfo.EstimateDueDateByEFW.Suffix, true), cellHeaderStyle, isAdditional: true);
                descriptionRow.Cells.Add(efwEDDCell2);

                return result;
            }

            /// <summary>
            /// Builds a name cell and five value cells. The row is returned only if some value text
            /// is non-empty; the name cell does not count toward that.
            /// </summary>
            private static TableRow GenerateValueRow(FetalAvgUsOBInfoVM fetalAvgUsObInfoVm, WorkSheetStyles workSheetStyles)
            {
                bool isNullRow = true;

                var row = new TableRow();
                if (fetalAvgUsObInfoVm != null)
                {
                    var title = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Name);
                    var name = new CellValue(fetalAvgUsObInfoVm.Description);
                    var nameCell = GenerateCell(name, title, new Thickness(10, 0, 0, 0));
                    row.Cells.Add(nameCell);

                    // The EFW text joins method and value with a space, so it always contains at
                    // least that space, and a non-null entry is therefore never treated as empty.
                    var cellValues = new[]
                    {
                        new CellValue(fetalAvgUsObInfoVm.GestationalAge.GetValueAsString()),
                        new CellValue(fetalAvgUsObInfoVm.EstimateDueDate.GetValueAsString()),
                        new CellValue(string.Format("{0} {1}",fetalAvgUsObInfoVm.SelectedEFWMethod,fetalAvgUsObInfoVm.EFW.GetValueAsString())),
                        new CellValue(fetalAvgUsObInfoVm.GestationalAgeByEFW.GetValueAsString()),
                        new CellValue(fetalAvgUsObInfoVm.EstimateDueDateByEFW.GetValueAsString())
                    };

                    var cellStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Value);
                    foreach (var cellValue in cellValues)
                    {
                        if (!string.IsNullOrEmpty(cellValue.Description))
                        {
                            isNullRow = false;
                        }
                        var cell = GenerateCell(cellValue, cellStyle);
                        row.Cells.Add(cell);
                    }

                }
                return isNullRow ? null : row;
            }
        }

        /// <summary>
        /// Fills the fetal compare table, shown only when OB info is enabled and in compare mode.
        /// It has one value column per fetus index, with measurements grouped under folder titles.
        /// </summary>
        private static class OBFetalCompareSectionGenerator
        {
            public static void Generate(FlowDocument flowDocument, WorkSheetViewModel workSheet, WorkSheetStyles workSheetStyles)
            {
                if (flowDocument == null)
                {
                    return;
                }
                var obFetalCompareSection = flowDocument.FindName("obFetalCompareSection") as Section;

                if (obFetalCompareSection == null)
                {
                    return;
                }

                var fetalCompareSectionTitle = flowDocument.FindName("fetalCompareSectionTitle") as Border;
                var fetalCompareTable = flowDocument.FindName("fetalCompareTable") as Table;

                if (fetalCompareSectionTitle == null || fetalCompareTable == null)
                {
                    return;
                }

                var obInfoVm = workSheet.OBInfoVM;

                // Unlike the statistic and BPS sections, this one checks IsEnabled rather than
                // IsVisible and does not depend on the template type.
                if (workSheetStyles == null
                    || obInfoVm == null
                    || !obInfoVm.IsEnabled
					|| !obInfoVm.FetalCompare)
                {
                    fetalCompareSectionTitle.Visibility = Visibility.Collapsed;
                    return;
                }

                // Column count is 2 plus the number of fetus indexes: with three fetuses the table
                // has name, three value columns and unit, five in all.
                fetalCompareTable.Columns.Add(new TableColumn { Width = workSheetStyles.NameColumnWidth });
                foreach (var fetalIndex in obInfoVm.FetusIndex)
                {
                    fetalCompareTable.Columns.Add(new TableColumn { Width = workSheetStyles.ValueColumnWidth });
                }
                fetalCompareTable.Columns.Add(new TableColumn { Width = workSheetStyles.UnitColumnWidth });

                var tableRowGroup = new TableRowGroup();
                fetalCompareTable.RowGroups.Add(tableRowGroup);
                tableRowGroup.Rows.Add(GenerateHeaderRow(obInfoVm, workSheetStyles));

                var headerSeparatorRow = GenerateHeaderSeparatorRow(fetalCompareTable.Columns.Count, workSheetStyles.HeaderRowSeparatorHeight, workSheetStyles.FolderRowBorderBrush);
                tableRowGroup.Rows.Add(headerSeparatorRow);

                // Only non-null enabled scan and folder nodes contribute, and each folder's rows
                // are appended in order.
                foreach (var fetalScanNode in obInfoVm.FetalCompareScanNodes.Where(x => x != null && x.IsEnabled))
                {
                    foreach (var fetalFolderNode in fetalScanNode.ChildNodes.Where(x => x != null && x.IsEnabled))
                    {
                        var folderNodeRows = CreateFolderNode(fetalCompareTable.Columns.Count, fetalFolderNode, workSheetStyles);

                        foreach (var tableRow in folderNodeRows)
                        {
                            tableRowGroup.Rows.Add(tableRow);
                        }
                    }
                }
            }

            private static TableRow GenerateHeaderRow(OBInfoVM obInfoVm, WorkSheetStyles workSheetStyles)
            {
                var tableRow = new TableRow();

                var headNameStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowName);
                tableRow.Cells.Add(GenerateCell(new CellValue("MeasureName", true), headNameStyle));

                var cellHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowValue);

                // Each fetus index becomes a header cell with its parsed fetus description, in the
                // same order the value columns were added.
                foreach (var fetalIndex in obInfoVm.FetusIndex)
                {
					var cellValue = new CellValue(FetusNode.ParseFetusDescription(fetalIndex));
                    tableRow.Cells.Add(GenerateCell(cellValue, cellHeaderStyle));
                }

                var unitHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowUnit);
                tableRow.Cells.Add(GenerateCell(new CellValue("Unit", true), unitHeaderStyle));

                return tableRow;
            }

            /// <summary>
            /// Adds a title row, then each visible row of every feature node, with a separator
            /// after each feature node; the last separator is removed. Folders without child nodes
            /// produce an empty list.
            /// </summary>
            private static List<TableRow> CreateFolderNode(int tableColumns, FetalCompareFolderNodeVM folder, WorkSheetStyles workSheetStyles)
            {
                var tableRows = new List<TableRow>();

                if (folder != null && folder.IsEnabled && folder.ChildNodes.Count > 0)
                {
                    var title = new CellValue(folder.Description);
                    var titleStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Title);
                    var titleRow = GenerateTitleRow(title, tableColumns, titleStyle);
                    tableRows.Add(titleRow);

                    foreach (var featureNode in folder.ChildNodes)
                    {
                        foreach (var row in featureNode.Rows.Where(x => x.IsVisible))
                        {
                            var valueRow = GenerateValueRow(row, workSheetStyles);
                            if (valueRow != null)
                            {
                                tableRows.Add(valueRow);
                            }
                        }
                        var separatorRow = GenerateValueSeparatorRow(tableColumns, workSheetStyles);
                        tableRows.Add(separatorRow);
                    }

                    if (tableRows.Count > 0)
                    {
                        tableRows.RemoveAt(tableRows.Count - 1);
                    }
                }

                return tableRows;
            }

            /// <summary>
            /// Cells follow the order of the row's FetalIndex and look up WorkingCells by that
            /// index, so a fetus with no cell or an empty description gets a blank cell. The row
            /// fits the table only when FetalIndex has as many entries as the OB info's FetusIndex.
            /// </summary>
            private static TableRow GenerateValueRow(FetalCompareRowVM valueRow, WorkSheetStyles workSheetStyles, double indent = 5)
            {
                if (valueRow != null)
                {
                    var row = new TableRow();

                    var name = new CellValue(valueRow.Description);
                    var nameStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Name);
                    var nameCell = GenerateCell(name, nameStyle, new Thickness(indent, 0, 0, 0));
                    row.Cells.Add(nameCell);

                    var cellStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Value);

                    foreach (var fetalIndex in valueRow.FetalIndex)
                    {
                        string cellValue = string.Empty;
                        var workSheetValueCell = valueRow.WorkingCells.TryGetItem(fetalIndex);
                        if (workSheetValueCell != null && false == string.IsNullOrEmpty(workSheetValueCell.Description) )
                        {
                            cellValue = workSheetValueCell.Description;
                        }
                        var cell = GenerateCell(new CellValue(cellValue), cellStyle);
                        row.Cells.Add(cell);
                    }

                    var unitValue = valueRow.Unit.GetDescription();
                    var unitCellStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Unit);
                    var unitCellValue = GenerateCell(new CellValue(unitValue), unitCellStyle);
                    row.Cells.Add(unitCellValue);

                    return row;
                }

                return null;

            }
        }

        /// <summary>
        /// Fills the BPS table: for each valid BPS node, a title row with its point and
        /// description, then one row per item that has a point.
        /// </summary>
        private static class OBBPSSectionGenerator
        {
            public static void Generate(FlowDocument flowDocument, WorkSheetViewModel workSheet, Type templateType, WorkSheetStyles workSheetStyles)
            {
                if (flowDocument == null)
                {
                    return;
                }
                var bpsInfoSection = flowDocument.FindName("BPSInfoSection") as Section;

                if (bpsInfoSection == null)
                {
                    return;
                }

                var bpsInfoSectionTitle = flowDocument.FindName("BPSInfoSectionTitle") as Border;
                var bpsInfoTable = flowDocument.FindName("BPSInfoTable") as Table;

                if (bpsInfoSectionTitle == null || bpsInfoTable == null)
                {
                    return;
                }

                var obInfoVm = workSheet.OBInfoVM;

				// Uses the same gate as the statistic section, but requires HasWorkingBPSInfo
				// instead of an average entry; on success the title is made Visible explicitly.
				if (workSheetStyles == null
                    || obInfoVm == null
                    || !obInfoVm.IsVisible
                    || templateType != typeof(OBReportTemplate)
					|| obInfoVm.FetalCompare
                    || !obInfoVm.HasWorkingBPSInfo)
                {
                    bpsInfoSectionTitle.Visibility = Visibility.Collapsed;
                    return;
                }

                bpsInfoSectionTitle.Visibility = Visibility.Visible;

                // Three columns, item name, point and point description, matching the three header
                // cells.
                bpsInfoTable.Columns.Add(new TableColumn { Width = workSheetStyles.NameColumnWidth });
                bpsInfoTable.Columns.Add(new TableColumn { Width = workSheetStyles.OBBPSPointColumnWidth });
                bpsInfoTable.Columns.Add(new TableColumn { Width = workSheetStyles.OBBPSPointDescriptionColumnWidth });

                int tableColumns = bpsInfoTable.Columns.Count;

                var bpsTableRowGroup = new TableRowGroup();
                bpsInfoTable.RowGroups.Add(bpsTableRowGroup);
                bpsTableRowGroup.Rows.AddRange(GenerateHeaderRow(workSheetStyles));
                var separatorRow = GenerateHeaderSeparatorRow(tableColumns, workSheetStyles.HeaderRowSeparatorHeight, workSheetStyles.FolderRowBorderBrush);
                bpsTableRowGroup.Rows.Add(separatorRow);

                foreach (var bpsInfoNode in obInfoVm.BPSInfoNodes)
                {
                    if (!bpsInfoNode.IsValid)
                    {
                        continue;
                    }

                    // The node row is added without a separator before its items, and each item
                    // row is followed by one.
                    var bpsValueRow = GenerateTitleValueRow(bpsInfoNode, workSheetStyles);
                    bpsTableRowGroup.Rows.Add(bpsValueRow);

                    foreach (var item in bpsInfoNode.Items)
                    {
                        var valueRow = GenerateValueRow(item, workSheetStyles);

                        if (valueRow != null)
                        {
                            bpsTableRowGroup.Rows.Add(valueRow);
                            bpsTableRowGroup.Rows.Add(GenerateValueSeparatorRow(tableColumns, workSheetStyles));
                        }
                    }
                }
            }

            private static List<TableRow> GenerateHeaderRow(WorkSheetStyles workSheetStyles)
            {
                var result = new List<TableRow>();

                var row = new TableRow();
                result.Add(row);

                var title = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowName);
                var titleCell = GenerateCell(new CellValue("OBBPS_Item", true), title);
                row.Cells.Add(titleCell);

                var cellHeaderStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.HeaderRowValue);
                var pointCell = GenerateCell(new CellValue("OBBPS_Point", true), cellHeaderStyle);
                row.Cells.Add(pointCell);

                var pointDescriptionCell = GenerateCell(new CellValue("OBBPS_Des", true), cellHeaderStyle);
                row.Cells.Add(pointDescriptionCell);

                return result;
            }

            /// <summary>
            /// When the node has a result, the point is written with the invariant culture in a
            /// centered style obtained by Clone of the Title style, and its description is
            /// translated. Without a result, the name cell spans all three columns.
            /// </summary>
            private static TableRow GenerateTitleValueRow(FetalBPSInfoNodeVm bpsNode, WorkSheetStyles workSheetStyles)
            {
                var row = new TableRow();

                if (bpsNode != null)
                {
                    var name = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Title);
                    var nameCell = GenerateCell(new CellValue(bpsNode.Description), name, new Thickness(10, 0, 0, 0));
                    row.Cells.Add(nameCell);

                    var pointStyle = name.Clone();
                    pointStyle.HorizontalAlignment = HorizontalAlignment.Center;
                    pointStyle.TextAlignment = TextAlignment.Center;

                    var cellValueWithStyles = new Dictionary<CellValue, WorkSheetCellStyle>();

                    if (bpsNode.Result != null)
                    {
                        cellValueWithStyles.Add(new CellValue(bpsNode.Result.Point.ToString(CultureInfo.InvariantCulture)), pointStyle);

                        var pointDescription = bpsNode.Result.Description;
                        cellValueWithStyles.Add(new CellValue(pointDescription, true), name);
                        foreach (var cell in cellValueWithStyles)
                        {
                            var valueCell = GenerateCell(cell.Key, cell.Value);
                            row.Cells.Add(valueCell);
                        }
                    }
                    else
                    {
                        nameCell.ColumnSpan = 3;
                    }
                }

                return row;
            }
            /// <summary>
            /// Returns null when the item or its point is null, or when both the point value and
            /// its description are empty. Otherwise it builds name, point and left-aligned
            /// description cells.
            /// </summary>
            private static TableRow GenerateValueRow(FetalBPSItemVm bpsItemNode, WorkSheetStyles workSheetStyles)
            {
                bool isNullRow = true;
                var row = new TableRow();
                if (bpsItemNode != null && bpsItemNode.Point != null)
                {
                    var menuItemTitleStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Name);
                    var nameCell = GenerateCell(new CellValue(bpsItemNode.Name), menuItemTitleStyle, new Thickness(10, 0, 0, 0));
                    row.Cells.Add(nameCell);

                    var pointStyle = workSheetStyles.WorkSheetCellStyles.TryGetItem(WorkSheetCellTypes.Value);
                    var pointDescriptionStyle = pointStyle.Clone();
                    pointDescriptionStyle.HorizontalAlignment = HorizontalAlignment.Left;
                    pointDescriptionStyle.TextAlignment = TextAlignment.Left;

                    var cellValueWithStyles = new Dictionary<CellValue, WorkSheetCellStyle>();
                    cellValueWithStyles.Add(new CellValue(bpsItemNode.Point.Value), pointStyle);
                    cellValueWithStyles.Add(new CellValue(bpsItemNode.Point.Description, true), pointDescriptionStyle);

                    foreach (var cell in cellValueWithStyles)
                    {
                        if (!string.IsNullOrEmpty(cell.Key.Description))
                        {
                            isNullRow = false;
                        }
                        var valueCell = GenerateCell(cell.Key, cell.Value);
                        row.Cells.Add(valueCell);
                    }
                }
                return isNullRow ? null : row;
            }
        }

        /// <summary>
        /// Holds one cell's text. When needTranslate is true, the text goes through Translate at
        /// construction, so fixed labels such as MeasureName are translated while data values are
        /// used as given.
        /// </summary>
        private struct CellValue
        {
            public string Description { get; private set; }

            public CellValue(string description, bool needTranslate = false)
                : this()
            {
                Description = needTranslate ? description.Translate() : description;
            }
        }

        /// <summary>
        /// Markup for a window whose FlowDocumentPageViewer template holds only a DocumentPageView
        /// marked as master page, so the window shows the page without viewer controls.
        /// ForceRenderFlowDocument loads it to lay out and capture a document.
        /// </summary>
        private const string ForceRenderFlowDocumentXaml =
            @"<Window xmlns=""http://schemas.microsoft.com/netfx/2007/xaml/presentation""
                                  xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                                <FlowDocumentPageViewer Name=""viewer"">
                                    <FlowDocumentPageViewer.Template>
                                        <ControlTemplate TargetType=""{x:Type FlowDocumentPageViewer}"">
                                            <AdornerDecorator>
                                                <DocumentPageView FlowDocumentPageViewer.IsMasterPage=""True"" />
                                            </AdornerDecorator>
                                        </ControlTemplate>
                                    </FlowDocumentPageViewer.Template>
                                </FlowDocumentPageViewer>
                            </Window>";

        /// <summary>
        /// One context shared by every template's snapshot, created on first use.
        /// </summary>
        private static ReportTemplateSnapShotContext _snapShotContext;

        private static ReportTemplateSnapShotContext SnapShotContext
        {
            get { return _snapShotContext ?? (_snapShotContext = new ReportTemplateSnapShotContext()); }
        }

        /// <summary>
        /// Maps a template type string to the factory that builds that template from a file path;
        /// RegisterTemplate fills it and CreateTemplate reads it.
        /// </summary>
        private static readonly Dictionary<string, Func<string, ReportTemplate>> TempatesFactory = new Dictionary<string, Func<string, ReportTemplate>>();

        private readonly string _templateUrl;

        /// <summary>
        /// Built on the first read of SnapShot and kept afterward; GenerateSnapShot also assigns
        /// it.
        /// </summary>
        private FlowDocument _snapShot;

        private int _imageSize;
        private bool _isBlackBackground;
        private string _imageSizeDisplayValue;
        private int _columnCount;

        private readonly NotificationList<int> _columnCounts = new NotificationList<int>();

        protected string TemplateUrl
        {
            get
            {
                return _templateUrl;
            }
        }

        public string Name
        {
            get;
            private set;
        }

        public string TemplateName
        {
            get;
            protected set;
        }

        public string TemplateType
        {
            get;
            private set;
        }

        public FlowDocument SnapShot
        {
            get
            {
                // Generated on first access and cached; this getter never rebuilds it, even after
                // settings such as IsBlackBackground change.
                return _snapShot ?? (_snapShot = GenerateSnapShot());
            }
        }

        internal WorkSheetStyles WorkSheetStyles
        {
            get;
            private set;
        }

        public ReportImageSizeEnum ImageSize
        {
            get;
            set;
        }
        /// <summary>
        /// The setter always runs OnIsBackgroundChanged and raises the change, even when the value
        /// is the same. LoadTemplate reads this flag to decide whether to force a white background.
        /// </summary>
        public bool IsBlackBackground
        {
            get { return _isBlackBackground; }
            set
            {
                _isBlackBackground = value;
                OnIsBackgroundChanged();
                RaisePropertyChanged(() => IsBlackBackground);
            }
        }

        public bool IsBlackBackgroundVisible
        {
            get;
            protected set;
        }

        public bool IsImageSizeVisible
        {
            get;
            protected set;
        }

        public bool IsColumnCountSelectable
        {
            get;
            protected set;
        }

        /// <summary>
        /// OnColomnCountChanged runs only on a real change, and no property change notification is
        /// raised here. GenerateClipImages uses the value as images per row.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return _columnCount;
            }
            set
            {
                if (_columnCount != value)
                {
                    _columnCount = value;
                    OnColomnCountChanged();
                }
            }
        }

        public IReadableList<int> ColumnCounts
        {
            get
            {
                return _columnCounts;
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the template file does not exist, so each instance
        /// refers to a file that existed when it was created.
        /// </summary>
        protected ReportTemplate(string templateType, string templateUrl)
        {
            if (!File.Exists(templateUrl))
            {
                throw new FileNotFoundException(string.Format("ReportTemplate file {0} not found!", templateUrl));
            }

            TemplateType = templateType;
            TemplateName = TemplateType;
            Name = string.Format("templateType~templateName");
            _templateUrl = templateUrl;
            IsBlackBackgroundVisible = false;
            IsImageSizeVisible = false;
            ImageSize = ReportImageSizeEnum.Middle;

            // Selectable image column counts are 1 to 4. The default of 2 is set through the
            // property, so an override of OnColomnCountChanged runs from this base constructor
            // before any derived constructor body.
            _columnCounts.Add(1);
            _columnCounts.Add(2);
            _columnCounts.Add(3);
            _columnCounts.Add(4);
            ColumnCount = 2;
            IsColumnCountSelectable = false;
        }

        /// <summary>
        /// Styles come from the first document passed in and are kept for later loads.
        /// </summary>
        internal virtual void LoadReportStyles(FlowDocument flowDocument)
        {
            if (WorkSheetStyles == null)
            {
                WorkSheetStyles = new WorkSheetStyles(flowDocument);
            }
        }

        /// <summary>
        /// Parses the template file into a new FlowDocument on every call, so each report and
        /// snapshot gets its own document.
        /// </summary>
        protected FlowDocument LoadTemplate()
        {
            using (XmlTextReader reader = new XmlTextReader(_templateUrl))
            {
                // With XmlResolver set to null, the reader does not resolve external resources
                // referenced by the markup.
                reader.XmlResolver = null;

                FlowDocument content = XamlReader.Load(reader) as FlowDocument;

                // Unless a black background is chosen, the template's colors are replaced by a
                // white background and black text.
                if (!IsBlackBackground)
                {
                    content.Background = new SolidColorBrush(Colors.White);
                    content.Foreground = new SolidColorBrush(Colors.Black);
                }

                // Loading styles here ensures WorkSheetStyles is set before any section generator
                // uses it.
                LoadReportStyles(content);

                return content;
            }
        }

        protected virtual void OnColomnCountChanged()
        {

        }

        protected virtual void OnIsBackgroundChanged()
        {

        }

        /// <summary>
        /// Subtracts one cell spacing per column from the document column width and divides by the
        /// column count. For width 600, spacing 4 and 2 columns, (600 − 8) / 2 = 296. An override
        /// may return a smaller image width within the same cell.
        /// </summary>
        protected virtual double CaculateImageWidth(FlowDocument flowDocument, Table imageTables, int rowCount)
        {
            return (flowDocument.ColumnWidth - imageTables.CellSpacing * rowCount) / rowCount;
        }

        /// <summary>
        /// Uses the same formula but stays private, so the cell width holds even when
        /// CaculateImageWidth is overridden; the difference becomes the image's left margin.
        /// </summary>
        private double CaculateCellWidth(FlowDocument flowDocument, Table imageTables, int rowCount)
        {
            return (flowDocument.ColumnWidth - imageTables.CellSpacing * rowCount) / rowCount;
        }

        /// <summary>
        /// Loads a fresh template for preview with NaN column and page widths, letting the document
        /// size them itself, and binds the shared snapshot context.
        /// </summary>
        protected virtual FlowDocument GenerateSnapShot()
        {
            _snapShot = LoadTemplate();
            _snapShot.ColumnWidth = double.NaN;
            _snapShot.PageWidth = double.NaN;
            _snapShot.DataContext = SnapShotContext;
            _snapShot.LineHeight = 10;
            return _snapShot;
        }

        protected virtual DocumentPaginator GetDocumentPaginator(FlowDocument flowDocument)
        {
            return (flowDocument as IDocumentPaginatorSource).DocumentPaginator;
        }

        /// <summary>
        /// Builds the filled document, captures it as a bitmap, writes it to a new XPS file and
        /// returns both wrapped in a FixedReportDocument. Returns null when no document was
        /// produced.
        /// </summary>
        public FixedReportDocument CreateFixedReport(ReportEditViewModel dataContext)
        {
            FlowDocument flowDocument = OnCreateFlowDocument(dataContext);

            if (flowDocument != null)
            {
                var fileName = GetTempReportPath();

                // Rendering runs first, and the bitmap becomes the report's snapshot image.
                var snapShot = ForceRenderFlowDocument(flowDocument);

                SaveXPSFile(GetDocumentPaginator(flowDocument), fileName);

                return new FixedReportDocument(fileName, snapShot, true);
            }

            return null;
        }

        /// <summary>
        /// Loads the template and, given a data context, binds it and runs each section generator
        /// against the worksheet, then adds clip images and graphs. Generators that find their
        /// named elements missing do nothing, so a template may contain only some sections.
        /// </summary>
        protected virtual FlowDocument OnCreateFlowDocument(ReportEditViewModel dataContext)
        {
            FlowDocument flowDocument = LoadTemplate();

            if (flowDocument != null)
            {
                if (dataContext != null)
                {
                    flowDocument.DataContext = dataContext;
                    // The statistic and BPS generators receive GetType() and compare it with
                    // OBReportTemplate; WorkSheetStyles was set by LoadTemplate just above.
                    OBStatisticSectionGenerator.Generate(flowDocument, dataContext.WorkSheetSection.WorkSheet, GetType(), WorkSheetStyles);
                    OBBPSSectionGenerator.Generate(flowDocument, dataContext.WorkSheetSection.WorkSheet, GetType(), WorkSheetStyles);
                    OBFetalCompareSectionGenerator.Generate(flowDocument, dataContext.WorkSheetSection.WorkSheet, WorkSheetStyles);
                    WorkSheetSectionGenerator.Generate(flowDocument, dataContext.WorkSheetSection.WorkSheet, WorkSheetStyles);
                    GenerateClipImages(flowDocument, dataContext.ClipImageSection);
                    GenerateObGraphs(flowDocument, dataContext.ObGraphsSection);
                }
            }

            return flowDocument;
        }

        /// <summary>
        /// Serializes the paginator's pages into the XPS package. SaveAsXaml writes them, Commit
        /// completes the package, and the XPS document is closed after the policy is disposed.
        /// </summary>
        protected virtual void SaveXPSFile(DocumentPaginator documentPaginator, string fileName)
        {
            XpsDocument xpsDocument = new XpsDocument(fileName, FileAccess.Write);

            using (var packagingPolicy = new XpsPackagingPolicy(xpsDocument))
            {
                using (XpsSerializationManager manager = new XpsSerializationManager(packagingPolicy, false))
                {
                    manager.SaveAsXaml(documentPaginator);
                    manager.Commit();
                }
            }

            xpsDocument.Close();
        }

        /// <summary>
        /// Loads the window markup and shows it far off screen so layout and render run. It then
        /// waits on the dispatcher for Loaded-priority work, draws the window into a 96 DPI bitmap
        /// and closes it.
        /// </summary>
        private static BitmapSource ForceRenderFlowDocument(FlowDocument document)
        {
            using (XmlTextReader reader = new XmlTextReader(new StringReader(ForceRenderFlowDocumentXaml)))
            {
                Window window = XamlReader.Load(reader) as Window;

                FlowDocumentPageViewer viewer = LogicalTreeHelper.FindLogicalNode(window, "viewer") as FlowDocumentPageViewer;

                viewer.Document = document;

                // A manual position at int.MaxValue keeps the window out of sight,
                // SizeToContent.Width fits it to the page width, and it stays out of the taskbar.
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.SizeToContent = SizeToContent.Width;
                window.Top = int.MaxValue;
                window.Left = int.MaxValue;

                window.ShowInTaskbar = false;
                window.Title = "ReportTemplate.ForceRenderFlowDocument.TempWindow";

                window.Show();

                // Invoking an empty action at Loaded priority blocks until higher-priority layout
                // and render work has run, so ActualWidth and ActualHeight are valid below.
                Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => { }));

                RenderTargetBitmap bitmap = new RenderTargetBitmap(
                    (int)window.ActualWidth,
                    (int)window.ActualHeight,
                    96, 96, PixelFormats.Pbgra32);

                bitmap.Render(window);

                // Detaching before Close releases the document from the viewer so
                // CreateFixedReport can paginate it for the XPS file.
                viewer.Document = null;

                window.Close();

                return bitmap;
            }
        }

        /// <summary>
        /// Returns a path in the configured report repository, creating the folder if it does not
        /// exist.
        /// </summary>
        private string GetTempReportPath()
        {
            string temp = ResourceManager.AppSettings("PathManager", "ReportRepository", @"d:\ReportRepository");

            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }

            // The name is a timestamp, an underscore and a new GUID with the xps extension, so two
            // reports made in the same second still get distinct names.
            string fileName = string.Format("{0}_{1}.{2}", DateTime.Now.ToString("yyyyMMddhhmmss"), Guid.NewGuid(), "xps");
            return Path.Combine(temp, fileName);

        }

        /// <summary>
        /// Registering a type again replaces its factory; null or empty types are ignored.
        /// </summary>
        public static void RegisterTemplate(string templateType, Func<string, ReportTemplate> creator)
        {
            if (!string.IsNullOrEmpty(templateType))
            {
                TempatesFactory[templateType] = creator;
            }
        }

        /// <summary>
        /// Returns null for an empty type, a missing file, an unregistered type or a null factory;
        /// otherwise it returns the factory's template for that file.
        /// </summary>
        internal static ReportTemplate CreateTemplate(string templateType, string templateFullName)
        {
            if (!string.IsNullOrEmpty(templateType) && File.Exists(templateFullName))
            {
                Func<string, ReportTemplate> creator;

                if (TempatesFactory.TryGetValue(templateType, out creator))
                {
                    if (creator != null)
                    {
                        return creator(templateFullName);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds one cell spanning all columns and painted with the given brush. LineHeight sets
        /// its height, and the 0.1 font size keeps the empty text line from adding height.
        /// </summary>
        private static TableRow GenerateHeaderSeparatorRow(int columns, double height, Brush background)
        {
            var row = new TableRow();
            row.Cells.Add(new TableCell { ColumnSpan = columns, LineHeight = height, Background = background, FontSize = 0.1 });
            return row;
        }

        /// <summary>
        /// A full-width cell whose look comes entirely from SeparatorRowCellStyle.
        /// </summary>
        private static TableRow GenerateValueSeparatorRow(int columns, WorkSheetStyles workSheetStyles)
        {
            var row = new TableRow();
            row.Cells.Add(new TableCell { ColumnSpan = columns, Style = workSheetStyles.SeparatorRowCellStyle });
            return row;
        }

        /// <summary>
        /// Wraps the text in a TextBlock inside a Paragraph and copies alignment, border,
        /// background, weight and size from cellStyle. Additional cells are the small second-row
        /// texts: no wrapping, no padding and 0.7 of the style's font size, so a size of 10 gives
        /// 7.
        /// </summary>
        private static TableCell GenerateCell(CellValue cellValue, WorkSheetCellStyle cellStyle, Thickness margin = default(Thickness), int rowSpan = 1, bool isAdditional = false)
        {
            if (isAdditional)
            {
                var additionParagraph = new Paragraph() { TextAlignment = cellStyle.TextAlignment, };
                additionParagraph.Inlines.Add(new TextBlock
                {
                    Text = cellValue.Description,
                    Margin = margin,
                    TextWrapping = TextWrapping.NoWrap,
                    TextAlignment = cellStyle.TextAlignment,
                    HorizontalAlignment = cellStyle.HorizontalAlignment,
                    VerticalAlignment = cellStyle.VerticalAlignment
                });

                var additionCell = new TableCell(additionParagraph)
                {
                    TextAlignment = cellStyle.TextAlignment,
                    BorderThickness = cellStyle.BorderThickness,
                    Background = cellStyle.Background,
                    Padding = new Thickness(),
                    BorderBrush = cellStyle.BorderBrush,
                    FontWeight = cellStyle.FontWeight,
                    FontSize = 0.7 * cellStyle.FontSize,
                    RowSpan = rowSpan,
                };

                return additionCell;
            }
            else
            {
                var paragraph = new Paragraph() { TextAlignment = cellStyle.TextAlignment, };

                // For cells spanning two rows, the top and bottom margins become half the font
                // size and replace any vertical margin passed in. A 12-point style gets 6 above
                // and 6 below, while left and right margins are kept.
                if (rowSpan == 2)
                {
                    margin = new Thickness(margin.Left, cellStyle.FontSize / 2, margin.Right, cellStyle.FontSize / 2);
                }

                paragraph.Inlines.Add(new TextBlock
                {
                    Text = cellValue.Description,
                    Margin = margin,
                    TextWrapping = cellStyle.TextWrapping,
                    TextAlignment = cellStyle.TextAlignment,
                    HorizontalAlignment = cellStyle.HorizontalAlignment,
                    VerticalAlignment = cellStyle.VerticalAlignment
                });

                var cell = new TableCell(paragraph)
                {
                    TextAlignment = cellStyle.TextAlignment,
                    BorderThickness = cellStyle.BorderThickness,
                    Background = cellStyle.Background,
                    Padding = cellStyle.Padding,
                    BorderBrush = cellStyle.BorderBrush,
                    FontWeight = cellStyle.FontWeight,
                    FontSize = cellStyle.FontSize,
                    RowSpan = rowSpan,
                };

                return cell;
            }
        }

        /// <summary>
        /// A title row is a single cell spanning all columns, with an optional margin for
        /// indenting.
        /// </summary>
        private static TableRow GenerateTitleRow(CellValue cellValue, int columns, WorkSheetCellStyle cellStyle, Thickness margin = default(Thickness))
        {
            var row = new TableRow();
            var titleCell = GenerateCell(cellValue, cellStyle, margin);
            titleCell.ColumnSpan = columns;
            row.Cells.Add(titleCell);
            return row;
        }

        /// <summary>
        /// Adds one row per selected graph image, each at the full document column width. It does
        /// nothing when the section is missing, not working or empty, or when the template lacks
        /// graphsTable or graphsTableRows.
        /// </summary>
        private void GenerateObGraphs(FlowDocument flowDocument, OBGraphsSection section)
        {
            if (flowDocument != null && section != null && section.IsWorking)
            {
                var images = section.SelectedImages;
                if (images.Count <= 0)
                {
                }
                else
                {
                    var graphsTable = flowDocument.FindName("graphsTable") as Table;
                    if (graphsTable == null)
                    {
                        return;
                    }

                    var graphsRows = graphsTable.FindName("graphsTableRows") as TableRowGroup;
                    if (graphsRows == null)
                    {
                        return;
                    }

                    var width = flowDocument.ColumnWidth;

                    for (int i = 0; i < images.Count; i++)
                    {
                        TableRow tableRow = new TableRow();
                        graphsRows.Rows.Add(tableRow);
                        Paragraph paragraph = new Paragraph();

                        // Each image loads from its clip's snapshot file path, scales uniformly to
                        // the width, and uses high-quality bitmap scaling.
                        Image image = new Image
                        {
                            Stretch = Stretch.Uniform,
                            Width = width,
                            Name = string.Format(CultureInfo.CurrentCulture, "imagesInTable{0}", i),
                            Source = ClipboardUtility.CreateBitmapImage(((ClipImageSource)images[i].Image).GetSnapshotFilePath(null))
                        };
                        RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);

                        paragraph.Inlines.Add(image);

                        TableCell tableCell = new TableCell(paragraph);

                        tableRow.Cells.Add(tableCell);
                    }
                }
            }
        }

        /// <summary>
        /// Lays the selected clip images out in imagesTable, ColumnCount images per row. A missing
        /// element, a non-working section or no images leave the table untouched.
        /// </summary>
        private void GenerateClipImages(FlowDocument flowDocument, ClipImagesSection clipImagesSection)
        {
            if (flowDocument != null && clipImagesSection != null && clipImagesSection.IsWorking)
            {
                var images = clipImagesSection.SelectedImages;
                if (images.Count <= 0)
                {
                }
                else
                {
                    var imagesTable = flowDocument.FindName("imagesTable") as Table;
                    if (imagesTable == null)
                    {
                        return;
                    }

                    var imageTableRows = imagesTable.FindName("imagesTableRows") as TableRowGroup;
                    if (imageTableRows == null)
                    {
                        return;
                    }


                    // ColumnCount is read once, so the whole grid uses a single value even if the
                    // property changes meanwhile.
                    var columns = ColumnCount;

                    double cellWidth = CaculateCellWidth(flowDocument, imagesTable, columns);
                    double imageWidth = CaculateImageWidth(flowDocument, imagesTable, columns);
                    double aspectRatio = ClipImageAspectRatioExtension.AspectRatio;
                    // Height follows the image width and the clip aspect ratio: a width of 296
                    // with a ratio of 4/3 gives 222.
                    double height = imageWidth / aspectRatio;

                    for (int i = 0; i < images.Count; i++)
                    {
                        // A new row starts at every multiple of columns, and each cell goes into
                        // the last row. With 3 columns and 7 images, the rows hold 3, 3 and 1
                        // images.
                        if (i % columns == 0)
                        {
                            imageTableRows.Rows.Add(new TableRow());
                        }

                        TableRow tableRow = imageTableRows.Rows[imageTableRows.Rows.Count - 1];
                        Paragraph paragraph = new Paragraph();

                        Image image = new Image
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Stretch = Stretch.Uniform,
                            Width = imageWidth,
                            Height = height,
                            Name = string.Format(CultureInfo.CurrentCulture, "imagesInTable{0}", i),
                            Source = ClipboardUtility.CreateBitmapImage(((ClipImageSource)images[i].Image).GetSnapshotFilePath(null))
                        };
                        RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);

                        // The black border holds the image in a box of the computed width and
                        // height. Its left margin is half the gap between cell width and image
                        // width: 0 with the base formulas, or 18 for a cell of 296 and an
                        // overridden image width of 260.
                        Border border = new Border()
                        {
                            Margin = new Thickness((cellWidth - imageWidth) / 2, 0, 0, 0),
                            BorderThickness = new Thickness(0),
                            Background = new SolidColorBrush(Colors.Black),
                            Child = image,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center
                        };

                        paragraph.Inlines.Add(border);

                        TableCell tableCell = new TableCell(paragraph);

                        tableRow.Cells.Add(tableCell);
                    }
                }
            }
        }
    }
}
