/*
 * Holds the upper and lower IVC measurement mark points as an immutable pair; the constructor
 * stores both as given, without checking that they differ or are ordered.
 */
namespace Alsaren.DataTypes
{
    /// <summary>
    /// IVC测量辅助标记
    /// </summary>
    public class AiIVCMeasureMarks
    {
        public AiIVCMeasureMarks(DPoint upSidePoint, DPoint downSidePoint)
        {
            UpSidePoint = upSidePoint;
            DownSidePoint = downSidePoint;
        }

        /// <summary>
        /// 取样线及IVC上界测量标记坐标
        /// </summary>
        public DPoint UpSidePoint { get; }

        /// <summary>
        /// IVC下界测量标记坐标
        /// </summary>
        public DPoint DownSidePoint { get; }
    }
}
