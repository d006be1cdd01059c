/*
 * Renders the summary section from the text in ReportViewModel.Summary. When that text is empty,
 * the returned Section has no blocks; otherwise it gets an optional title bar followed by a
 * main-body paragraph holding the summary.
 */
namespace vCloud.Windows.ReportTemplate.Converters
{
    using System.Windows;
    using System.Windows.Documents;

    using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

    /// <summary>Summary section converter.</summary>
    public class SummarySectionConverter : BaseReportSectionConverter
    {
        #region Public Properties

        /// <summary>Gets report section type.</summary>
        public override ReportSectionType ReportSectionType => ReportSectionType.Summary;

        #endregion

        #region Protected Methods

        /// <summary>Generates the report section's children.</summary>
        /// <param name="reportSection">Report section.</param>
        /// <returns>Returns the report section's children.</returns>
        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            var section = new Section();
            // An empty Section, not null, is returned here, unlike the worksheet and user-defined
            // converters, which return null when they have nothing to show.
            if (!string.IsNullOrEmpty(ReportViewModel.Summary))
            {
                if (!string.IsNullOrEmpty(reportSection.Name))
                {
                    // The title is only added when the section has a name, with a 0.75 top
                    // thickness.
                    var blockUIContainer = this.GenerateTitleBlockUIContainer(reportSection.Name, new Thickness(0, 0.75, 0, 0));
                    section.Blocks.Add(blockUIContainer);
                }

                var paragraph = this.GenerateMainBodyParagraph();
                paragraph?.Inlines.Add(ReportViewModel.Summary);
                section.Blocks.Add(paragraph);
                return section;
            }

            return section;
        }

        #endregion
    }
}
