/*
 * Code-behind for a view derived from ClientContentView whose constructor only loads its
 * XAML-defined layout.
 */
namespace vCloud.Windows.Views.Community
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// GroupInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class GroupInfoView : ClientContentView
    {
        public GroupInfoView()
        {
            InitializeComponent();
        }
    }
}
