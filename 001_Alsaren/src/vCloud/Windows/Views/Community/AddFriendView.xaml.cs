/*
 * Code-behind for a modal window that builds its XAML layout, then registers Header as its caption
 * element.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
	/// <summary>
	/// AddFriendView.xaml 的交互逻辑
	/// </summary>
	public partial class AddFriendView : ModalWindow
	{
		public AddFriendView()
		{
			this.InitializeComponent();
			// Header is only assigned by InitializeComponent, so this must come after it.
			this.CaptionElements = new FrameworkElement[] { this.Header };
		}
	}
}
