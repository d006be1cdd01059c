/*
 * Code-behind for a measurement item control that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Menus
{
	public partial class MeasureItemControl : UserControl
	{
		public MeasureItemControl()
		{
			InitializeComponent();
		}
	}
}
