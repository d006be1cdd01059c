/*
 * Holds a plain set of WPF layout settings for one kind of worksheet cell. The explicit
 * INamedObject Name returns the cell type, which lets a named list look the style up by that type.
 * Clone copies every property into a new instance with the same cell type. Brushes are reference
 * types, so the clone shares the same Brush objects as the original.
 */
namespace Alsaren.Modules.ArchiveModule.View.Reports.Templates
{
    using System.Windows;
    using System.Windows.Media;

    using Alsaren.Infrastructure.Collections;

    internal class WorkSheetCellStyle : INamedObject<WorkSheetCellTypes>
    {
        private readonly WorkSheetCellTypes _cellType;

        public TextAlignment TextAlignment { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public TextWrapping TextWrapping { get; set; }

        public Thickness BorderThickness { get; set; }

        public Brush Background { get; set; }

        public Thickness Padding { get; set; }

        public Brush BorderBrush { get; set; }

        public FontWeight FontWeight { get; set; }

        public double FontSize { get; set; }

        /// <summary>
        /// Because the interface is implemented explicitly, the cell type is readable only through
        /// INamedObject. It is fixed at construction and Clone keeps it.
        /// </summary>
        WorkSheetCellTypes INamedObject<WorkSheetCellTypes>.Name
        {
            get { return _cellType; }
        }

        public WorkSheetCellStyle(WorkSheetCellTypes cellType)
        {
            _cellType = cellType;
        }

        public WorkSheetCellStyle Clone()
        {
            return new WorkSheetCellStyle(_cellType)
                {
                    TextAlignment = TextAlignment,
                    HorizontalAlignment = HorizontalAlignment,
                    VerticalAlignment = VerticalAlignment,
                    BorderThickness = BorderThickness,
                    Background = Background,
                    Padding = Padding,
                    BorderBrush = BorderBrush,
                    FontWeight = FontWeight,
                    TextWrapping = TextWrapping,
                    FontSize = FontSize
                };
        }
    }
}
