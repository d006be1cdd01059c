/*
 * Holds a Doppler spectrum trace as max and mean point lines, plus the cardiac cycles cut from
 * them, and lets the shown span be narrowed. Update rebuilds everything from raw lists: sorted
 * systole start and peak sample indices are paired into cycles inside each valid index region, and
 * the cycle points are read from the max line. GetValidRegion picks an X span covering the last
 * AvgHeartCycle cycles of one region. UpdateTraceRegion trims lines and cycles to a given X span,
 * reading from a copy made by Clone. The constructor can apply the same trimming to its inputs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;
using static System.Math;
using Alsaren.Models.Base.Utilities;
using Alsaren.Utilities;

namespace Alsaren.Models.Base.Functions
{
    public class DopplerTraceGeometry : IDopplerTraceGeometry
    {
        /// <summary>
        /// Trace points in sample order; the cycle indices in Update refer to positions in this
        /// list.
        /// </summary>
        private readonly NotificationList<DPoint> _maxTraceLine = new NotificationList<DPoint>();
        private readonly NotificationList<DPoint> _meanTraceLine = new NotificationList<DPoint>();
        private readonly NotificationList<CardiacCycle> _cardiacCycles = new NotificationList<CardiacCycle>();

        public IReadableList<DPoint> MaxTraceLine
        {
            get
            {
                return _maxTraceLine;
            }
        }

        public IReadableList<DPoint> MeanTraceLine
        {
            get
            {
                return _meanTraceLine;
            }
        }

        public IReadableList<CardiacCycle> CardiacCycles
        {
            get
            {
                return _cardiacCycles;
            }
        }

        /// <summary>
        /// Number of trailing cycles that the constructor's showValideCycleOnly path and
        /// GetValidRegion use to build the shown window. UpdateTraceRegion overwrites it with the
        /// count of cycles it keeps.
        /// </summary>
        public int AvgHeartCycle { get; set; }

        public ASEType TraceType { get; set; }

        public DopplerTraceGeometry()
        {
            TraceType = ASEType.Off;
        }

        /// <summary>
        /// Cycles are added before any trace point, because the trimming window is computed from
        /// them.
        /// </summary>
        public DopplerTraceGeometry(
              ASEType traceType = ASEType.Off,
              int avgHeartCycle = 0,
              IEnumerable<DPoint> maxTraceLine = null,
              IEnumerable<DPoint> meanTraceLine = null,
              IEnumerable<CardiacCycle> systoleCycles = null,
              bool showValideCycleOnly = false) : this()
        {
            TraceType = traceType;
            AvgHeartCycle = avgHeartCycle;

            if (systoleCycles != null)
            {
                _cardiacCycles.AddRange(systoleCycles);
            }

            // Example: with 5 cycles and AvgHeartCycle 3, the window runs from cycle 2's
            // SystoleStart to cycle 4's DiastoleEnd. All cycles are kept; only trace points
            // outside the window are dropped. If the condition fails, both lines are copied whole.
            if (showValideCycleOnly && _cardiacCycles.Count >= AvgHeartCycle && AvgHeartCycle > 0)
            {
                DPoint start = _cardiacCycles[_cardiacCycles.Count - AvgHeartCycle].SystoleStart;
                DPoint end = _cardiacCycles[_cardiacCycles.Count - 1].DiastoleEnd;
                // Min and Max keep the window well formed even if the end lies left of the start.
                double startX = Min(start.X, end.X);
                double endX = Max(start.X, end.X);

                if (maxTraceLine != null)
                {
                    foreach (DPoint point in maxTraceLine)
                    {
                        // Both bounds are inclusive, within the tolerance of AlmostNotLessThan and
                        // AlmostNotGreaterThan.
                        if (point.X.AlmostNotLessThan(startX) && point.X.AlmostNotGreaterThan(endX))
                        {
                            _maxTraceLine.Add(point);
                        }
                    }
                }

                if (meanTraceLine != null)
                {
                    foreach (DPoint point in meanTraceLine)
                    {
                        if (point.X.AlmostNotLessThan(startX) && point.X.AlmostNotGreaterThan(endX))
                        {
                            _meanTraceLine.Add(point);
                        }
                    }
                }
            }
            else
            {
                if (maxTraceLine != null)
                {
                    _maxTraceLine.AddRange(maxTraceLine);
                }

                if (meanTraceLine != null)
                {
                    _meanTraceLine.AddRange(meanTraceLine);
                }
            }
        }

        public void Reset()
        {
            _maxTraceLine.Clear();
            _meanTraceLine.Clear();
            _cardiacCycles.Clear();
        }

        public void Update(List<DPoint> maxTraceLine, List<DPoint> meanTraceLine, List<int> systoleStartsIndex, List<int> systolePeaksIndex, List<Tuple<int, int>> validRegions)
        {
            // Every call starts from empty lines and cycles, so nothing from a previous update
            // survives, even when the new inputs are null.
            Reset();

            if (maxTraceLine != null)
            {
                _maxTraceLine.AddRange(maxTraceLine);
            }

            if (meanTraceLine != null)
            {
                _meanTraceLine.AddRange(meanTraceLine);
            }

            // 有效测量周期 index 集合的集合
            if (systoleStartsIndex != null && systoleStartsIndex.Count > 1 &&
               systolePeaksIndex != null && systolePeaksIndex.Count >= systoleStartsIndex.Count
               && validRegions.Count >= 1)
            {
                // Cycles are built only with at least two starts, at least as many peaks as
                // starts, and at least one valid region. The three lists are sorted in place, so
                // the caller's lists come back reordered.
                systoleStartsIndex.Sort();
                systolePeaksIndex.Sort();
                validRegions.Sort((x, y) => x.Item1.CompareTo(y.Item1));
                // Each region scans every start pair on its own, so a cycle lying inside two
                // overlapping regions is added once for each, with different RegionIds.
                for (int i = 0; i < validRegions.Count; i++)
                {
                    int regionStart = validRegions[i].Item1;
                    int regionEnd = validRegions[i].Item2;
                    // Reset for each region, so cycles are numbered from 0 within each region
                    // pass.
                    int curSaveCycleIndex = 0;
                    // Count - 1的原因是：显示周期的最后时刻为最后一个index-1,因为最后一个下标的Index没有下一个从而计算不到单独周期的EndTime
                    for (int j = 0; j < systoleStartsIndex.Count - 1; j++)
                    {
                        int systoleStartIndex = systoleStartsIndex[j];
                        // A cycle runs from one systole start to the next. The last start
                        // therefore only closes the previous cycle, and n starts give at most n -
                        // 1 cycles.
                        int diastoleEndIndex = systoleStartsIndex[j + 1];
                        int systolePeakIndex = -1;
                        for (int index = 0; index < systolePeaksIndex.Count; index++)
                        {
                            int curMiNotePosEntryIndex = systolePeaksIndex[index];
                            // The first sorted peak strictly between the two starts is taken. If
                            // none lies there, the index stays -1 and TryParseSystoleCycle rejects
                            // the pair.
                            if (curMiNotePosEntryIndex > systoleStartIndex &&
                                        curMiNotePosEntryIndex < diastoleEndIndex)
                            {
                                systolePeakIndex = curMiNotePosEntryIndex;
                                break;
                            }
                        }
                        // 如果该区间是有效区域
                        if (TryParseSystoleCycle(
                            _maxTraceLine,
                            systoleStartIndex,
                            diastoleEndIndex,
                            systolePeakIndex,
                            ref curSaveCycleIndex,
                            out CardiacCycle cycle) && IsIndexInValidRegion(systoleStartIndex, regionStart, regionEnd) &&
                        IsIndexInValidRegion(diastoleEndIndex, regionStart, regionEnd) &&
                        IsIndexInValidRegion(systolePeakIndex, regionStart, regionEnd)
                            )
                        {
                            // TryParseSystoleCycle runs before the region checks, so it advances
                            // the counter for every parseable pair, including pairs later rejected
                            // for lying outside the region. Example: starts 10, 40, 70, peaks 20,
                            // 55, region 0 to 50. The pair 10 to 40 gets Index 0 and is added; 40
                            // to 70 gets Index 1 but is dropped because 70 > 50. RegionId is the
                            // region's position in the sorted validRegions.
                            cycle.RegionId = i;
                            _cardiacCycles.Add(cycle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a cycle from three positions in traceLine and gives it the next value of
        /// cycleIndex. It returns false, leaving the counter alone, if the line is empty or any
        /// index falls outside it.
        /// </summary>
        private static bool TryParseSystoleCycle(
            NotificationList<DPoint> traceLine,
            int systoleStartIndex,
            int diastoleEndIndex,
            int systolePeakIndex,
            ref int cycleIndex,
            out CardiacCycle cardiacCycle)
        {
            cardiacCycle = default(CardiacCycle);

            if (traceLine.Count > 0)
            {
                if (IsValidIndex(systoleStartIndex, traceLine.Count) &&
                    IsValidIndex(diastoleEndIndex, traceLine.Count) &&
                    IsValidIndex(systolePeakIndex, traceLine.Count))
                {
                    DPoint mdPoint = new DPoint(double.MaxValue, double.MaxValue);
                    // Only the indices from the peak to the cycle's own end are searched.
                    int minIndex = FindMdPointIndex(systolePeakIndex, traceLine.Take(diastoleEndIndex + 1).ToList());
                    // The search sees the points up to and including the cycle's end, and
                    // FindMdPointIndex starts at the peak. The MD point therefore lies between the
                    // peak and the diastole end.
                    if (minIndex >= 0)
                    {
                        mdPoint = traceLine[minIndex];
                    }

                    // cycleIndex++ gives this cycle the current value, then advances the caller's
                    // counter through the ref.
                    cardiacCycle = new CardiacCycle(
                        traceLine[systoleStartIndex],
                        traceLine[diastoleEndIndex],
                        traceLine[systolePeakIndex],
                        mdPoint,
                        cycleIndex++);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 求一个周期中的速度绝对值的最大坐标
        /// </summary>
        public static int FindMdPointIndex(int peakSystolicIndex, IList<DPoint> validPoints)
        {
            // Returns the index, from peakSystolicIndex onward, whose Y is farthest from the
            // peak's Y, or the peak index itself if no later point differs. Example: peak Y 80 and
            // later Ys 60, 10, 30 give differences 20, 70, 50, so the point with Y 10 is returned.
            // The strict > keeps the earliest of equal differences. peakSystolicIndex must be a
            // valid index into validPoints.
            int result = peakSystolicIndex;

            double y0 = validPoints[peakSystolicIndex].Y;
            double maxDiff = 0.0;

            for (int i = peakSystolicIndex; i < validPoints.Count; ++i)
            {
                double diff = Abs(y0 - validPoints[i].Y);
                if (diff > maxDiff)
                {
                    maxDiff = diff;
                    result = i;
                }
            }

            return result;
        }

        private static bool IsValidIndex(int index, int listCount)
        {
            return index >= 0 && index < listCount;
        }

        private static bool IsIndexInValidRegion(int index, int startIndex, int endIndex)
        {
            // Inclusive at both ends.
            return index >= startIndex && index <= endIndex;
        }

        /// <summary>
        /// 通过拖动起始和结束箭头之后获取定心周期
        /// </summary>
        /// <param name="startPoint">起始箭头X坐标</param>
        /// <param name="endPoint">结束箭头X坐标</param>
        public void UpdateTraceRegion(DPoint startPoint, DPoint endPoint)
        {
            // 原始数据备份,由于需要重新解析有效测量周期(需要EndPoint-StartPoint>0)
            DopplerTraceGeometry backUpTraceInfo = Clone();
            // The copy is taken before anything is cleared, so the filtering below reads the
            // original lines and cycles. Cycles are cleared even when the span is rejected; in
            // that case both lines stay as they were.
            _cardiacCycles.Clear();

            // This is the same sentinel that GetValidRegion outputs when no region qualifies, so
            // its result can be passed here directly.
            DPoint invalidPoint = new DPoint(double.MinValue, double.MinValue);
            if (startPoint != invalidPoint && endPoint != invalidPoint &&
                Abs(startPoint.X - endPoint.X) >= 0 && backUpTraceInfo != null)
            {
                // Clears the lines as well, since they are refilled from the copy. Points removed
                // by one call are not restored by a later call with a wider span, because the copy
                // is taken from the current lines.
                Reset();
                double startX = Min(startPoint.X, endPoint.X);
                double endX = Max(startPoint.X, endPoint.X);

                foreach (DPoint point in backUpTraceInfo.MaxTraceLine)
                {
                    if (point.X.AlmostNotLessThan(startX) && point.X.AlmostNotGreaterThan(endX))
                    {
                        _maxTraceLine.Add(point);
                    }
                }

                foreach (DPoint point in backUpTraceInfo.MeanTraceLine)
                {
                    if (point.X.AlmostNotLessThan(startX) && point.X.AlmostNotGreaterThan(endX))
                    {
                        _meanTraceLine.Add(point);
                    }
                }

                foreach (CardiacCycle cycle in backUpTraceInfo.CardiacCycles)
                {
                    // A cycle is kept only if it lies wholly inside the span; one that straddles
                    // either edge is dropped. Trace points, by contrast, are kept point by point.
                    if (cycle.SystoleStart.X.AlmostNotLessThan(startX) && cycle.DiastoleEnd.X.AlmostNotGreaterThan(endX))
                    {
                        _cardiacCycles.Add(cycle);
                    }
                }

                // Example: a span covering three whole cycles sets AvgHeartCycle to 3.
                AvgHeartCycle = _cardiacCycles.Count;
            }
        }

        /// <summary>
        /// Finds the X span of the last avgHeartCycle cycles in the highest-numbered region that
        /// has that many. Both outputs stay at the double.MinValue sentinel otherwise.
        /// </summary>
        public void GetValidRegion(int avgHeartCycle, out DPoint startPoint, out DPoint endPoint)
        {
            DPoint defaultPoint = new DPoint(double.MinValue, double.MinValue);
            startPoint = defaultPoint;
            endPoint = defaultPoint;
            // This first check counts cycles across all regions. Each region is checked again
            // below, because only cycles from a single region are combined.
            if (CardiacCycles.Count >= avgHeartCycle && avgHeartCycle > 0)
            {
                // Grouping keeps each region's cycles in list order, and Update adds them in
                // ascending start order.
                Dictionary<int, List<CardiacCycle>> regionToCardiacCyclesDic = new Dictionary<int, List<CardiacCycle>>();
                List<int> regionIds = new List<int>();
                foreach (CardiacCycle cardiacCycle in CardiacCycles)
                {
                    int currentRegionId = cardiacCycle.RegionId;
                    if (!regionToCardiacCyclesDic.ContainsKey(currentRegionId))
                    {
                        regionIds.Add(currentRegionId);
                        regionToCardiacCyclesDic.Add(currentRegionId, new List<CardiacCycle>());
                    }
                    regionToCardiacCyclesDic[currentRegionId].Add(cardiacCycle);
                }
                // Example: region 0 with 4 cycles, region 1 with 2, and avgHeartCycle 3. Region 1
                // is skipped, and region 0 gives cycle 1's SystoleStart and cycle 3's DiastoleEnd.
                regionIds = regionIds.OrderByDescending(x => x).ToList();
                foreach (var item in regionIds)
                {
                    List<CardiacCycle> cardiacCycles = regionToCardiacCyclesDic[item];
                    if (cardiacCycles.Count >= avgHeartCycle && avgHeartCycle > 0)
                    {
                        startPoint = cardiacCycles[cardiacCycles.Count - avgHeartCycle].SystoleStart;
                        endPoint = cardiacCycles[cardiacCycles.Count - 1].DiastoleEnd;
                        break;
                    }
                }
            }
        }

        // UpdateTraceRegion方法中Reset前使用此方法，为了不修改原数据进行复制
        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:Elements must appear in the correct order", Justification = "Reviewed. Suppression is OK here.")]
        private DopplerTraceGeometry Clone()
        {
            // Copies the scalars and every line and cycle element into fresh lists, so clearing
            // this instance leaves the copy intact.
            DopplerTraceGeometry dopplerTraceInfo = new DopplerTraceGeometry
            {
                AvgHeartCycle = AvgHeartCycle,
                TraceType = TraceType
            };

            foreach (DPoint point in MaxTraceLine)
            {
                dopplerTraceInfo._maxTraceLine.Add(point);
            }

            foreach (DPoint point in MeanTraceLine)
            {
                dopplerTraceInfo._meanTraceLine.Add(point);
            }

            foreach (CardiacCycle cardicCycle in CardiacCycles)
            {
                dopplerTraceInfo._cardiacCycles.Add(cardicCycle);
            }

            return dopplerTraceInfo;
        }
    }
}
