/*
 * Modal course-assistants window that loads its XAML, makes Header its caption element, and then
 * sets MainWindow.Instance as Owner, although the base constructor received null.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// 教学查房-助教窗口
    /// </summary>
    public partial class CourseAssistantsWindow : ModalWindow
    {
        /// <summary>
        /// 教学查房-助教窗口初始化
        /// </summary>
        public CourseAssistantsWindow() : base(true,null)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
            this.Owner = MainWindow.Instance;
        }
    }
}
