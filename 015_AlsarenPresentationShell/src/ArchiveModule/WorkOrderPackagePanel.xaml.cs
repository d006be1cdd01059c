/*
 * Loads the panel's XAML-defined content in its constructor and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule {
    /// <summary>
    /// Interaction logic for WorkOrderPackagePanel.xaml
    /// </summary>
    public partial class WorkOrderPackagePanel : UserControl {
        public WorkOrderPackagePanel() {
            InitializeComponent();
        }
    }
}
