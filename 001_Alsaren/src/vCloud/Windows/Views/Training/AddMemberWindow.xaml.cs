/*
 * Modal window for adding members; the constructor builds the XAML layout before registering the
 * Header element that the layout creates as its caption element.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// 教学查房-添加成员窗口
    /// </summary>
    public partial class AddMemberWindow : ModalWindow
    {
        /// <summary>
        /// 教学查房-添加成员窗口初始化函数
        /// </summary>
        public AddMemberWindow() : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
        }
    }
}
