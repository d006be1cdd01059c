/*
 * Renders the illness description text of the report as a titled section. When the description is
 * empty, the result is an empty Section instead of null.
 */
using System.Windows;
using System.Windows.Documents;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace vCloud.Windows.ReportTemplate.Converters
{
    public class DescriptionSectionConverter : BaseReportSectionConverter
    {
        public override ReportSectionType ReportSectionType => ReportSectionType.Description;

        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            var section = new Section();
            if (!string.IsNullOrEmpty(ReportViewModel.IllnessDescription))
            {
                // The title block is added only when the section has a name. The body paragraph
                // follows it either way.
                if (!string.IsNullOrEmpty(reportSection.Name))
                {
                    var blockUIContainer = GenerateTitleBlockUIContainer(reportSection.Name,
                        new Thickness(0, 0.75, 0, 0));
                    section.Blocks.Add(blockUIContainer);
                }

                var paragraph = GenerateMainBodyParagraph();
                // Adding a string to Inlines wraps it in a Run, so it takes the paragraph's
                // main-body style.
                paragraph.Inlines.Add(ReportViewModel.IllnessDescription);
                section.Blocks.Add(paragraph);

                return section;
            }

            return section;
        }
    }
}
