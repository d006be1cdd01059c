/*
 * One bar of ObBarGraph spanning a BarGraphLine from MinValue to MaxValue, with CrossMark placed
 * at MeanValue. It sets its left margin and width from the parent's axisItmes width and axis
 * range. This happens once on construction and again on every UpdateItems event from the parent,
 * and the subscription is removed on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.View.OBGraphs;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    /// <summary>
    /// Interaction logic for ObBarItemControl.xaml
    /// </summary>
    public partial class ObBarItemControl
    {
        private readonly ObBarGraph _parent;
        private readonly BarGraphLine _source;

        public ObBarItemControl(ObBarGraph parent, BarGraphLine source)
        {
            _parent = parent;
            _source = source;
            InitializeComponent();
            UpdateLocation(_parent.axisItmes.ActualWidth, _parent.AxisMax, _parent.AxisMin);
            // The graph holds this control through the event handler until Unloaded removes it.
            parent.UpdateItems += ParentOnUpdateItems;
            Unloaded += OnUnloaded;

        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _parent.UpdateItems -= ParentOnUpdateItems;
        }

        private void ParentOnUpdateItems(object sender, System.EventArgs e)
        {
            UpdateLocation(_parent.axisItmes.ActualWidth, _parent.AxisMax, _parent.AxisMin);           
        }

        /// <summary>
        /// Example: width 450 on a 0–45 axis with min 10, mean 20, max 30 gives left = 10/45*450 =
        /// 100 and width = 20/45*450 = 200. crossLeft is (20-10)/45*450 = 100 minus half the mark's
        /// width. It is measured from the bar's own left edge, not the axis origin.
        /// </summary>
        private void UpdateLocation(double parentWidth, double axisMax, double axisMin)
        {
            double left = 0;
            double crossLeft = 0;
            double width = 0;
            // A zero width, an invalid axis or a mean of zero or below collapses the bar. In that
            // case the margins and width fall back to 0.
            if (parentWidth > 0 && axisMax > axisMin && axisMin >= 0 && _source.MeanValue > 0)
            {
                Visibility = Visibility.Visible;
                left = (_source.MinValue - axisMin) / (axisMax - axisMin) * parentWidth;
                if (double.IsNaN(left))
                {
                    left = 0;
                }
                // CrossMark.Width is NaN while it is left at Auto, which would make crossLeft NaN.
                // The check below resets it to 0.
                crossLeft = (_source.MeanValue - _source.MinValue) / (axisMax - axisMin) * parentWidth - CrossMark.Width / 2;
                if (double.IsNaN(crossLeft))
                {
                    crossLeft = 0;
                }
                width = (_source.MaxValue - _source.MinValue) / (axisMax - axisMin) * parentWidth;
                if (double.IsNaN(width))
                {
                    width = 0;
                }
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
            Margin = new Thickness(left, 0, 0, 0);
            Width = width;
            CrossMark.Margin = new Thickness(crossLeft, 0, 0, 0);
        }
    }
}
