/*
 * Draws velocity profile lines on a chart whose bounds are rounded to multiples of ten. While the
 * control is loaded, Velocities mirrors the data context's FlowVelocityProfile, and it is emptied
 * otherwise. Its factory wraps each ProfileLineVM in a LineContext with a cycled color and
 * recomputes the X and Y bounds over all lines. When the bounds move, new 11-tick axis arrays are
 * published and existing lines are rescaled, so every line shares one pixel mapping. The control
 * collapses when it has no lines, and two converters derive label margins from sizes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.View;
using Point = System.Windows.Point;

namespace Alsaren.Presentation.Shell.MeasureModule.Results
{
    /// <summary>
    /// Interaction logic for VelocityProfileCurve.xaml
    /// </summary>
    public partial class VelocityProfileCurve : UserControl
    {
        /// <summary>
        /// Line colors, picked in turn from the number of lines already held.
        /// </summary>
        private static Brush[] Foregrounds = new Brush[] { Brushes.White, Brushes.LawnGreen, Brushes.Yellow, Brushes.DarkCyan, Brushes.Orange };
        public static readonly DependencyProperty ShowHorizontalGridLineProperty = DependencyProperty.Register("ShowHorizontalGridLine", typeof(bool), typeof(VelocityProfileCurve),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowVerticalGridLineProperty = DependencyProperty.Register("ShowVerticalGridLine", typeof(bool), typeof(VelocityProfileCurve),
            new PropertyMetadata(true));

        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register("XAxis", typeof(double[]), typeof(VelocityProfileCurve));

        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register("YAxis", typeof(double[]), typeof(VelocityProfileCurve));

        public static readonly DependencyProperty GridLineBrushProperty = DependencyProperty.Register("GridLineBrush", typeof(Brush), typeof(VelocityProfileCurve),
            new UIPropertyMetadata(Brushes.LightBlue));

        /// <summary>
        /// Inherited attached sizes with defaults of 400 by 280, which child elements can read
        /// through GetCanvasWidth and GetCanvasHeight.
        /// </summary>
        public static readonly DependencyProperty CanvasWidthProperty = DependencyProperty.RegisterAttached("CanvasWidth", typeof(double), typeof(VelocityProfileCurve),
            new FrameworkPropertyMetadata(400d, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty CanvasHeightProperty = DependencyProperty.RegisterAttached("CanvasHeight", typeof(double), typeof(VelocityProfileCurve),
            new FrameworkPropertyMetadata(280d, FrameworkPropertyMetadataOptions.Inherits));

        public Brush GridLineBrush
        {
            get
            {
                return (Brush)GetValue(GridLineBrushProperty);
            }
            set
            {
                SetValue(GridLineBrushProperty, value);
            }
        }

        public bool ShowHorizontalGridLine
        {
            get { return (bool)GetValue(ShowHorizontalGridLineProperty); }
            set { SetValue(ShowHorizontalGridLineProperty, value); }
        }

        public bool ShowVerticalGridLine
        {
            get { return (bool)GetValue(ShowVerticalGridLineProperty); }
            set { SetValue(ShowVerticalGridLineProperty, value); }
        }

        public double[] XAxis
        {
            get { return (double[])GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        public double[] YAxis
        {
            get { return (double[])GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        /// <summary>
        /// Current rounded chart bounds. They are set only in CreateLineContextFromLineVm, which
        /// compares against them to decide whether to rebuild the axes.
        /// </summary>
        public int XMax { get; private set; }

        public int YMax { get; private set; }

        public int YMin { get; private set; }

        public ObservableViewModelCollection<LineContext, ProfileLineVM> Velocities { get; private set; }

        public VelocityProfileCurve()
        {
            // Added before InitializeComponent so the XAML finds the converters by key while it is
            // being built.
            Resources["HeightToMarginConverter"] = new HeightToMarginConverter();
            Resources["WidthToMarginConverter"] = new WidthToMarginConverter();

            InitializeComponent();

            // Starts over an empty source; UpdateVelocities later points it at the view model's
            // profile or clears it.
            Velocities = new ObservableViewModelCollection<LineContext, ProfileLineVM>(new ReadOnlyObservableCollection<ProfileLineVM>(new ObservableCollection<ProfileLineVM>()),
                CreateLineContextFromLineVm);

            Loaded += UpdateVelocities;
            // Unloaded uses the same handler because IsLoaded is false by then, so the lines are
            // detached from the view model.
            Unloaded += UpdateVelocities;
            DataContextChanged += OnDataContextChanged;
            ((INotifyPropertyChanged)Velocities).PropertyChanged += OnPropertyChanged;
        }

        public static double GetCanvasWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(CanvasWidthProperty);
        }

        public static void SetCanvasWidth(DependencyObject obj, double value)
        {
            obj.SetValue(CanvasWidthProperty, value);
        }

        public static double GetCanvasHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(CanvasHeightProperty);
        }

        public static void SetCanvasHeight(DependencyObject obj, double value)
        {
            obj.SetValue(CanvasHeightProperty, value);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Count")
            {
                // With no lines the whole control collapses, so an empty chart takes no space.
                Visibility = Velocities.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null arguments are enough, since UpdateVelocities ignores its sender and event data.
            UpdateVelocities(null, null);
        }

        private void UpdateVelocities(object sender, EventArgs e)
        {
            ResultsControlVM vm = DataContext as ResultsControlVM;
            // A source is bound only when the control is loaded and has a ResultsControlVM; every
            // other case resets the source to null.
            if (IsLoaded && vm != null)
            {
                Velocities.ResetSource(vm.FlowVelocityProfile);
            }
            else
            {
                Velocities.ResetSource(null);
            }
        }

        private LineContext CreateLineContextFromLineVm(ProfileLineVM line)
        {
            // With five colors, a collection already holding 6 contexts gives index 6 mod 5 = 1,
            // which is LawnGreen.
            var retVal = new LineContext(line, Foregrounds[Velocities.Count % Foregrounds.Length]);

            int maxLenOfLines = line.Velocities.Length;
            // Starts at the opposite extremes so the first velocity seen replaces both.
            double max = Double.MinValue;
            double min = Double.MaxValue;
            foreach (var v in line.Velocities)
            {
                max = Math.Max(v, max);
                min = Math.Min(v, min);
            }
            // The bounds cover the new line plus every line already held, so all lines share one
            // scale.
            foreach (var context in Velocities)
            {
                maxLenOfLines = Math.Max(maxLenOfLines, context.Line.Velocities.Length);

                foreach (var v in context.Line.Velocities)
                {
                    max = Math.Max(v, max);
                    min = Math.Min(v, min);
                }
            }

            // For example, a longest line of 47 samples gives xMax 50, and velocities from -12.5
            // to 83 give yMin -20 and yMax 90.
            int xMax = GetAppropriateNumber(maxLenOfLines, true);
            int yMax = GetAppropriateNumber(max, true);
            int yMin = GetAppropriateNumber(min, false);

            // Flat data, such as all velocities equal to 20, rounds to 20 for both bounds.
            // Widening to 15..25 keeps the vertical scale nonzero, and UpdateScale divides by that
            // scale.
            if (yMax == yMin)
            {
                yMax += 5;
                yMin -= 5;
            }

            // The scale is data units per pixel: xMax 50 over a 400-wide render area gives 0.125
            // samples per pixel.
            var scale = new Point(xMax / RenderArea.Width, (yMax - yMin) / RenderArea.Height);

            // The axes and existing lines are rebuilt only when a bound moves.
            if (XMax != xMax || YMax != yMax || YMin != yMin)
            {
                XMax = xMax;
                YMax = yMax;
                YMin = yMin;
                double[] xAxis = new double[11];
                double[] yAxis = new double[11];
                for (int i = 0; i < 11; ++i)
                {
                    // Eleven evenly spaced ticks: with xMax 50 the X labels run 0, 5, ..., 50, and
                    // the Y labels run from yMax down to yMin, for example 90, 79, ..., -20.
                    xAxis[i] = i * xMax / 10.0;
                    yAxis[i] = yMax - i * (yMax - yMin) / 10.0;
                }
                XAxis = xAxis;
                YAxis = yAxis;

                foreach (var context in Velocities)
                {
                    // Existing lines are recomputed against the new bounds; the new line is scaled
                    // separately below.
                    context.UpdateScale(scale, yMin, RenderArea.Height);
                }
            }

            retVal.UpdateScale(scale, yMin, RenderArea.Height);

            return retVal;
        }

        /// <summary>
        /// Rounds to a multiple of ten, up or down. For example, 23 gives 30 or 20, and -3 gives 0
        /// rounded up or -10 rounded down.
        /// </summary>
        private static int GetAppropriateNumber(double original, Boolean toUpper)
        {
            if (toUpper)
            {
                return (int)Math.Ceiling(original / 10) * 10;
            }
            else
                return (int)Math.Floor(original / 10) * 10;
        }

        /// <summary>
        /// Wraps one profile line with its color and the pixel points drawn for it, and raises
        /// change notification when the points are replaced.
        /// </summary>
        public class LineContext : NotificationObject
        {
            private Point _scale;

            public ProfileLineVM Line { get; private set; }

            public Brush Foreground { get; private set; }

            public PointCollection Points { get; private set; }

            public LineContext(ProfileLineVM line, Brush foreground)
            {
                this.Line = line;
                this.Foreground = foreground;
            }

            public void UpdateScale(Point scale, int yMin, double height)
            {
                // Points are rebuilt only when the scale differs from the last one applied.
                if (_scale != scale)
                {
                    _scale = scale;
                    Points = new PointCollection(Line.Velocities.Length);
                    for (int i = 0; i < Line.Velocities.Length; ++i)
                    {
                        // Sample i goes to x = i / scale.X. Its value is shifted by yMin, divided
                        // by scale.Y and flipped, so yMin sits at the bottom edge. With height
                        // 280, yMin -20 and scale.Y 0.5, a velocity of 50 lands at y = 280 - 140 =
                        // 140.
                        Points.Add(new Point(i / _scale.X, height - (Line.Velocities[i] - yMin) / _scale.Y));
                    }
                    // A new collection replaces the old one, so bindings must be told that Points
                    // changed.
                    RaisePropertyChanged(() => Points);
                }
            }
        }

        /// <summary>
        /// Parameter -1 gives a top margin of minus half the height. Any other parameter sets the
        /// left margin to that value and the bottom margin to 15 - height/10, so a height of 280
        /// gives -13.
        /// </summary>
        private class HeightToMarginConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double height = (double)value;
                int position = System.Convert.ToInt32(parameter);
                if (position == -1)
                {
                    return new Thickness(0.0, -height / 2, 0.0, 0.0);
                }
                else
                    return new Thickness(position, 0.0, 0.0, -height / 10 + 15);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion
        }

        /// <summary>
        /// Parameter -1 gives a left margin of minus half the width. Otherwise the margin is left
        /// 18, right -width/10 and bottom equal to the parameter, so width 400 with parameter 30
        /// gives (18, 0, -40, 30).
        /// </summary>
        private class WidthToMarginConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double width = (double)value;
                int position = System.Convert.ToInt32(parameter);
                if (position == -1)
                {
                    return new Thickness(-width / 2, 0.0, 0.0, 0.0);
                }
                else
                    return new Thickness(18, 0.0, -width / 10, position);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion
        }
    }
}
