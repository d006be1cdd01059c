/*
 * Renders the OB graph images as a one-per-row image table, with an optional title. When there is
 * no graph data, it returns null.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace vCloud.Windows.ReportTemplate.Converters
{
    public class OBGraphSectionConverter : BaseReportSectionConverter
    {
        public override ReportSectionType ReportSectionType => ReportSectionType.OBGraph;

        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            if (ReportViewModel.OBGraphSectionData.Any())
            {
                var section = new Section();

                // The title block is added only when the section name is not empty.
                if (!string.IsNullOrEmpty(reportSection.Name))
                {
                    var blockUIContainer = GenerateTitleBlockUIContainer(reportSection.Name,
                        new Thickness(0, 0.75, 0, 0));
                    section.Blocks.Add(blockUIContainer);
                }

                section.Blocks.Add(GenerateCommonImagesTable(ReportViewModel.OBGraphSectionData));

                return section;
            }

            return null;
        }
    }
}
