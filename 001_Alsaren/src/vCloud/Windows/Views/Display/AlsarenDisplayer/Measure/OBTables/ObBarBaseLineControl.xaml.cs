/*
 * A vertical line marking a day value on a bar axis; it is shown and placed by a left margin only
 * when the inputs are usable.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
    /// <summary>
    ///     ObBarBaseLineControl.xaml 的交互逻辑
    /// </summary>
    public partial class ObBarBaseLineControl : UserControl
    {
        public ObBarBaseLineControl()
        {
            InitializeComponent();
        }

        public void UpdateLocation(double parentWidth, double ga, double axisMax, double axisMin)
        {
            var left = 0.0;
            // A value of zero or below, or a bad range, collapses the line instead of placing it.
            if (parentWidth > 0 && ga > 0 && axisMax > axisMin && axisMin >= 0)
            {
                this.Visibility = Visibility.Visible;
                // Centres the stroke on the value: 20 on a 10–30 axis across 400 pixels with a
                // 2-pixel stroke gives 200 − 1 = 199.
                left = (ga - axisMin) / (axisMax - axisMin) * parentWidth - Line.StrokeThickness / 2;
                if (double.IsNaN(left)) left = 0;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }

            Margin = new Thickness(left, 0, 0, 0);
        }
    }
}
