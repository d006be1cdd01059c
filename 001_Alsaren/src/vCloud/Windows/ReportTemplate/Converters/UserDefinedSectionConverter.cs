/*
 * Renders a user-defined section as a title bar followed by either an empty main-body paragraph
 * or, for one template name, a fixed two-by-two grid of text built by GenerateMeltaRelFooter. The
 * section type is checked again here, and a non-matching type yields null instead of a Section.
 */
namespace vCloud.Windows.ReportTemplate.Converters
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

    /// <summary>User defined section converters.</summary>
    public class UserDefinedSectionConverter : BaseReportSectionConverter
    {
        #region Public Properties

        /// <summary>Gets report section type.</summary>
        public override ReportSectionType ReportSectionType => ReportSectionType.UserDefined;

        #endregion

        #region Protected Methods

        /// <summary>Generates the report section's children.</summary>
        /// <param name="reportSection">Report section.</param>
        /// <returns>Returns the report section's children.</returns>
        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            if (reportSection.SectionType == ReportSectionType.UserDefined)
            {
                var section = new Section();
                // Unlike the summary and worksheet converters, this adds the title even when Name
                // is null or empty, with a 1.5 top thickness.
                var blockUiContainer = this.GenerateTitleBlockUIContainer(reportSection.Name, new Thickness(0, 1.5, 0, 0));
                section.Blocks.Add(blockUiContainer);
                // The branch depends on an exact, case-sensitive match between the template name
                // and this literal.
                if (ReportTemplateInfo.Name == "prirerex")
                {
                    section.Blocks.Add(this.GenerateMeltaRelFooter());
                }
                else
                {
                    // The paragraph is added with no inlines, so for other templates the section
                    // shows its title and an empty body area.
                    var paragraph = this.GenerateMainBodyParagraph();
                    section.Blocks.Add(paragraph);
                }

                return section;
            }

            return null;
        }

        /// <summary>Generates the clinic footer.</summary>
        /// <returns>Returns the clinic footer.</returns>
        private BlockUIContainer GenerateMeltaRelFooter()
        {
            // Starts from the template's main-body style so the footer text matches body text,
            // then adds a 5-unit top and bottom margin.
            var style = this.GenerateStyle(ReportTemplateInfo.MainBodyStyles);
            style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 5, 0, 5)));
            var blockUIContainer = new BlockUIContainer();
            var grid = new Grid { Style = style };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star column takes the remaining width for the left pair of lines, while the Auto
            // column on the right is only as wide as its longest text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var textBlock1 = new TextBlock
                                 {
                                     Text = "诊所地址：示例市示例区示例路1号",
                                 };
            var textBlock2 = new TextBlock
                                 {
                                     Text = "预约电话：000-0000-0000",
                                 };
            var textBlock3 = new TextBlock
                                 {
                                     Text = "检查医师：",
                                 };
            // Only this line depends on report data: ExamDateTime written as a four-digit year,
            // two-digit month and two-digit day separated by slashes.
            var textBlock4 = new TextBlock
                                 {
                                     Text = $"检查日期：{ReportViewModel.ExamDateTime:yyyy/MM/dd}",
                                 };
            // The first two labels fill column 0, rows 0 and 1, and the third and fourth fill
            // column 1, rows 0 and 1.
            Grid.SetRow(textBlock1, 0);
            Grid.SetRow(textBlock2, 1);
            Grid.SetRow(textBlock3, 0);
            Grid.SetRow(textBlock4, 1);
            Grid.SetColumn(textBlock1, 0);
            Grid.SetColumn(textBlock2, 0);
            Grid.SetColumn(textBlock3, 1);
            Grid.SetColumn(textBlock4, 1);
            grid.Children.Add(textBlock1);
            grid.Children.Add(textBlock2);
            grid.Children.Add(textBlock3);
            grid.Children.Add(textBlock4);
            blockUIContainer.Child = grid;
            return blockUIContainer;
        }

        #endregion
    }
}
