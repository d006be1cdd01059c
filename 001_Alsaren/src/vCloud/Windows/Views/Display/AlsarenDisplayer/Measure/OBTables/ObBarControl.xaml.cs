/*
 * Horizontal bar graph of value ranges on a numeric axis. AxisMin, AxisMax and AxisStep set the
 * tick controls in AxisItems, and a converter turns each BarGraphLine from ItemsSource into an
 * ObBarItemControl. Positions come from the width of the axisItmes element. UpdateChildItems moves
 * GestationalAgeLine and every tick, then raises UpdateItems so each bar repositions itself. Axis
 * changes rebuild the ticks first, width changes only reposition, and GABaseLine changes move only
 * the age line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.View.OBGraphs;
using vCloud.Windows.Displayers.AlsarenDisplayer.Utilities;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
	/// <summary>
	/// ObBarGraph.xaml 的交互逻辑
	/// </summary>
	public partial class ObBarGraph : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Backing list for the tick controls; only CalculateAxisItems changes it, and outside code
		/// sees it through the read-only AxisItems wrapper.
		/// </summary>
		private readonly ObservableCollection<ObBarAxisItemControl> _axisItems;
		public ReadOnlyObservableCollection<ObBarAxisItemControl> AxisItems { get; private set; }

		public static readonly DependencyProperty AxisMaxProperty =
		DependencyProperty.Register("AxisMax", typeof(int), typeof(ObBarGraph), new PropertyMetadata(45));
		public int AxisMax
		{
			get { return (int)GetValue(AxisMaxProperty); }
			set { SetValue(AxisMaxProperty, value); }
		}

		public static readonly DependencyProperty AxisMinProperty =
		DependencyProperty.Register("AxisMin", typeof(int), typeof(ObBarGraph), new PropertyMetadata(0));
		public int AxisMin
		{
			get { return (int)GetValue(AxisMinProperty); }
			set { SetValue(AxisMinProperty, value); }
		}

		public static readonly DependencyProperty AxisStepProperty =
		DependencyProperty.Register("AxisStep", typeof(int), typeof(ObBarGraph), new PropertyMetadata(10));
		public int AxisStep
		{
			get { return (int)GetValue(AxisStepProperty); }
			set { SetValue(AxisStepProperty, value); }
		}

		/// <summary>
		/// No default is given, so it starts at 0; a change repositions only GestationalAgeLine.
		/// </summary>
		public static readonly DependencyProperty GABaseLineProperty =
		DependencyProperty.Register("GABaseLine", typeof(double), typeof(ObBarGraph));
		public double GABaseLine
		{
			get { return (double)GetValue(GABaseLineProperty); }
			set { SetValue(GABaseLineProperty, value); }
		}

		public static readonly DependencyProperty ItemsSourceProperty =
		DependencyProperty.Register("ItemsSource", typeof(IEnumerable<BarGraphLine>), typeof(ObBarGraph));
		public IEnumerable<BarGraphLine> ItemsSource
		{
			get { return (IEnumerable<BarGraphLine>)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public FrameworkElement BarView
		{
			get
			{
				return BarItems;
			}
		}

		public static readonly DependencyProperty CanEditProperty =
			DependencyProperty.Register("CanEdit", typeof(bool), typeof(ObBarGraph), new UIPropertyMetadata(true));

		public bool CanEdit
		{
			get { return (bool)GetValue(CanEditProperty); }
			set { SetValue(CanEditProperty, value); }
		}

		public static readonly DependencyProperty BarGraphLineTemplateProperty =
			DependencyProperty.Register("BarGraphLineTemplate", typeof(DataTemplate), typeof(ObBarGraph), new UIPropertyMetadata());

		public DataTemplate BarGraphLineTemplate
		{
			get { return (DataTemplate)GetValue(BarGraphLineTemplateProperty); }
			set { SetValue(BarGraphLineTemplateProperty, value); }
		}
	  
		/// <summary>
		/// Inherited by descendants, so a value set on the graph or an ancestor reaches every
		/// nested element that reads it; the default is 208 here and 170 for the right column.
		/// </summary>
		public static readonly DependencyProperty LeftColumnWidthProperty =
			DependencyProperty.RegisterAttached("LeftColumnWidth", typeof(GridLength), typeof(ObBarGraph),
				new FrameworkPropertyMetadata(new GridLength(208.0), FrameworkPropertyMetadataOptions.Inherits));

		public static GridLength GetLeftColumnWidth(DependencyObject obj)
		{
			return (GridLength)(obj.GetValue(LeftColumnWidthProperty));
		}

		public static void SetLeftColumnWidth(DependencyObject obj, GridLength value)
		{
			obj.SetValue(LeftColumnWidthProperty, value);
		}

		public static readonly DependencyProperty RightColumnWidthProperty =
			DependencyProperty.RegisterAttached("RightColumnWidth", typeof(GridLength), typeof(ObBarGraph),
				new FrameworkPropertyMetadata(new GridLength(170.0), FrameworkPropertyMetadataOptions.Inherits));

		public static GridLength GetRightColumnWidth(DependencyObject obj)
		{
			return (GridLength)(obj.GetValue(RightColumnWidthProperty));
		}

		public static void SetRightColumnWidth(DependencyObject obj, GridLength value)
		{
			obj.SetValue(RightColumnWidthProperty, value);
		}

		public static readonly DependencyProperty GestationalAgeTitleProperty =
			DependencyProperty.Register("GestationalAgeTitle", typeof(string), typeof(ObBarGraph), new UIPropertyMetadata("GA"));

		public string GestationalAgeTitle
		{
			get { return (string)GetValue(GestationalAgeTitleProperty); }
			set { SetValue(GestationalAgeTitleProperty, value); }
		}

		/// <summary>
		/// Raised at the end of UpdateChildItems; each ObBarItemControl subscribes while it is
		/// loaded so it can recompute its position.
		/// </summary>
		public event EventHandler UpdateItems;

		public ObBarGraph()
		{
			_axisItems = new ObservableCollection<ObBarAxisItemControl>();
			AxisItems = new ReadOnlyObservableCollection<ObBarAxisItemControl>(_axisItems);
			// Both converters go into Resources before InitializeComponent so the markup can find
			// them; the bar converter keeps this graph so the bars it creates can read its axis
			// and width.
			Resources["LineToBarItemControlConverter"] = new LineToBarItemConverter(this);
			Resources["LineToGARepresentationConverter"] = new LineToGARepresentationConverter();
			InitializeComponent();
			// Builds the default ticks and positions them once; later ActualWidth changes
			// reposition everything against the real width.
			CalculateAxisItems(AxisStep, AxisMax, AxisMin);
			UpdateChildItems();
		}

		/// <summary>
		/// Turns each BarGraphLine into a new ObBarItemControl tied to this graph; a value that is
		/// not a line yields UnsetValue.
		/// </summary>
		private class LineToBarItemConverter : IValueConverter
		{
			private readonly ObBarGraph _barGraph;
			public LineToBarItemConverter(ObBarGraph barGraph)
			{
				_barGraph = barGraph;
			}

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				var line = value as BarGraphLine;
				if (line != null)
				{
					return new ObBarItemControl(_barGraph, line);
				}
				return DependencyProperty.UnsetValue;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		private class LineToGARepresentationConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				var line = value as BarGraphLine;
				if (line != null)
				{
					// A line with no positive mean shows as blank text.
					if (line.MeanValue <= 0)
					{
						return string.Empty;
					}
					
					// Mean shows the first formatted week string of the mean; Range joins the
					// first formatted strings of MinValue and MaxValue with a hyphen; any other
					// parameter gives UnsetValue.
					if (parameter.ToString() == "Mean")
					{
						return UnitExtension.FormatedValue(Alsaren.Infrastructure.Enums.Unit.week, (float)line.MeanValue, false)[0];
					}
					if (parameter.ToString() == "Range")
					{
						var min = UnitExtension.FormatedValue(Alsaren.Infrastructure.Enums.Unit.week, (float)line.MinValue, false)[0];
						var max = UnitExtension.FormatedValue(Alsaren.Infrastructure.Enums.Unit.week, (float)line.MaxValue, false)[0];
						return string.Format("{0}-{1}", min, max);
					}
				}
				return DependencyProperty.UnsetValue;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		protected virtual void OnUpdateItems()
		{
			if (UpdateItems != null)
			{
				UpdateItems(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Changes to the axis bounds or step rebuild the ticks and then reposition all children. A
		/// width change only repositions. A GABaseLine change moves just the age line, using the
		/// width of axisItmes rather than of this control.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == AxisMinProperty || e.Property == AxisMaxProperty || e.Property == AxisStepProperty)
			{
				CalculateAxisItems(AxisStep, AxisMax, AxisMin);
				UpdateChildItems();
			}
			else if (e.Property == ActualWidthProperty)
			{
				UpdateChildItems();
			}
			else if (e.Property == GABaseLineProperty)
			{
				GestationalAgeLine.UpdateLocation(axisItmes.ActualWidth, GABaseLine, AxisMax, AxisMin);
			}
		}

		private void UpdateChildItems()
		{
			// The age line and ticks move before UpdateItems fires, so the bars reposition against
			// the same width and bounds.
			GestationalAgeLine.UpdateLocation(axisItmes.ActualWidth, GABaseLine, AxisMax, AxisMin);
			foreach (var item in _axisItems)
			{
				item.UpdateLocation(axisItmes.ActualWidth, AxisMax, AxisMin);
			}
			OnUpdateItems();
		}

		private void CalculateAxisItems(int axisStep, int max, int min)
		{
			_axisItems.Clear();
			// Ticks are cleared first, so an invalid setting leaves the axis with no ticks: a step
			// that is not positive, a negative min, or a max not above min.
			if (axisStep <= 0 || min < 0 || max <= min)
			{
				return;
			}

			// Integer division truncates: min 10, max 45 and step 10 give count 3, and i runs up
			// to count inclusive, so the ticks are 10, 20, 30 and 40.
			var count = (max - min)/axisStep;
			for (var i = 0; i <= count; i++)
			{
				_axisItems.Add(new ObBarAxisItemControl(min + axisStep * i));
			}
		}
	}
}
