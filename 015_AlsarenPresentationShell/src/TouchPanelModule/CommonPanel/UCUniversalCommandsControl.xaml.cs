/*
 * Code-behind for a user control that has no logic of its own beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel
{
    /// <summary>
    /// UniversalCommandsControl.xaml 的交互逻辑
    /// </summary>
    public partial class UniversalCommandsControl : UserControl
    {
        public UniversalCommandsControl()
            : base()
        {
            InitializeComponent();
        }
    }
}
