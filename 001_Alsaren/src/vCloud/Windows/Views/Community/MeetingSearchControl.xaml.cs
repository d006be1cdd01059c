/*
 * Code-behind for a user control whose only logic is loading its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// MeetingSearchControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingSearchControl : UserControl
    {
        public MeetingSearchControl()
        {
            InitializeComponent();
        }
    }
}
