/*
 * Value-type pair of up and down mark points for an M-line.
 */
using Alsaren.Infrastructure;

namespace Alsaren.DataTypes
{
    public struct AiVHMLineMeasureInfos
    {
        //测量辅助标记
        public DPoint UpPoint { get; set; }

        public DPoint DownPoint { get; set; }
    }
}
