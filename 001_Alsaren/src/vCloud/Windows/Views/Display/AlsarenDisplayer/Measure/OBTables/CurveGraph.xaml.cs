/*
 * A user control that hosts a chart defined in its XAML, with a CanEdit switch and an inheritable
 * legend margin that descendants can read.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
    /// <summary>
    /// Interaction logic for CurveGraph.xaml
    /// </summary>
    public partial class CurveGraph : UserControl
    {
        /// <summary>
        /// CanEdit defaults to true, so the graph is editable unless a binding or setter turns it
        /// off.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register(nameof(CanEdit), typeof(bool), typeof(CurveGraph), new UIPropertyMetadata(true));

        public bool CanEdit
        {
            get => (bool)GetValue(CanEditProperty);
            set => SetValue(CanEditProperty, value);
        }

        /// <summary>
        /// Exposes the named chart element from the XAML so outside code can reach it without
        /// knowing the control's internal layout.
        /// </summary>
        public FrameworkElement Chart => ChartView;

        /// <summary>
        /// Attached and marked Inherits, so a value set on any ancestor flows down to the chart's
        /// elements; the default leaves a 60-pixel bottom margin.
        /// </summary>
        public static readonly DependencyProperty ChartLegendMarginProperty =
            DependencyProperty.RegisterAttached("ChartLegendMargin", typeof(Thickness), typeof(CurveGraph),
                new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 60), FrameworkPropertyMetadataOptions.Inherits));

        public static Thickness GetChartLegendMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(ChartLegendMarginProperty);
        }

        public static void SetChartLegendMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ChartLegendMarginProperty, value);
        }

        public CurveGraph()
        {
            InitializeComponent();
        }
    }
}
