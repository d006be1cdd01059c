/*
 * Code-behind for a modal window that loads its XAML and passes the Header element to the
 * ModalWindow base as its caption element.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// AddOrganizationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrganizationWindow : ModalWindow
    {
        public AddOrganizationWindow() : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new[] { Header };
        }
    }
}
