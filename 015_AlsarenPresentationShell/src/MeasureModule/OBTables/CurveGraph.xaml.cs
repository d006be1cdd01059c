/*
 * Code-behind for a curve chart view: a CanEdit flag and an inheritable, attachable legend margin
 * that other elements can read or set, plus a read-only handle on the ChartView element.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public partial class CurveGraph
    {
        /// <summary>
        /// Defaults to true, so the graph is editable unless a binding or setter turns it off.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register("CanEdit", typeof (bool), typeof (CurveGraph),
                                        new UIPropertyMetadata(true));

        /// <summary>
        /// Because the metadata sets Inherits, every descendant sees this value unless it sets its
        /// own; the default leaves 60 units at the bottom.
        /// </summary>
        public static readonly DependencyProperty ChartLegendMarginProperty =
            DependencyProperty.RegisterAttached("ChartLegendMargin", typeof (Thickness),
                                                typeof (CurveGraph),
                                                new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 60),
                                                                              FrameworkPropertyMetadataOptions.Inherits));

        public bool CanEdit
        {
            get { return (bool) GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }

        /// <summary>
        /// Exposes ChartView typed only as FrameworkElement, so callers get the element without its
        /// concrete chart type.
        /// </summary>
        public FrameworkElement Chart
        {
            get { return ChartView; }
        }

        public CurveGraph()
        {
            InitializeComponent();
        }

        public static Thickness GetChartLegendMargin(DependencyObject obj)
        {
            return (Thickness) obj.GetValue(ChartLegendMarginProperty);
        }

        public static void SetChartLegendMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ChartLegendMarginProperty, value);
        }
    }
}
