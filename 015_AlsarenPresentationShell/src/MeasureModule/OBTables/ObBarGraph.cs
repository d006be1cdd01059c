/*
 * A bar graph control that maps values between AxisMin and AxisMax onto horizontal positions. It
 * builds one ObBarAxisItemControl tick per AxisStep in a private collection exposed read-only as
 * AxisItems. One converter turns each BarGraphLine into an ObBarItemControl that keeps a reference
 * back to this graph; another formats the mean and range text. When the axis bounds, step or width
 * change, the gestational-age line and ticks are repositioned and UpdateItems is raised. Each bar
 * control subscribes to UpdateItems to place itself again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.View.OBGraphs;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    /// <summary>
    /// Interaction logic for ObBarGraph.xaml
    /// </summary>
    public partial class ObBarGraph
    {
        #region DependencyPropertys
        /// <summary>
        /// The defaults give an axis from 0 to 45 with step 10. Integer division (45-0)/10 = 4
        /// yields ticks 0, 10, 20, 30 and 40; 45 itself gets no tick.
        /// </summary>
        public static readonly DependencyProperty AxisMaxProperty = DependencyProperty.Register("AxisMax", typeof(int), typeof(ObBarGraph), new PropertyMetadata(45));
        public static readonly DependencyProperty AxisMinProperty = DependencyProperty.Register("AxisMin", typeof(int), typeof(ObBarGraph), new PropertyMetadata(0));
        public static readonly DependencyProperty AxisStepProperty = DependencyProperty.Register("AxisStep", typeof(int), typeof(ObBarGraph), new PropertyMetadata(10));
        public static readonly DependencyProperty GABaseLineProperty = DependencyProperty.Register("GABaseLine", typeof(double), typeof(ObBarGraph));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<BarGraphLine>), typeof(ObBarGraph));
        public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register("CanEdit", typeof(bool), typeof(ObBarGraph), new UIPropertyMetadata(true));
        public static readonly DependencyProperty BarGraphLineTemplateProperty = DependencyProperty.Register("BarGraphLineTemplate", typeof(DataTemplate), typeof(ObBarGraph), new UIPropertyMetadata());
        /// <summary>
        /// Attached with Inherits, so a width set on the graph flows down to descendants that read
        /// it. The defaults are 208 and 170 device-independent units.
        /// </summary>
        public static readonly DependencyProperty LeftColumnWidthProperty = DependencyProperty.RegisterAttached("LeftColumnWidth", typeof(GridLength), typeof(ObBarGraph), new FrameworkPropertyMetadata(new GridLength(208), FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty RightColumnWidthProperty = DependencyProperty.RegisterAttached("RightColumnWidth", typeof(GridLength), typeof(ObBarGraph), new FrameworkPropertyMetadata(new GridLength(170), FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty GestationalAgeTitleProperty = DependencyProperty.Register("GestationalAgeTitle", typeof(String), typeof(ObBarGraph), new UIPropertyMetadata("GA"));
        #endregion
        #region fields
        /// <summary>
        /// Only CalculateAxisItems changes this collection. The read-only wrapper in AxisItems lets
        /// callers observe changes but not make them.
        /// </summary>
        private readonly ObservableCollection<ObBarAxisItemControl> _axisItems;
        #endregion

        #region EventHandlers
        /// <summary>
        /// Raised last in UpdateChildItems, after the gestational-age line and ticks have been
        /// placed. Each ObBarItemControl handles it by recomputing its own position.
        /// </summary>
        public event EventHandler UpdateItems;
        #endregion
        public ReadOnlyObservableCollection<ObBarAxisItemControl> AxisItems { get; private set; }
        public int AxisMax
        {
            get { return (int)GetValue(AxisMaxProperty); }
            set { SetValue(AxisMaxProperty, value); }
        }
        public int AxisMin
        {
            get { return (int)GetValue(AxisMinProperty); }
            set { SetValue(AxisMinProperty, value); }
        }
        public int AxisStep
        {
            get { return (int)GetValue(AxisStepProperty); }
            set { SetValue(AxisStepProperty, value); }
        }
        public double GABaseLine
        {
            get { return (double)GetValue(GABaseLineProperty); }
            set { SetValue(GABaseLineProperty, value); }
        }
        public IEnumerable<BarGraphLine> ItemsSource
        {
            get { return (IEnumerable<BarGraphLine>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// BarItems and axisItmes are named elements from the XAML. Positions are scaled to
        /// axisItmes.ActualWidth.
        /// </summary>
        public FrameworkElement BarView { get { return BarItems; } }
        public bool CanEdit
        {
            get { return (bool)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }
        public DataTemplate BarGraphLineTemplate
        {
            get { return (DataTemplate)GetValue(BarGraphLineTemplateProperty); }
            set { SetValue(BarGraphLineTemplateProperty, value); }
        }

        public static GridLength GetLeftColumnWidth(DependencyObject obj)
        {
            return (GridLength)obj.GetValue(LeftColumnWidthProperty);
        }

        public static void SetLeftColumnWidth(DependencyObject obj, GridLength value)
        {
            obj.SetValue(LeftColumnWidthProperty, value);
        }

        public static GridLength GetRightColumnWidth(DependencyObject obj)
        {
            return (GridLength)obj.GetValue(RightColumnWidthProperty);
        }

        public static void SetRightColumnWidth(DependencyObject obj, GridLength value)
        {
            obj.SetValue(RightColumnWidthProperty, value);
        }

        public String GestationalAgeTitle {
            get { return (String)GetValue(GestationalAgeTitleProperty); }
            set { SetValue(GestationalAgeTitleProperty, value); }
        }

        /// <summary>
        /// The converters go into Resources before InitializeComponent so the XAML can resolve
        /// them. The bar converter receives this instance so each bar can read the axis range and
        /// width. The ticks are then built from the default axis values and positioned once.
        /// </summary>
        public ObBarGraph()
        {
            _axisItems = new ObservableCollection<ObBarAxisItemControl>();
            AxisItems = new ReadOnlyObservableCollection<ObBarAxisItemControl>(_axisItems);
            Resources["LineToBarItemControlConverter"] = new LineToBarItemConverter(this);
            Resources["LineToGARepresentationConverter"] = new LineToGARepresentationConverter();
            InitializeComponent();
            CalculateAxisItems(AxisStep, AxisMax, AxisMin);

            UpdateChildItems();
        }

        protected virtual void OnUpdateItems()
        {
            EventHandler handler = UpdateItems;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Overriding OnPropertyChanged catches every dependency property change, including the
        /// inherited ActualWidth, without registering callbacks. A range or step change rebuilds
        /// and repositions everything. A width change only repositions. A GABaseLine change moves
        /// just the gestational-age line. The trigger is the graph's own width, but the scale used
        /// is axisItmes.ActualWidth.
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

        /// <summary>
        /// Order matters: the line and ticks are placed before UpdateItems, so bars reposition
        /// against the same width and range.
        /// </summary>
        private void UpdateChildItems()
        {
            GestationalAgeLine.UpdateLocation(axisItmes.ActualWidth, GABaseLine, AxisMax, AxisMin);
            foreach (var item in _axisItems)
            {
                item.UpdateLocation(axisItmes.ActualWidth, AxisMax, AxisMin);
            }
            OnUpdateItems();
        }

        /// <summary>
        /// Example: step 10, min 5, max 32 gives stepCount 2 and ticks 5, 15, 25. Max gets a tick
        /// only when max-min is a multiple of step. The list is cleared first, so a non-positive
        /// step, a negative min or max ≤ min leaves no ticks at all.
        /// </summary>
        private void CalculateAxisItems(int axisStep, int max, int min)
        {
            _axisItems.Clear();
            if (axisStep > 0 && min >= 0 && max > min)
            {
                var stepCount = (max - min) / axisStep;
                for (var i = 0; i <= stepCount; i++)
                {
                    _axisItems.Add(new ObBarAxisItemControl(min + axisStep * i));
                }
            }
        }

        #region Nested type: LineToBarItemConverter
        /// <summary>
        /// Each conversion creates a new ObBarItemControl tied to this graph. The new control
        /// subscribes to the graph's UpdateItems event.
        /// </summary>
        private class LineToBarItemConverter : IValueConverter
        {
            private readonly ObBarGraph _barGraph;

            public LineToBarItemConverter(ObBarGraph barGraph)
            {
                _barGraph = barGraph;
            }

            #region IValueConverter Members
            /// <summary>
            /// Anything other than a BarGraphLine yields UnsetValue.
            /// </summary>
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
            #endregion
        }

        #endregion
        #region Nested type: LineToGARepresentationConverter
        private class LineToGARepresentationConverter : IValueConverter
        {
            #region IValueConverter Members
            /// <summary>
            /// A MeanValue of zero or below gives an empty string for any parameter. "Mean" returns
            /// the first string from the week formatting of MeanValue. "Range" joins the formatted
            /// MinValue and MaxValue as "min-max". Other parameters yield UnsetValue.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var line = value as BarGraphLine;
                if (line != null)
                {
                    if (line.MeanValue <= 0) return String.Empty;
                    if (parameter.ToString() == "Mean")
                    {
                        string mean = UnitExtension.FormatedValue(Unit.week, (float)line.MeanValue, false)[0];
                        return mean;
                    }
                    else if (parameter.ToString() == "Range")
                    {
                        string min = UnitExtension.FormatedValue(Unit.week, (float)line.MinValue, false)[0];
                        string max = UnitExtension.FormatedValue(Unit.week, (float)line.MaxValue, false)[0];
                        return string.Format("{0}-{1}", min, max);
                    }
                }
                return DependencyProperty.UnsetValue;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
            #endregion
        }

        #endregion
    }
}
