/*
 * Printer detail settings window that loads its XAML and binds to the object passed to
 * GenerateViewModel, once the base step has completed.
 */
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// PrinterDetailSettingsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrinterDetailSettingsWindow : FunctionWindow
    {
        public PrinterDetailSettingsWindow()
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
