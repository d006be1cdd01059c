/*
 * Code-behind for a keyboard diagnostic function window: it loads its XAML and, once
 * GenerateViewModel is called, binds the window directly to the object it was given.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// KeyBoardDiagnosticWindow.xaml 的交互逻辑
    /// </summary>
    public partial class KeyBoardDiagnosticWindow : FunctionWindow
    {
        public KeyBoardDiagnosticWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            // Assigned after the base call, so the passed object replaces whatever DataContext the
            // base step leaves behind.
            DataContext = dataContext;
        }
    }
}
