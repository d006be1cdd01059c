/*
 * Code-behind for a user control that only loads its XAML-defined content when constructed and has
 * no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Live
{
    /// <summary>
    /// MultiUsLivePlayerView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiUsLivePlayerView : UserControl
    {
        public MultiUsLivePlayerView()
        {
            InitializeComponent();
        }
    }
}
