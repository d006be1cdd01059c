/*
 * Code-behind for the patient package panel. Everything beyond loading the XAML through
 * InitializeComponent is defined in the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    /// <summary>
    /// Interaction logic for PatientPackagePanel.xaml
    /// </summary>
    public partial class PatientPackagePanel : UserControl
    {
        public PatientPackagePanel()
        {
            InitializeComponent();
        }
    }
}
