/*
 * Lays out the report's image list as a two-column table under a section title. When there are no
 * images, it returns null.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace vCloud.Windows.ReportTemplate.Converters
{
    public class ImageSectionConverter : BaseReportSectionConverter
    {
        public override ReportSectionType ReportSectionType => ReportSectionType.Image;

        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            if (ReportViewModel.ImageSectionData.Any())
            {
                var section = new Section();

                // Added even when the name is empty, in which case GenerateSectionTitle yields a
                // bare border.
                var title = GenerateTitleBlockUIContainer(reportSection.Name, new Thickness(0, 0.75, 0, 0));
                section.Blocks.Add(title);

                section.Blocks.Add(GenerateImageTable());

                return section;
            }

            return null;
        }

        private Table GenerateImageTable()
        {
            var table = new Table
            {
                CellSpacing = 2,
                LineHeight = 0.01,
                Padding = new Thickness(0.0)
            };

            var tableRowGroup = new TableRowGroup();
            table.RowGroups.Add(tableRowGroup);
            // Two columns share the column width minus twice the cell spacing. For a width of 600
            // this gives (600 - 4) / 2 = 298.
            var imageWidth = (FlowDocumentColumnWidth - table.CellSpacing * 2) / 2;
            var imageScale = 1.5;
            // The height is fixed at a 3:2 ratio, so 298 gives about 198.7.
            var imageHeight = imageWidth / imageScale;
            for (var i = 0; i < ReportViewModel.ImageSectionData.Count; i++)
            {
                // A new row starts on every even index, so images pair up as 0-1, 2-3 and so on.
                // With an odd count, the last row holds a single cell.
                if (i % 2 == 0)
                {
                    tableRowGroup.Rows.Add(new TableRow());
                }

                // The current row is always the last one added.
                var tableRow = tableRowGroup.Rows[tableRowGroup.Rows.Count - 1];
                var paragraph = new Paragraph
                {
                    Margin = new Thickness(0)
                };
                var image = new Image
                {
                    Stretch = Stretch.Uniform,
                    Width = imageWidth,
                    Height = imageHeight,
                    Margin = new Thickness(0),
                    Source = BitmapSourceHelper.BytesToBitmapSource(ReportViewModel.ImageSectionData[i].ImageBuffer?.GetBytes())
                };
                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);

                // Uniform stretch keeps the picture's own ratio inside the fixed 3:2 box. The
                // black background fills whatever space the picture leaves.
                var border = new Border
                {
                    BorderThickness = new Thickness(0.0),
                    Background = new SolidColorBrush(Colors.Black),
                    Child = image
                };
                paragraph.Inlines.Add(border);
                tableRow.Cells.Add(new TableCell(paragraph));
            }

            return table;
        }
    }
}
