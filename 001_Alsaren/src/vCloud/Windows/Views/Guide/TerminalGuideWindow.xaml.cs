/*
 * Modal guide window whose constructor loads the XAML layout first, because Header exists only
 * after that, then makes Header its one caption element.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Guide
{
    /// <summary>
    /// 医生端帮助窗口
    /// </summary>
    public partial class TerminalGuideWindow : ModalWindow
    {
        /// <summary>
        /// 医生端帮助窗口
        /// </summary>
        public TerminalGuideWindow() : base(true, null)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
        }
    }
}
