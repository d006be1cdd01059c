/*
 * Code-behind for the export data panel; it only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ArchiveModule.Archive
{
    /// <summary>
    /// ExportDataPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ExportDataPanel : UserControl
    {
        public ExportDataPanel()
        {
            InitializeComponent();
        }
    }
}
