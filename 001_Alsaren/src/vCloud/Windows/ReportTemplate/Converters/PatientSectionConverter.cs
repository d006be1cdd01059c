/*
 * Renders the patient information items in a grid with a fixed number of columns under a section
 * title. GenerateSectionChildren stores the section, cast to PatientInfoSection, in a field.
 * GenerateGrid and GeneratePatientInfoControl then read its Name and DisplayColumns. If the
 * section is not a PatientInfoSection, an empty grid is placed in the block instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using vCloud.Windows.Extensions;
using BoolToVisibilityConverterExtension = Alsaren.Controls.Extensions.BoolToVisibilityConverterExtension;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace vCloud.Windows.ReportTemplate.Converters
{
    public class PatientSectionConverter : BaseReportSectionConverter
    {
        /// <summary>
        /// Set in GenerateSectionChildren before the grid helpers run; they require it to be
        /// non-null.
        /// </summary>
        private PatientInfoSection _patientInfoSection;
        public override ReportSectionType ReportSectionType => ReportSectionType.PatientInfo;

        /// <summary>
        /// Each item's Visibility is bound to its own IsVisible property through the
        /// bool-to-visibility converter, so hiding an item happens per data item.
        /// </summary>
        private Style GeItemContainerStyle()
        {
            return new Style
            {
                Setters =
                {
                    new Setter(UIElement.VisibilityProperty, new Binding
                    {
                        Path = new PropertyPath("IsVisible"),
                        Converter = BoolToVisibilityConverterExtension.Converter
                    })
                }
            };
        }

        protected override Section GenerateSectionChildren(ReportSection reportSection)
        {
            var section = new Section();

            var blockUIContainer = new BlockUIContainer();
            section.Blocks.Add(blockUIContainer);

            var grid = new Grid();

            _patientInfoSection = reportSection as PatientInfoSection;
            if (_patientInfoSection != null)
            {
                grid = GenerateGrid();
            }

            blockUIContainer.Child = grid;

            return section;
        }

        private Grid GenerateGrid()
        {
            // Main-body text settings go on the whole grid. The title's own style still sets its
            // size, weight and family explicitly.
            var style = GenerateStyle(ReportTemplateInfo.MainBodyStyles);
            var grid = new Grid
            {
                Style = style
            };

            var patientInfoControl = GeneratePatientInfoControl();
            grid.Children.Add(patientInfoControl);

            // Two star-sized rows: title in row 0, items in row 1.
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());

            var border = GenerateSectionTitle(_patientInfoSection.Name, new Thickness(0, 1.5, 0, 0));
            Grid.SetRow(border, 0);
            grid.Children.Add(border);

            Grid.SetRow(patientInfoControl, 1);

            return grid;
        }

        /// <summary>
        /// The item template is chosen per item by the preview template selector. The panel is a
        /// UniformGrid.
        /// </summary>
        private FrameworkElement GeneratePatientInfoControl()
        {
            var items = new ItemsControl
            {
                ItemsSource = ReportViewModel.PatientInfoData,
                ItemTemplateSelector = new PreviewReportPatientInfoItemTemplateSelector(),
                ItemContainerStyle = GeItemContainerStyle()
            };

            var uniformGridFactory = new FrameworkElementFactory(typeof(UniformGrid));
            // DisplayColumns fixes the column count, and rows are added as needed. For example, 3
            // columns and 7 items fill 3 rows.
            uniformGridFactory.SetValue(UniformGrid.ColumnsProperty, _patientInfoSection.DisplayColumns);

            items.ItemsPanel = new ItemsPanelTemplate
            {
                VisualTree = uniformGridFactory
            };
            return items;
        }
    }
}
