/*
 * Code-behind for a view built on RegularStandard. Its only logic sends the list's scroll events
 * to the inherited handler, which runs the data context's search-more command once the list
 * reaches the bottom.
 */
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// AllVideosView.xaml 的交互逻辑
    /// </summary>
    public partial class AllVideosView : RegularStandard
    {
        public AllVideosView()
        {
            InitializeComponent();
        }

        private void RegularTrainningList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            List_ScrollChanged(sender, e);
        }

    }
}
