/*
 * Rebuilds a WPF Grid from a GridViewModel whenever the control's DataContext changes. Row and
 * column definitions are created first, then one CellView per cell is placed at that cell's
 * position and span.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.ReportTemplate.ViewModel;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;

namespace vCloud.Windows.Views.ReportTemplate
{

    public partial class TableView : UserControl
    {
        public TableView()
        {
            InitializeComponent();
        }

        private void TableView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any DataContext other than a GridViewModel, including null, leaves the current grid
            // untouched.
            if (e.NewValue is GridViewModel viewModel)
            {
                // Clears children and both definition lists, so a new view model's layout does not
                // stack onto the old one.
                Grid.Children.Clear();
                Grid.ColumnDefinitions.Clear();
                Grid.RowDefinitions.Clear();
                foreach (var rowDefinition in viewModel.RowDefinitions)
                {
                    // Rows size to their content but never shrink below 4/3 of the model height;
                    // for example, a height of 15 becomes a minimum of 20.
                    var definition = new RowDefinition()
                    {
                        DataContext = rowDefinition,
                        Height = GridLength.Auto, 
                        MinHeight = rowDefinition.Height*4/3,
                    };
                    Grid.RowDefinitions.Add(definition);
                }
                foreach (var columnDefinition in viewModel.ColumnDefinitions)
                {
                    var definition = new ColumnDefinition()
                    {
                        DataContext = columnDefinition
                    };
                    // A column with zero or negative width keeps WPF's default star width and
                    // shares the leftover space.
                    if (columnDefinition.Width >0)
                    {
                        definition.Width = new GridLength(columnDefinition.Width*4/3);
                    }
                    Grid.ColumnDefinitions.Add(definition);
                }
                foreach (var cell in viewModel.Cells)
                {
                    // The dictionary key carries the row, column and span values used to place
                    // each cell.
                    var postion = cell.Key;
                    var cellView = new CellView()
                    {
                        DataContext = cell.Value
                    };
                    Grid.Children.Add(cellView);
                    Grid.SetColumn(cellView, postion.Column);
                    Grid.SetRow(cellView, postion.Row);
                    Grid.SetColumnSpan(cellView, postion.ColumnSpan);
                    Grid.SetRowSpan(cellView, postion.RowSpan);
                }
            }
        }
    }
}
