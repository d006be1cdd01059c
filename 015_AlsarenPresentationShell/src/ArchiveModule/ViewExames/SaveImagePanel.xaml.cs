using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule.ViewExames {
    /// <summary>
    /// Interaction logic for SaveImagePanel.xaml
    /// </summary>
    public partial class SaveImagePanel : UserControl {
        /// <summary>
        /// Loads the empty XAML content.
        /// </summary>
        public SaveImagePanel() {
            InitializeComponent();
        }
    }
}
