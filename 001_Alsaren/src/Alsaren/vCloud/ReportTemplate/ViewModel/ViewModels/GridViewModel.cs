// Written from its callers (TableView, ReportElementDataTemplateSelectorExtension): the view model of a report template
// table: its row heights, column widths (0 or less: shares the space left) and its cells, each at a position that
// may span several rows and columns.
using System.Collections.Generic;

namespace Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels
{
    public class GridViewModel : Common.Client.Shared.Common.ViewModels.ViewModel
    {
        public List<GridRowDefinition> RowDefinitions { get; } = new List<GridRowDefinition>();

        public List<GridColumnDefinition> ColumnDefinitions { get; } = new List<GridColumnDefinition>();

        public Dictionary<GridCellPosition, object> Cells { get; } = new Dictionary<GridCellPosition, object>();
    }

    public class GridRowDefinition
    {
        public double Height { get; set; }
    }

    public class GridColumnDefinition
    {
        public double Width { get; set; }
    }

    public class GridCellPosition
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public int RowSpan { get; set; } = 1;

        public int ColumnSpan { get; set; } = 1;
    }
}
