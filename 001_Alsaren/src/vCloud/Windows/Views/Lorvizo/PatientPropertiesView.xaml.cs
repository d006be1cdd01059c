/*
 * Code-behind for the patient properties user control; it only loads its XAML in the constructor.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Interaction logic for PatientPropertiesView.xaml
    /// </summary>
    public partial class PatientPropertiesView : UserControl
    {
        public PatientPropertiesView()
        {
            InitializeComponent();
        }
    }
}
