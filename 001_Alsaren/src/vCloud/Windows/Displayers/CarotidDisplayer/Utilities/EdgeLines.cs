using System.Collections.Generic;
using System.Drawing;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    /// <summary>
    /// 上下边缘线
    /// </summary>
    public struct EdgeLines
    {
        /// <summary>
        /// 上边缘线的点
        /// </summary>
        public List<Point> UpperLinePoints;

        /// <summary>
        /// 下边缘线的点
        /// </summary>
        public List<Point> LowerLinePoints;
    }
}
