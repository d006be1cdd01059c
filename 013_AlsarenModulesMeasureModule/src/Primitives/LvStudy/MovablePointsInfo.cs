/*
 * Holds three integer positions, Index, Start and End. The parameterless constructor sets each to
 * -1, and only this assembly can change them afterwards.
 */
namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class MovablePointsInfo
    {
        public MovablePointsInfo()
        {
            Index = -1;
            Start = -1;
            End = -1;
        }

        public MovablePointsInfo(int index, int start, int end)
        {
            Index = index;
            Start = start;
            End = end;
        }

        public int Index { get; internal set; }

        public int Start { get; internal set; }

        public int End { get; internal set; }
    }
}
