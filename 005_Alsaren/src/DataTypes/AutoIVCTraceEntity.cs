/*
 * Mutable working state for an auto-IVC trace: points, current frame index, baseline, start and
 * end points, score, respiratory cycles and the best cycle's index. The constructor sets each
 * member except BestCycleIndex to an empty or zero value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.DataTypes
{
    public class AutoIVCTraceEntity
    {
        public AutoIVCTraceEntity()
        {
            TracePoints = new List<DPoint>().AsEnumerable();
            CurrentFrameIndex = 0;
            BaseLine = 0;
            StartPoint = new DPoint();
            EndPoint = new DPoint();
            Score = 0f;
            Cycleses = new List<RespiratoryCycles>();
        }

        public IEnumerable<DPoint> TracePoints { get; set; }

        public int CurrentFrameIndex { get; set; }

        public double BaseLine { get; set; }

        public DPoint StartPoint { get; set; }

        public DPoint EndPoint { get; set; }

        public float Score { get; set; }

        public List<RespiratoryCycles> Cycleses { get; set; }

        public int BestCycleIndex { get; set; }
    }
}
