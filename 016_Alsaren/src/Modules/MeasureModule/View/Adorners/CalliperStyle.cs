/*
 * Bundles the pen, pixel size and Calliper shape for one marker, defaulting to a blue pen of
 * thickness 2, size 16 and the Cross shape.
 */
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class CalliperStyle
    {
        public Pen Pen { get; set; }
        public int Size { get; set; }
        public Calliper Calliper { get; set; }

        public CalliperStyle()
        {
            Pen = new Pen(Brushes.Blue, 2);
            Size = 16;
            Calliper = Callipers.Cross;
        }
    }
}
