/*
 * Renders the digital signature image under a separator border. When no signature source exists,
 * it returns null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace vCloud.Windows.ReportTemplate.Converters
{
    internal class DigitalSignatureSectionConverter : BaseReportSectionConverter
    {
        public override ReportSectionType ReportSectionType => ReportSectionType.DigitalSignature;

        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            // Null tells the caller there is nothing to render for this section.
            if (ReportViewModel.DigitalSignatueSource != null)
            {
                var section = new Section();

                var blockContainer = new BlockUIContainer();
                var grid = new Grid();
                // Two Auto-height rows, so each row is only as tall as its content.
                GenerateRowDefinitions(2, grid);

                // Only the border is used, not a titled block, so the section shows a line or
                // background without heading text.
                var border = GenerateSectionTitleBorder(new Thickness(0, 0.75, 0, 0));
                // The signature is fixed at 150 by 150, aligned to the right and top of its row.
                var image = new Image()
                {
                    Height = 150,
                    Width = 150,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Source = BitmapSourceHelper.BytesToBitmapSource(ReportViewModel.DigitalSignatueSource?.ImageBuffer?.GetBytes())
                };

                grid.Children.Add(border);
                grid.Children.Add(image);
                // Row 0 holds the border and row 1 the image, so the image sits below the
                // separator.
                Grid.SetRow(border, 0);
                Grid.SetRow(image, 1);

                blockContainer.Child = grid;

                section.Blocks.Add(blockContainer);

                return section;
            }

            return null;
        }

        private void GenerateRowDefinitions(int rowCount, Grid grid)
        {
            for (var i = 0; i < rowCount; i++)
            {
                var rowDefinition = new RowDefinition { Height = GridLength.Auto };
                grid.RowDefinitions.Add(rowDefinition);
            }
        }
    }
}
