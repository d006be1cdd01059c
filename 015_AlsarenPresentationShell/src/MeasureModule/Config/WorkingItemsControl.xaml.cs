/*
 * When an entry in the list box is reselected, reaches the selected folder's working-items view
 * model through the control's DataContext and hands it the entry's view model.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.View.Config;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.Config
{
    /// <summary>
    /// Interaction logic for WorkingItemsControl.xaml
    /// </summary>
    public partial class WorkingItemsControl : UserControl
    {
        public WorkingItemsControl()
        {
            this.InitializeComponent();
        }

        private void AlsarenListBox_Reselected(object sender, RoutedEventArgs e)
        {
            this.ShowItemConfigWindow(e);
        }

        private void ShowItemConfigWindow(RoutedEventArgs e)
        {
            // With no DataContext or no event args there is nothing to look up, so the reselection
            // is ignored.
            if (this.DataContext == null || e == null)
            {
                return;
            }
            ConfigModePanelVM viewModel = this.DataContext as ConfigModePanelVM;
            // A DataContext of another type, or no selected folder, also ends the handling without
            // any effect.
            if (viewModel != null && viewModel.SelectedFolder!=null)
            {
                WorkingItemsPanelVM workingItems = viewModel.SelectedFolder.WorkingItemsPanelVM;
                // The item is the DataContext of the element that raised the event; it is null
                // when that is not a ConfigWorkingItemVM, and it is passed on even then.
                ConfigWorkingItemVM item = ((FrameworkElement)e.OriginalSource).DataContext as ConfigWorkingItemVM;
                workingItems.ClickItemExecuted(item);    
            }
        }
    }
}
