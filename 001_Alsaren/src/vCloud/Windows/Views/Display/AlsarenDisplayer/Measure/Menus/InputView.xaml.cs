/*
 * Input panel control that marks each mouse-down as handled after base processing, so the event
 * stops bubbling to parents.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Menus
{
	public partial class InputView : UserControl
	{
		public InputView()
		{
			InitializeComponent();
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			e.Handled = true;
		}
	}
}
