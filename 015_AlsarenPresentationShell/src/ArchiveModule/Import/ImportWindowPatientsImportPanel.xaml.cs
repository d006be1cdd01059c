/*
 * Loads a window holding two ArchiveWindowPatientsPanel instances. Right after loading, it turns
 * off mouse input on six named elements of each panel and hides six others.
 */
using Alsaren.Presentation.Controls.Commons;


namespace Alsaren.Presentation.Shell.ArchiveModule.Import
{
    /// <summary>
    /// ImportWindowPatientsImportPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ImportWindowPatientsImportPanel : AlsarenWindow
    {
        public ImportWindowPatientsImportPanel()
        {
            InitializeComponent();
            // This call must follow InitializeComponent, because the named parts of both panels
            // exist only once the XAML has been loaded.
            DisableSortFunction(PatientsPanel, ImportedPatientsPanel);
        }

        private static void DisableSortFunction(params ArchiveWindowPatientsPanel[] patientsPanels)
        {
            foreach (var patientsPanel in patientsPanels)
            {
                // With hit testing off, these elements no longer receive mouse clicks, which pass
                // through to whatever lies beneath them.
                patientsPanel.PatientID.IsHitTestVisible = false;
                patientsPanel.FullName.IsHitTestVisible = false;
                patientsPanel.BirthDay.IsHitTestVisible = false;
                patientsPanel.Gender.IsHitTestVisible = false;
                patientsPanel.LastDate.IsHitTestVisible = false;
                patientsPanel.ImageSize.IsHitTestVisible = false;

                // These elements are set to Hidden rather than Collapsed, so they keep their
                // layout space and the surrounding layout does not shift.
                patientsPanel.PID.Visibility = System.Windows.Visibility.Hidden;
                patientsPanel.PName.Visibility = System.Windows.Visibility.Hidden;
                patientsPanel.PGender.Visibility = System.Windows.Visibility.Hidden;
                patientsPanel.PBirth.Visibility = System.Windows.Visibility.Hidden;
                patientsPanel.PLastDate.Visibility = System.Windows.Visibility.Hidden;
                patientsPanel.PImageSize.Visibility = System.Windows.Visibility.Hidden;

            }
        }
    }
}
