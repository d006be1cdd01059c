/*
 * Gives WPF points a sentinel empty value, (double.MinValue, double.MinValue), and an
 * exact-equality test against it.
 */
using System.Windows;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public static class PointExtension
    {
        public static bool IsEmpty(this Point point)
        {
            return point == Empty;
        }

        public static Point Empty { get; } = new Point(double.MinValue, double.MinValue);
    }
}
