/*
 * Shows or hides the name data grid with two buttons. Each handler sets the grid and both buttons
 * so that only one button is visible at a time.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    public partial class ConsultationPatientList : UserControl
    {
        public ConsultationPatientList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expanding shows the grid and swaps in the collapse button.
        /// </summary>
        private void ExpanderVertical_Click(object sender, RoutedEventArgs e)
        {
            this.DataGridName.Visibility = Visibility.Visible;
            this.ExpanderVertical.Visibility = Visibility.Collapsed;
            this.CollapseVertical.Visibility = Visibility.Visible;
        }

        private void CollapseVertical_Click(object sender, RoutedEventArgs e)
        {
            this.DataGridName.Visibility = Visibility.Collapsed;
            this.ExpanderVertical.Visibility = Visibility.Visible;
            this.CollapseVertical.Visibility = Visibility.Collapsed;
        }
    }
}
