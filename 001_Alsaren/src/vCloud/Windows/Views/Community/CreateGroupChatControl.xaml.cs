/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// CreateGroupChatControl.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGroupChatControl : UserControl
    {
        public CreateGroupChatControl()
        {
            InitializeComponent();
        }
    }
}
