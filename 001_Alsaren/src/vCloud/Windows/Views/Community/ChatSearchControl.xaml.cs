/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout; it adds no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ChatSearchControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChatSearchControl : UserControl
    {
        public ChatSearchControl()
        {
            InitializeComponent();
        }
    }
}
