/*
 * Code-behind for the follow-up records view; it only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// FollowUpRecordsView.xaml 的交互逻辑
    /// </summary>
    public partial class FollowUpRecordsView : UserControl
    {
        public FollowUpRecordsView()
        {
            InitializeComponent();
        }
    }
}
