/*
 * Renders the worksheet section as an optional title bar plus an image table built from
 * ReportViewModel.WorksheetSectionData, and returns null when that data is empty so no section is
 * emitted.
 */
namespace vCloud.Windows.ReportTemplate.Converters
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;

    using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

    /// <summary>Worksheet section converter.</summary>
    public class WorksheetSectionConverter : BaseReportSectionConverter
    {
        #region Public Properties

        /// <summary>Gets report section type.</summary>
        public override ReportSectionType ReportSectionType => ReportSectionType.Worksheet;

        #endregion

        #region Protected Methods

        /// <summary>Generates the report section's children.</summary>
        /// <param name="reportSection">Report section.</param>
        /// <returns>Returns the report section's children.</returns>
        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            // WorksheetSectionData must be non-null, since Any() is called on it directly.
            if (ReportViewModel.WorksheetSectionData.Any())
            {
                var section = new Section();
                if (!string.IsNullOrEmpty(reportSection.Name))
                {
                    // The title, with a 0.75 top thickness, is only added when the section has a
                    // name; the table is added either way.
                    var blockUIContainer = this.GenerateTitleBlockUIContainer(reportSection.Name, new Thickness(0, 0.75, 0, 0));
                    section.Blocks.Add(blockUIContainer);
                }

                section.Blocks.Add(this.GenerateCommonImagesTable(ReportViewModel.WorksheetSectionData));
                return section;
            }

            return null;
        }

        #endregion
    }
}
