/*
 * Modal patch-picking window where double-clicking a selected DataGrid row confirms the choice
 * through the view model's OkCommand, passing the window itself as the parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// Interaction logic for SelectPatchWindow.xaml
    /// </summary>
    public partial class SelectPatchWindow : ModalWindow
    {
        public SelectPatchWindow()
            : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            // Set after InitializeComponent, so any WindowState given in the XAML is overridden.
            this.WindowState = WindowState.Normal;
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selected row, such as on a header or empty space, does
            // nothing.
            if ((sender as DataGrid)?.SelectedItem == null)
            {
                return;
            }
            SelectPatchPageViewModel spp = this.DataContext as SelectPatchPageViewModel;
            if (spp != null)
            {
                spp.OkCommand.Execute(this);
            }
        }
    }

    
}
