/*
 * Code-behind for a modal window that passes fixed arguments to its ModalWindow base and then
 * loads its XAML layout.
 */
using System.Windows;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// HeadImagePreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HeadImagePreviewWindow : ModalWindow
    {
        public HeadImagePreviewWindow() : base(true, null)
        {
            InitializeComponent();
        }
    }
}
