/*
 * Modal course-guests window; after loading its XAML and making Header the caption element, it
 * assigns MainWindow.Instance as Owner, replacing the null given to the base.
 */
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// 教学查房-来宾窗口
    /// </summary>
    public partial class CourseGuestsWindow : ModalWindow
    {
        /// <summary>
        /// 教学查房-来宾窗口初始化
        /// </summary>
        public CourseGuestsWindow() : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
            this.Owner = MainWindow.Instance;
        }
    }
}
