/*
 * Code-behind for a modal window that only builds its XAML-defined content, passing true and null
 * to the ModalWindow base constructor.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// CaseInformationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CaseInformationWindow:ModalWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CaseInformationWindow()
            :base(true, null)
        {
            InitializeComponent();
        }


    }
}
