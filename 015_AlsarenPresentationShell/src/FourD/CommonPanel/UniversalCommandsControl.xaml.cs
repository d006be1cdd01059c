/*
 * Code-behind for a user control whose only logic is loading its XAML in the constructor;
 * everything it shows is defined in that markup.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Controls.Interfaces;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.CommonPanel
{
    /// <summary>
    /// UniversalCommandsControl.xaml 的交互逻辑
    /// </summary>
    public partial class UniversalCommandsControl : System.Windows.Controls.UserControl
    {
        #region ctor
        public UniversalCommandsControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
