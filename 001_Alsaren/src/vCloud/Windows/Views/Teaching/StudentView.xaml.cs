/*
 * Code-behind for a user control that does nothing beyond loading its XAML in the constructor.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// StudentView.xaml 的交互逻辑
    /// </summary>
    public partial class StudentView : UserControl
    {
        #region ctor
        /// <summary>
        /// 构造函数
        /// </summary>
        public StudentView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
