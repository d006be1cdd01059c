/*
 * Reads worksheet layout settings from a FlowDocument through ReportStyleUtility: column widths,
 * per-column border thicknesses, backgrounds and border brushes, cell margins, a separator cell
 * style and the font size. Most lookups pass a fallback default. The header row, the value row and
 * the folder row each have their own set of these settings. After everything is read,
 * InitialzieCellStyles builds seven WorkSheetCellStyle entries keyed by cell type, copying the
 * parsed values into them. This is why all parsing must finish before that call. A null document
 * is logged, but construction still goes on.
 */
namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Alsaren.Infrastructure.Collections;

    internal class WorkSheetStyles
    {
        /// <summary>
        /// Filled once in the constructor and keyed by each style's cell type; callers only get the
        /// read-only interface.
        /// </summary>
        private readonly NamedList<WorkSheetCellTypes, WorkSheetCellStyle> _workSheetCellStyles;

        /// <summary>
        /// These three widths are for the basic name, unit and value columns.
        /// </summary>
        public GridLength NameColumnWidth { get; private set; }

        public GridLength UnitColumnWidth { get; private set; }

        public GridLength ValueColumnWidth { get; private set; }

        /// <summary>
        /// Header row settings are kept per column so that name, value and unit header cells can be
        /// framed differently.
        /// </summary>
        public Thickness HeaderRowNameColumnThickness { get; private set; }

        public Thickness HeaderRowValueColumnThickness { get; private set; }

        public Thickness HeaderRowUnitColumnThickness { get; private set; }

        public Brush HeaderRowNameColumnBackground { get; private set; }

        public Brush HeaderRowValueColumnBackground { get; private set; }

        public Brush HeaderRowUnitColumnBackground { get; private set; }

        public Brush HeaderRowNameColumnBorderBrush { get; private set; }

        public Brush HeaderRowValueColumnBorderBrush { get; private set; }

        public Brush HeaderRowUnitColumnBorderBrush { get; private set; }

        /// <summary>
        /// Value row settings mirror the header row ones and are read from keys without the
        /// "Header" part.
        /// </summary>
        public Thickness ValueRowNameColumnThickness { get; private set; }

        public Thickness ValueRowValueColumnThickness { get; private set; }

        public Thickness ValueRowUnitColumnThickness { get; private set; }

        public Brush ValueRowNameColumnBackground { get; private set; }

        public Brush ValueRowValueColumnBackground { get; private set; }

        public Brush ValueRowUnitColumnBackground { get; private set; }

        public Brush ValueRowNameColumnBorderBrush { get; private set; }

        public Brush ValueRowValueColumnBorderBrush { get; private set; }

        public Brush ValueRowUnitColumnBorderBrush { get; private set; }

        /// <summary>
        /// The folder row has one thickness, background and brush for the whole row, and these feed
        /// the Title cell style.
        /// </summary>
        public Thickness FolderRowThickness { get; private set; }

        public Brush FolderRowBackground { get; private set; }

        public Brush FolderRowBorderBrush { get; private set; }

        /// <summary>
        /// These margins end up as each cell style's Padding, not as a margin.
        /// </summary>
        public Thickness ValueRowColumnMargin { get; private set; }

        public Thickness HeaderRowColumnMargin { get; private set; }

        public Thickness FolderRowColumnMargin { get; private set; }

        /// <summary>
        /// This is the only style lookup without a default argument.
        /// </summary>
        public Style SeparatorRowCellStyle { get; private set; }

        /// <summary>
        /// Taken from the document and copied into every cell style.
        /// </summary>
        public double FontSize { get; private set; }

        /// <summary>
        /// These widths are for columns beyond the basic three and are read the same way.
        /// </summary>
        public GridLength GAColumnWidth { get; private set; }

        public GridLength EDDColumnWidth { get; private set; }

        public GridLength EFWColumnWidth { get; private set; }

        /// <summary>
        /// Read as a number rather than a length, with a default of 2.
        /// </summary>
        public double HeaderRowSeparatorHeight { get; private set; }

        public GridLength OBFeatureResultColumnWidth { get; private set; }

        public GridLength OBFeatureUnitColumnWidth { get; private set; }

        public GridLength OBBPSPointColumnWidth { get; private set; }

        public GridLength OBBPSPointDescriptionColumnWidth { get; private set; }

        public INamedList<WorkSheetCellTypes, WorkSheetCellStyle> WorkSheetCellStyles
        {
            get { return _workSheetCellStyles; }
        }

        public WorkSheetStyles(FlowDocument flowDocument)
        {
            // The error is only logged: each parse call below still gets the null document, and
            // FontSize falls back to 12.0.
            if (flowDocument == null)
            {
                Infrastructure.Logger.WriteLineError("FlowDocument not found!");
            }

            // Defaults are given as strings in the same form as the resource values, either a
            // fixed length such as "3cm" or "auto".
            NameColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.Name.Width", "3cm");
            ValueColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.Value.Width", "auto");
            UnitColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.Unit.Width", "1.5cm");

            HeaderRowNameColumnThickness = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.HeaderColumn.Name.Thickness", "0");
            // Of the three header columns, only the value column has a nonzero default thickness.
            HeaderRowValueColumnThickness = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.HeaderColumn.Value.Thickness", "0.02cm,0cm");
            HeaderRowUnitColumnThickness = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.HeaderColumn.Unit.Thickness", "0");

            // Every background and border brush defaults to Transparent, so unset colours draw
            // nothing.
            HeaderRowNameColumnBackground = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.HeaderColumn.Name.Background", Brushes.Transparent);
            HeaderRowValueColumnBackground = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.HeaderColumn.Value.Background", Brushes.Transparent);
            HeaderRowUnitColumnBackground = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.HeaderColumn.Unit.Background", Brushes.Transparent);

            HeaderRowNameColumnBorderBrush = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.HeaderColumn.Name.BorderBrush", Brushes.Transparent);
            HeaderRowValueColumnBorderBrush = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.HeaderColumn.Value.BorderBrush", Brushes.Transparent);
            HeaderRowUnitColumnBorderBrush = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.HeaderColumn.Unit.BorderBrush", Brushes.Transparent);

            // The value row thickness defaults match the header ones: only the value column has a
            // nonzero default.
            ValueRowNameColumnThickness = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.Column.Name.Thickness", "0");
            ValueRowValueColumnThickness = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.Column.Value.Thickness", "0.02cm,0cm");
            ValueRowUnitColumnThickness = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.Column.Unit.Thickness", "0");

            ValueRowNameColumnBackground = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.Column.Name.Background", Brushes.Transparent);
            ValueRowValueColumnBackground = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.Column.Value.Background", Brushes.Transparent);
            ValueRowUnitColumnBackground = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.Column.Unit.Background", Brushes.Transparent);

            ValueRowNameColumnBorderBrush = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.Column.Name.BorderBrush", Brushes.Transparent);
            ValueRowValueColumnBorderBrush = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.Column.Value.BorderBrush", Brushes.Transparent);
            ValueRowUnitColumnBorderBrush = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.Column.Unit.BorderBrush", Brushes.Transparent);

            // This is the only four-part thickness default, and it is nonzero only in its second
            // component.
            FolderRowThickness = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.FolderRow.Thickness", "0cm,0.04cm,0cm,0cm");
            FolderRowBackground = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.FolderRow.Background", Brushes.Transparent);
            FolderRowBorderBrush = ReportStyleUtility.ParseBrush(flowDocument, "Report.WorkSheet.FolderRow.BorderBrush", Brushes.Transparent);

            // The three row kinds have separate margins, and all default to 0cm.
            ValueRowColumnMargin = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.Column.Margin", "0cm");
            HeaderRowColumnMargin = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.HeaderColumn.Margin", "0cm");
            FolderRowColumnMargin = ReportStyleUtility.ParseThickness(flowDocument, "Report.WorkSheet.FolderRow.Margin", "0cm");

            // Stored as read here; the cell styles below do not use it.
            SeparatorRowCellStyle = ReportStyleUtility.ParseStyle(flowDocument, "Report.WorkSheet.SeparatorRow.CellStyle");

            GAColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.GA.Width", "1.5cm");
            EDDColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.EDD.Width", "2cm");
            EFWColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.EFW.Width", "auto");
            OBFeatureResultColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.OBFeatureResult.Width", "2cm");
            OBFeatureUnitColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.OBFeatureUnit.Width", "1cm");
            // The header separator height is read with ParseDouble and a numeric default, unlike
            // the lengths above.
            HeaderRowSeparatorHeight = ReportStyleUtility.ParseDouble(flowDocument, "Report.WorkSheet.HeaderSeparatorRow.Height", 2);
            OBBPSPointColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.BPSPoint.Width", "2cm");
            OBBPSPointDescriptionColumnWidth = ReportStyleUtility.ParseGridLength(flowDocument, "Report.WorkSheet.Column.BPSPointDescription.Width", "auto");
            
            // The font size is read straight from the document, and 12.0 is used when there is
            // none.
            FontSize = flowDocument != null ? flowDocument.FontSize : 12.0;

            // Passing a null callback means changes to this list notify nothing.
            _workSheetCellStyles = new NamedList<WorkSheetCellTypes, WorkSheetCellStyle>(collectionChangedCallback: null);
            // This must stay the last step, because the cell styles copy the property values as
            // they are at this moment.
            InitialzieCellStyles();
        }

        /// <summary>
        /// Builds seven styles, one per cell type. Header cells and the Title cell are bold; name,
        /// value and unit cells are normal weight. Only the name cell and the Title cell are
        /// left-aligned. Value, unit and Title cells wrap, and the others stay on one line.
        /// </summary>
        private void InitialzieCellStyles()
        {
            // The header name cell is centered and bold, and it uses the header name column's
            // border, background and the header margin.
            var headerRowNameCell = new WorkSheetCellStyle(WorkSheetCellTypes.HeaderRowName)
                {
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    BorderThickness = HeaderRowNameColumnThickness,
                    Background = HeaderRowNameColumnBackground,
                    Padding = HeaderRowColumnMargin,
                    BorderBrush = HeaderRowNameColumnBorderBrush,
                    FontWeight = FontWeights.Bold,
                    TextWrapping = TextWrapping.NoWrap,
                    FontSize = FontSize
                };

            _workSheetCellStyles.Add(headerRowNameCell);

            // The header value cell is styled like the header name cell but takes its border
            // settings from the value column.
            var headerRowValueCell = new WorkSheetCellStyle(WorkSheetCellTypes.HeaderRowValue)
                {
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    BorderThickness = HeaderRowValueColumnThickness,
                    Background = HeaderRowValueColumnBackground,
                    Padding = HeaderRowColumnMargin,
                    BorderBrush = HeaderRowValueColumnBorderBrush,
                    FontWeight = FontWeights.Bold,
                    TextWrapping = TextWrapping.NoWrap,
                    FontSize = FontSize
                };
            _workSheetCellStyles.Add(headerRowValueCell);

            // The name cell is the only value-row cell aligned left, with normal weight and no
            // wrapping.
            var valueRowNameCell = new WorkSheetCellStyle(WorkSheetCellTypes.Name)
                {
                    TextAlignment = TextAlignment.Left,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    BorderThickness = ValueRowNameColumnThickness,
                    Background = ValueRowNameColumnBackground,
                    Padding = ValueRowColumnMargin,
                    BorderBrush = ValueRowNameColumnBorderBrush,
                    FontWeight = FontWeights.Normal,
                    TextWrapping = TextWrapping.NoWrap,
                    FontSize = FontSize
                };
            _workSheetCellStyles.Add(valueRowNameCell);

            // Value cells are centered and wrap, so long values grow the row instead of running
            // past the column.
            var valueRowValueCell = new WorkSheetCellStyle(WorkSheetCellTypes.Value)
                {
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    BorderThickness = ValueRowValueColumnThickness,
                    Background = ValueRowValueColumnBackground,
                    Padding = ValueRowColumnMargin,
                    BorderBrush = ValueRowValueColumnBorderBrush,
                    FontWeight = FontWeights.Normal,
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = FontSize
                };
            _workSheetCellStyles.Add(valueRowValueCell);

            // The header unit cell is centered and bold, like the other header cells, and takes
            // the unit column's border settings.
            var headerRowUnitCell = new WorkSheetCellStyle(WorkSheetCellTypes.HeaderRowUnit)
                {
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    BorderThickness = HeaderRowUnitColumnThickness,
                    Background = HeaderRowUnitColumnBackground,
                    Padding = HeaderRowColumnMargin,
                    BorderBrush = HeaderRowUnitColumnBorderBrush,
                    FontWeight = FontWeights.Bold,
                    TextWrapping = TextWrapping.NoWrap,
                    FontSize = FontSize
                };
            _workSheetCellStyles.Add(headerRowUnitCell);

            // The Title cell is the only style that uses the folder row's thickness, background,
            // brush and margin.
            var folderRowTitleCell = new WorkSheetCellStyle(WorkSheetCellTypes.Title)
                {
                    TextAlignment = TextAlignment.Left,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    BorderThickness = FolderRowThickness,
                    Background = FolderRowBackground,
                    Padding = FolderRowColumnMargin,
                    BorderBrush = FolderRowBorderBrush,
                    FontWeight = FontWeights.Bold,
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = FontSize
                };
            _workSheetCellStyles.Add(folderRowTitleCell);

            // The unit cell is centered and wraps, like the value cell, and uses the value row's
            // unit column settings.
            var valueRowUnitCell = new WorkSheetCellStyle(WorkSheetCellTypes.Unit)
                {
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    BorderThickness = ValueRowUnitColumnThickness,
                    Background = ValueRowUnitColumnBackground,
                    Padding = ValueRowColumnMargin,
                    BorderBrush = ValueRowUnitColumnBorderBrush,
                    FontWeight = FontWeights.Normal,
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = FontSize
                };
            _workSheetCellStyles.Add(valueRowUnitCell);
        }
    }
}
