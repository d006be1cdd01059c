/*
 * Builds the initiator window through its base constructor with true and null, and registers
 * Header as its only caption element.
 */
using System.Windows;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Community.Rtc
{
    public partial class ChatLiveInitiatorWindow
    {
        public ChatLiveInitiatorWindow()
            : base(true, null)
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
