/*
 * Code-behind for a user control whose constructor builds its visual tree from the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public partial class VAidDiagnosisView : UserControl
    {
        public VAidDiagnosisView()
        {
            InitializeComponent();
        }

        private void btn_PutAway_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
