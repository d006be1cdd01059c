/*
 * A vertical baseline marker that is placed at a gestational-age value on a linear axis and is
 * hidden when that value or the axis cannot be placed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public partial class ObBarBaseLineControl
    {
        public ObBarBaseLineControl()
        {
            InitializeComponent();
        }

        public void UpdateLocation(double parentWidth, double ga, double axisMax, double axisMin)
        {
            var left = 0.0;
            // If ga is 0 or less, the width is 0, or the range is empty or negative, the line is
            // hidden and its margin is reset to 0.
            if (parentWidth > 0 && ga > 0 && axisMax > axisMin && axisMin >= 0)
            {
                Visibility = Visibility.Visible;

                // Subtracts half the stroke so the line is centred on the value. Example: ga 25,
                // min 10, max 40, width 300, stroke 2 gives (15/30)*300 - 1 = 149.
                left = ((ga - axisMin)/(axisMax - axisMin))*parentWidth - Line.StrokeThickness/2;
                if (double.IsNaN(left))
                {
                    left = 0;
                }
            }
            else
            {
                Visibility = Visibility.Hidden;
            }

            Margin = new Thickness(left, 0, 0, 0);
        }
    }
}
