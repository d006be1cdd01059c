/*
 * Code-behind for the data statistics content view; it only loads its XAML layout.
 */
namespace vCloud.Windows.Views.DataStatistics
{
    public partial class DataStatisticsView : ClientContentView
    {
        public DataStatisticsView()
        {
            InitializeComponent();
        }
    }
}
