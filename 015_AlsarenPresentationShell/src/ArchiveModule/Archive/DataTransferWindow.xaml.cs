/*
 * Code-behind of the data transfer window: it adopts a DataTransferViewModel as its data context
 * and keeps the patient list scrolled to the selected item.
 */
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.ViewModels.Archive.Archive;

namespace Alsaren.Presentation.Shell.ArchiveModule.Archive
{
    /// <summary>
    ///     DataTransferWindow.xaml 的逻辑交互
    /// </summary>
    public partial class DataTransferWindow :FunctionWindow
    {
        public DataTransferWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // Any other object leaves the current DataContext untouched, after the base class has
            // handled it.
            var viewmodel = dataContext as DataTransferViewModel;
            if(viewmodel!=null)
            {
                DataContext = viewmodel;
            }
        }

        private void OnPatientsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = Patients.SelectedItem as PatientImageViewModel;
            if(item != null)
            {
                // Scrolls only when the selected item's own IsSelected flag is true.
                if(item.IsSelected)
                {
                    Patients.ScrollIntoView(item);
                }
            }
        }
    }
}
