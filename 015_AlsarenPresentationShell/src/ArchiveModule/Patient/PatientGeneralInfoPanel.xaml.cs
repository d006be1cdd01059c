/*
 * Code-behind for the patient general-info panel. It only loads its XAML through
 * InitializeComponent, so layout and bindings live in the markup.
 */
using System.Windows;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Services.InputServices;
using Alsaren.Infrastructure.Utilities;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    /// <summary>
    /// Interaction logic for PatientGeneralInfoPanel.xaml
    /// </summary>
    public partial class PatientGeneralInfoPanel : UserControl
    {
        public PatientGeneralInfoPanel()
        {
            InitializeComponent();
        }
    }
}
