/*
 * A plain WPF window whose code only loads its XAML layout, with no view model of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// LCDTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LCDTestWindow : Window
    {
        public LCDTestWindow()
        {
            InitializeComponent();
        }
    }
}
