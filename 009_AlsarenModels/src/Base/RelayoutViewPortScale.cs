/*
 * Mutable pair of horizontal and vertical scale factors, both zero until set.
 */
namespace Alsaren.Models.Base
{
    public class RelayoutViewPortScale
    {
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }

        public RelayoutViewPortScale()
        {
        }
    }
}
