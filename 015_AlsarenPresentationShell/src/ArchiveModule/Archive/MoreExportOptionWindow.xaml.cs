/*
 * Code-behind of the extra export options window, which binds an ExportDataPanelViewModel the
 * first time and re-initializes it afterwards.
 */
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.ViewModels.Archive.Archive;

namespace Alsaren.Presentation.Shell.ArchiveModule.Archive
{
    /// <summary>
    ///     MoreExportOptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MoreExportOptionWindow : FunctionWindow
    {
        public MoreExportOptionWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);

            var viewmodel = dataContext as ExportDataPanelViewModel;
            // Once a DataContext exists, the passed object is ignored and the existing context,
            // cast to ExportDataPanelViewModel, is re-initialized.
            if (DataContext != null)
            {
                ((ExportDataPanelViewModel) DataContext).Initialize();
            }
            else
            {
                DataContext = viewmodel;
            }
        }
    }
}
