/*
 * A week label on a bar axis, placed horizontally in its parent by a left margin that maps its
 * week number onto the axis range.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
    /// <summary>
    ///     ObBarAxisItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ObBarAxisItemControl : UserControl
    {
        private readonly int _location;

        public ObBarAxisItemControl(int location)
        {
            _location = location;
            Width = 60;
            InitializeComponent();
            TitleText.Text = $"{location}w";
        }

        public void UpdateLocation(double parentWidth, double axisMax, double axisMin)
        {
            var left = 0.0;
            // Any missing size or bad range leaves the label at the left edge.
            if (parentWidth > 0 && ActualWidth > 0 && _location >= 0 && axisMin >= 0 && axisMax > axisMin)
            {
                // Centres the 60-wide label on its week: week 20 on a 10–30 axis in a 400-wide
                // parent gives 0.5 × 400 − 30 = 170.
                left = (_location - axisMin) / (axisMax - axisMin) * parentWidth - Width / 2;
                if (double.IsNaN(left)) left = 0;
            }

            Margin = new Thickness(left, 0, 0, 0);
        }
    }
}
