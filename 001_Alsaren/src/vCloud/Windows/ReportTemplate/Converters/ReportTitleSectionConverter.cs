/*
 * Builds the title area of a report as a flow-document Section holding one Grid. The non-logo
 * title entries become stacked TextBlock rows, and an optional logo entry becomes an 80 by 80
 * Image in a nested grid that spans all those rows. Text blocks whose horizontal alignment matches
 * the logo's are moved into the logo grid beside the image, while the others stay directly in the
 * title grid. GenerateRowDefinitions gives both grids the same row count so row indices line up,
 * and GenerateStyleForLogo turns the logo's style items into alignment setters.
 */
namespace vCloud.Windows.ReportTemplate.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using vCloud.Windows.Helpers;

    using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

    /// <summary>Report title section converter.</summary>
    public class ReportTitleSectionConverter : BaseReportSectionConverter
    {
        #region Public Properties

        /// <summary>Gets report section type.</summary>
        public override ReportSectionType ReportSectionType => ReportSectionType.ReportTitle;

        #endregion

        #region Protected Methods

        /// <summary>Generates the report section's children.</summary>
        /// <param name="reportSection">Report section.</param>
        /// <returns>Returns the report section's children.</returns>
        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            var section = new Section();
            var blockUIContainer = new BlockUIContainer();
            section.Blocks.Add(blockUIContainer);
            var titleGrid = new Grid();
            // Any other section type yields a Section whose container holds an empty Grid.
            if (reportSection is ReportTitleSection reportTitleSection)
            {
                var textBlocks = new List<TextBlock>();
                // Text titles are ordered by Index, and each of them becomes a text row; logo
                // entries are handled separately below.
                var titles = reportTitleSection.ReportTitels.Where(t => t.ReportTitleType != ReportTitleType.Logo).OrderBy(t => t.Index).ToList();
                // Counts the text titles; a list with no text entries gives 0, so no rows are
                // defined and the loop below is skipped.
                var rowCount = titles.Count(t => t.ReportTitleType != ReportTitleType.Logo);
                this.GenerateRowDefinitions(rowCount, titleGrid);
                // Row i holds the i-th title by Index, e.g. Index values 5, 2, 9 end up in rows 1,
                // 0, 2.
                for (var i = 0; i < rowCount; i++)
                {
                    var titleInfo = titles[i];
                    var textBlock = new TextBlock
                                        {
                                            Text = titleInfo.Value,
                                            Style = this.GenerateStyle(titleInfo.Styles),
                                        };
                    // Blocks are only collected here; which grid they join depends on the logo
                    // alignment below.
                    textBlocks.Add(textBlock);
                    Grid.SetRow(textBlock, i);
                }

                // Only the first logo entry is used; any further logo entries are ignored.
                var logoTitleInfo = reportTitleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.Logo);
                if (logoTitleInfo != null)
                {
                    // The image bytes come from the shared ReportViewModel, not from the title
                    // entry, which only supplies the alignment styles.
                    var logoImage = new Image
                                        {
                                            Height = 80,
                                            Width = 80,
                                            Source = BitmapSourceHelper.BytesToBitmapSource(ReportViewModel.LogoImageSource?.ImageBuffer?.GetBytes()),
                                            Style = this.GenerateStyleForLogo(logoTitleInfo.Styles),
                                        };
                    // The wrapper grid takes the alignment the logo style sets, so the logo and
                    // its neighbouring text are positioned as one unit inside the title grid.
                    var logoGrid = new Grid
                                       {
                                           VerticalAlignment = logoImage.VerticalAlignment,
                                           HorizontalAlignment = logoImage.HorizontalAlignment
                                       };
                    // Uses the same row count as the title grid, so text blocks moved here keep
                    // their row index.
                    this.GenerateRowDefinitions(rowCount, logoGrid);
                    logoGrid.ColumnDefinitions.Clear();
                    Grid.SetRow(logoImage, 0);
                    // SetRowSpan is given rowCount, but at least one for a title made up only of a logo.
                    Grid.SetRowSpan(logoImage, Math.Max(1, rowCount));
                    logoGrid.Children.Add(logoImage);

                    // Text aligned differently from the logo stays in the title grid, in its own
                    // row.
                    textBlocks.Where(t => !(t.HorizontalAlignment == logoImage.HorizontalAlignment)).ToList().ForEach(t => titleGrid.Children.Add(t));

                    var alignedTextBlocks = textBlocks.Where(t => t.HorizontalAlignment == logoImage.HorizontalAlignment).ToList();
                    // With no matching text, the logo grid keeps no column definitions and the
                    // image sits in its single implicit column.
                    if (alignedTextBlocks.Any())
                    {
                        // The 80-wide column matches the image width and goes on the logo's side:
                        // a left logo gives columns [80, Auto], a right logo [Auto, 80].
                        if (logoImage.HorizontalAlignment == HorizontalAlignment.Right)
                        {
                            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                        }
                        else
                        {
                            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        }

                        alignedTextBlocks.ForEach(
                            t =>
                                {
                                    // These blocks share the logo's alignment, so a right-aligned
                                    // block means a right-aligned logo and matches the [Auto, 80]
                                    // columns; any other alignment puts the logo in column 0 and
                                    // the text in column 1.
                                    if (t.HorizontalAlignment == HorizontalAlignment.Right)
                                    {
                                        Grid.SetColumn(logoImage, 1);
                                        Grid.SetColumn(t, 0);
                                    }
                                    else
                                    {
                                        Grid.SetColumn(logoImage, 0);
                                        Grid.SetColumn(t, 1);
                                    }

                                    logoGrid.Children.Add(t);
                                });
                    }

                    // The logo grid covers rows 0 through rowCount-1 of the title grid, so with 3
                    // titles it spans all 3 rows.
                    Grid.SetRow(logoGrid, 0);
                    Grid.SetRowSpan(logoGrid, Math.Max(1, rowCount));
                    titleGrid.Children.Add(logoGrid);
                }
                else
                {
                    // Without a logo, every text block goes straight into the title grid.
                    textBlocks.ForEach(t => titleGrid.Children.Add(t));
                }
            }

            blockUIContainer.Child = titleGrid;
            return section;
        }

        #endregion

        #region Private Methods

        /// <summary>Generate grid row definitions.</summary>
        /// <param name="rowCount">Row count.</param>
        /// <param name="grid">Grid.</param>
        private void GenerateRowDefinitions(int rowCount, Grid grid)
        {
            // A single title gets an Auto-height row, and any other count gets fixed 38-unit rows:
            // 3 titles give 3 × 38 = 114, and 0 adds no rows.
            if (rowCount == 1)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                return;
            }

            for (var i = 0; i < rowCount; i++)
            {
                var rowDefinition = new RowDefinition { Height = new GridLength(38) };
                grid.RowDefinitions.Add(rowDefinition);
            }
        }

        /// <summary>Generate logo style.</summary>
        /// <param name="styleItems">Style items.</param>
        /// <returns>Returns logo style.</returns>
        private Style GenerateStyleForLogo(List<StyleItem> styleItems)
        {
            var style = new Style();

            // Only the Horization and Vertical keys produce setters, and other keys are skipped. A
            // value that fails to parse leaves the enum default (Left or Top), which is still
            // applied.
            styleItems.ForEach(
                i =>
                    {
                        switch (i.Key)
                        {
                            case StyleTyle.Horization:
                                Enum.TryParse(i.Value, out HorizontalAlignment horizontalAlignment);
                                style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, horizontalAlignment));
                                break;
                            case StyleTyle.Vertical:
                                Enum.TryParse(i.Value, out VerticalAlignment verticalAlignment);
                                style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, verticalAlignment));
                                break;
                        }
                    });
            return style;
        }

        #endregion
    }
}
