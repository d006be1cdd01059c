/*
 * Code-behind for a RegularStandard view whose list scroll events are passed unchanged to the
 * inherited List_ScrollChanged handler. That forwarding is the only logic here; the scroll
 * handling itself lives in the base class.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
//using Alsaren.vCloud.Common.Client.Management.Rtm.Mboxes;
using vCloud.Windows;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// IPurchasedView.xaml 的交互逻辑
    /// </summary>
    public partial class IPurchasedView : RegularStandard
    {
        public IPurchasedView()
        {
            InitializeComponent();
        }

        private void RegularTrainningList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            List_ScrollChanged(sender, e);
        }
    }
}
