/*
 * A status bar user control with no logic of its own; its constructor only loads its component
 * content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// StatusBar.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]

    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();
        }
    }
}
