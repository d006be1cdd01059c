/*
 * Modal window class that calls no InitializeComponent and only passes true to ModalWindow.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Teaching
{
    public class NewAddVideoView : ModalWindow
    {
        public NewAddVideoView() : base(true)
        {
        }
    }
}
