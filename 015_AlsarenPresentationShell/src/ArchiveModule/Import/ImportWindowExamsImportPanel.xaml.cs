/*
 * Code-behind for a window that only loads its XAML; its behaviour comes from the markup and the
 * AlsarenWindow base.
 */
using Alsaren.Presentation.Controls.Commons;


namespace Alsaren.Presentation.Shell.ArchiveModule.Import
{
    /// <summary>
    /// ImportWindowExamsImportPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ImportWindowExamsImportPanel : AlsarenWindow
    {
        public ImportWindowExamsImportPanel()
        {
            InitializeComponent();

        }
    }
}
