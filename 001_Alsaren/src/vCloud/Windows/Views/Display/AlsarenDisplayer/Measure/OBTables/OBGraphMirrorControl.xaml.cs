/*
 * Mirror copy of the OB graph view that uses the same line-visibility converter as OBGraphWindow
 * and has a FontSizeFactor defaulting to 2.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
	public partial class OBGraphMirrorControl : UserControl
	{
		public static readonly DependencyProperty FontSizeFactorProperty =
		DependencyProperty.Register("FontSizeFactor", typeof(float), typeof(OBGraphMirrorControl), new PropertyMetadata(2f));

		public float FontSizeFactor
		{
			get { return (float)GetValue(FontSizeFactorProperty); }
			set { SetValue(FontSizeFactorProperty, value); }
		}

		public OBGraphMirrorControl()
		{
			// The converter goes into Resources before InitializeComponent so the markup can
			// resolve it while it loads.
			Resources["ItemsCountToLineVisibility"] = new OBGraphWindow.ItemsCountToLineVisibilityConverter();
			InitializeComponent();
		}
	}
}
