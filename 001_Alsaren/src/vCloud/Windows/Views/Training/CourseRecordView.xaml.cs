/*
 * Code-behind for a user control whose only logic is loading its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// CourseRecordView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseRecordView : UserControl
    {
        public CourseRecordView()
        {
            InitializeComponent();
        }
    }
}
