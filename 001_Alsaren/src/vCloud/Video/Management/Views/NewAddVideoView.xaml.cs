/*
 * Code-behind for a view that is a ModalWindow, built by passing true and null to its base
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Video.Management.Views
{
    /// <summary>
    /// NewAddVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class NewAddVideoView : vCloud.Windows.ModalWindow
    {
        public NewAddVideoView() : base(true, null)
        {
        }
    }
}
