/*
 * One range bar of an ObBarGraph, placed by its left margin and width in proportion to the
 * parent's axis, with CrossMark marking the mean inside the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Displayers.AlsarenDisplayer.Utilities;
using Alsaren.Modules.MeasureModule.View.OBGraphs;


namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
    /// <summary>
    /// Interaction logic for ObBarItemControl.xaml
    /// </summary>
    public partial class ObBarItemControl : UserControl
    {
		private readonly ObBarGraph _parent;
		private readonly BarGraphLine _source;

		public ObBarItemControl(ObBarGraph parent, BarGraphLine source)
        {
			_parent = parent;
	        _source = source;
			InitializeComponent();
	        UpdateLocation(parent.axisItmes.ActualWidth, parent.AxisMax, parent.AxisMin);

	        // Subscribes so it repositions on each parent update, and unsubscribes on Unloaded so
	        // an unloaded bar stops following the parent.
	        parent.UpdateItems += ParentOnUpdateItems;
	        Unloaded += OnUnloaded;
        }

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			_parent.UpdateItems -= ParentOnUpdateItems;
		}

		private void ParentOnUpdateItems(object sender, EventArgs e)
		{
			UpdateLocation(_parent.axisItmes.ActualWidth, _parent.AxisMax, _parent.AxisMin);
		}

		private void UpdateLocation(double parentWidth, double axisMax, double axisMin)
		{
			double margin = 0;
			double crossMargin = 0;
			double width = 0;
			// Example: an axis from 0 to 45 over 450 pixels, a line with min 20, mean 25 and max
			// 30, and a CrossMark 10 wide give margin 200, width 100 and cross margin 50 - 5 = 45.
			// Invalid geometry or a mean not above 0 collapses the bar and leaves its sizes at
			// zero.
			if (parentWidth > 0 && axisMax > axisMin && axisMin >= 0 && _source.MeanValue > 0)
			{
				Visibility = Visibility.Visible;
				margin = (_source.MinValue - axisMin) / (axisMax - axisMin) * parentWidth;
				if (double.IsNaN(margin)) margin = 0;
				crossMargin = (_source.MeanValue - _source.MinValue) / (axisMax - axisMin) * parentWidth - CrossMark.Width / 2;
				if (double.IsNaN(crossMargin)) crossMargin = 0;
				width = (_source.MaxValue - _source.MinValue) / (axisMax - axisMin) * parentWidth;
				if (double.IsNaN(width)) width = 0;
			}
			else
			{
				Visibility = Visibility.Collapsed;
			}
			Margin = new Thickness(margin, 0, 0, 0);
			Width = width;
			CrossMark.Margin = new Thickness(crossMargin, 0, 0, 0);
		}
    }
}
