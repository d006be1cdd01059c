/*
 * Code-behind for the data statistics filter control; it only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.DataStatistics
{
    /// <summary>
    /// DataStatisticsFilterView.xaml 的交互逻辑
    /// </summary>
    public partial class DataStatisticsFilterView : UserControl
    {
        public DataStatisticsFilterView()
        {
            InitializeComponent();
        }
    }
}
