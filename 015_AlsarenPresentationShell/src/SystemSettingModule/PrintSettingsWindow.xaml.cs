/*
 * Print settings window that loads its XAML and binds to whatever object GenerateViewModel
 * receives, after the base class has run first.
 */
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// PrintSettingsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrintSettingsWindow : FunctionWindow
    {
        public PrintSettingsWindow()
        {
            InitializeComponent();
        }

        public override void GenerateViewModel(object dataContext)
        {
            base.GenerateViewModel(dataContext);
            DataContext = dataContext;
        }
    }
}
