/*
 * Code-behind for a WPF window whose layout and content are declared in XAML.
 */
using System.Windows;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    public partial class AutoFinishRecordSettingWindow : ModalWindow
    {
        public AutoFinishRecordSettingWindow() : base(true, null)
        {
            // Builds the XAML-declared elements, so it must run before any of them are used.
            this.InitializeComponent();
        }
    }
}
