/*
 * Code-behind for a user control that does nothing beyond loading its XAML in the constructor.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// ExpertView.xaml 的交互逻辑
    /// </summary>
    public partial class ExpertView : UserControl
    {
        #region ctor
        /// <summary>
        /// 构造函数
        /// </summary>
        public ExpertView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
