/*
 * A fixed-width axis label that shows a whole-number location followed by "w" and centres itself
 * over that value on a linear axis by setting its left margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public partial class ObBarAxisItemControl
    {
        private readonly int _location;

        public ObBarAxisItemControl(int location)
        {
            _location = location;

            Width = 60;
            
            InitializeComponent();
            // Example: location 20 gives the label "20w".
            TitleText.Text = string.Format("{0}{1}", location, "w");
        }

        public void UpdateLocation(double parentWidth, double axisMax, double axisMin)
        {
            var left = 0.0;
            // The margin stays 0 until the control has a width and the axis range is usable.
            if (parentWidth > 0 && Width > 0 && _location >= 0 && axisMin >= 0 && axisMax > axisMin)
            {
                // Maps the location linearly onto the parent width, then subtracts half of its own
                // width to centre itself. Example: location 20, min 10, max 40, width 300 gives
                // (10/30)*300 - 30 = 70.
                left = ((_location - axisMin)/(axisMax - axisMin))*parentWidth - Width/2;
                if (double.IsNaN(left))
                {
                    left = 0;
                }
            }
            Margin = new Thickness(left, 0, 0, 0);
        }
    }
}
