/*
 * Code-behind for a user control whose constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// GroupChatDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class GroupChatDetailView : UserControl
    {
        public GroupChatDetailView()
        {
            InitializeComponent();
        }
    }
}
