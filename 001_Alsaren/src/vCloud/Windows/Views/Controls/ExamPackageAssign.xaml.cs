/*
 * Code-behind for a control that only loads its XAML layout and has no logic of its own.
 */
#region

using System.Windows.Controls;

#endregion

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// ExamPackageAssign.xaml 的交互逻辑
    /// </summary>
    public partial class ExamPackageAssign : UserControl
    {
        public ExamPackageAssign()
        {
            InitializeComponent();
        }
    }
}
