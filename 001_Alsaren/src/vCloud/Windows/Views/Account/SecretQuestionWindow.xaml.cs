/*
 * Code-behind for a modal secret-question window that only loads its markup and sets Header as its
 * caption element.
 */
using System.Windows;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// 密保问题界面
    /// </summary>
    public partial class SecretQuestionWindow : ModalWindow
    {
        public SecretQuestionWindow() : base(true)
        {
            InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header };
        }
    }
}
