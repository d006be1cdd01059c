/*
 * Cleans up vertically sampled boundary lines, given as point lists matched index by index. Each
 * rewrite keeps a point's X and changes only its Y. The single-line passes wrap a list in a
 * SmoothResult and run three passes in a fixed order. Those passes find a run of one, two or three
 * points whose Y lies more than 2 from the mean of the bracketing points, move the run onto that
 * mean, and add the number of rewrites to InvalidNumber. The wall variants also clamp that mean
 * against the opposite line at the same index. The two-line passes instead compare the gap between
 * an upper and a lower list, flatten runs of one to six points where the gap exceeds twice the gap
 * at both brackets, and rebuild the chosen list in place from the longest run length down to one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    /// <summary>
    /// 平滑处理
    /// </summary>
    public class PointsSmooth
    {
        /// <summary>
        /// Lower-wall entry point: builds a SmoothResult from the input and runs the three
        /// lower-wall passes on it, each clamped against upPointsList, which is indexed with the
        /// same positions as pointList.
        /// </summary>
        public static SmoothResult SmoothLineLowerWall(IReadOnlyList<Point> pointList, List<Point> upPointsList)
        {
            var smoothResult = new SmoothResult(pointList);
            // Lists of three or fewer points return untouched. Pass 1 reads indices 1 and 2, and
            // passes 2 and 3 need at least one bracketed pair or triple to do anything.
            if (smoothResult.Points.Count <= 3) return smoothResult; //边界点不超过3个 不处理
            // The order matters: each pass starts from smoothResult.Points as it stands after the
            // previous pass's ResetPoints call. Single-point outliers are handled first, then
            // pairs, then triples.
            SmoothLineLowerWall1(smoothResult, upPointsList);
            SmoothLineLowerWall2(smoothResult, upPointsList);
            SmoothLineLowerWall3(smoothResult, upPointsList);
            return smoothResult;
        }
        

        /// <summary>
        /// Moves any single point whose Y is more than 2 away from the mean of its two neighbours
        /// onto that mean, raised to the upper line's Y at the same index when that is larger. The
        /// last point is never examined.
        /// </summary>
        private static void SmoothLineLowerWall1(FilterPointResult smoothResult, List<Point> upPointsList)
        {
            try
            {
                var pointList = smoothResult.Points;
                // Every test reads from the unmodified pointList and every write goes to this
                // copy. A point is therefore judged against its original neighbours even when one
                // of those neighbours is rewritten in the same pass.
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;

                // The first point has no left neighbour, so it is compared with the mean of points
                // 1 and 2. For example, Y1=10 and Y2=15 give (25)/2 = 12 by integer division, and
                // Math.Max lifts that to upPointsList[0].Y if it is larger.
                var tempValue = Math.Max((pointList[1].Y + pointList[2].Y) / 2, upPointsList[0].Y);
                // The tolerance is strict: a difference of exactly 2 leaves the point alone, and 3
                // or more replaces its Y.
                if (Math.Abs(pointList[0].Y - tempValue) > 2)
                {
                    newPointList[0] = new Point(pointList[0].X, tempValue);
                    changedPointNum++;
                }

                // k stops at num-2 because the test reads k+1. The final point is copied through
                // unchanged.
                for (var k = 1; k < num - 1; k++)
                {
                    // Because of Math.Max, a point can move even when it already sits on its
                    // neighbours' mean. With neighbours at 10 and 14 the mean is 12; if
                    // upPointsList[k].Y is 20, the target becomes 20, and a point at 12 differs by
                    // 8, so it is set to 20.
                    tempValue = Math.Max((pointList[k - 1].Y + pointList[k + 1].Y) / 2, upPointsList[k].Y);
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        newPointList[k] = new Point(pointList[k].X, tempValue);
                        changedPointNum++;
                    }
                }

                // InvalidNumber is a running total across passes, so a point rewritten by two
                // passes counts twice.
                smoothResult.InvalidNumber += changedPointNum;
                smoothResult.ResetPoints(newPointList);
            }
            catch (Exception ex)
            {
                // The exception leaves this method before ResetPoints, so a failing pass
                // contributes neither changed points nor a count. Indexing upPointsList past its
                // end lands here.
                Logger.WriteLineError($"PointsSmooth SmoothLineLowerWall1 error {ex}");
            }
        }

        /// <summary>
        /// Looks for two adjacent points (k-1, k) that both lie more than 2 from the mean of the
        /// points just outside them (k-2 and k+1). When found, it sets both to that mean, never
        /// below the upper line's Y at k.
        /// </summary>
        private static void SmoothLineLowerWall2(FilterPointResult smoothResult, IReadOnlyList<Point> upPointsList)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;
                // The scan starts at k=2 so that k-2 exists, and ends at num-2 so that k+1 exists.
                for (var k = 2; k < num - 1; k++)
                {
                    // The same clamp value, upPointsList[k].Y, is used for both rewritten points
                    // of the pair, including the one at k-1.
                    var tempValue = Math.Max((pointList[k - 2].Y + pointList[k + 1].Y) / 2, upPointsList[k].Y);
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        // Both members of the pair must be off by more than 2; a single outlier is
                        // left for pass 1. Example: Y = 10,10,14,14,10. At k=2 the mean of Y0 and
                        // Y3 is 12 and |14-12| is only 2, so nothing happens. At k=3 the mean of
                        // Y1 and Y4 is 10 and both 14s are off by 4, so with a low upper line they
                        // become 10 and the count rises by 2.
                        if (Math.Abs(pointList[k - 1].Y - tempValue) > 2)
                        {
                            newPointList[k - 1] = new Point(pointList[k - 1].X, tempValue);
                            newPointList[k] = new Point(pointList[k].X, tempValue);
                            // Adding 2 here plus the loop's k++ moves the next candidate pair
                            // three places on. After rewriting (k-1, k), the next pair checked is
                            // (k+2, k+3), and point k+1 serves as its left bracket.
                            k = k + 2;
                            changedPointNum = changedPointNum + 2;
                        }
                    }
                }

                // Unlike pass 1, the points are handed over before the count is added. Both steps
                // still happen only when the loop finishes without throwing.
                smoothResult.ResetPoints(newPointList);
                smoothResult.InvalidNumber += changedPointNum;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PointsSmooth SmoothLineLowerWall2 error {ex}");
            }
        }

        /// <summary>
        /// Three-point version of pass 2: points k-2, k-1 and k must all lie more than 2 from the
        /// mean of k-3 and k+1. They are then all set to that mean, clamped by upPointsList[k].Y.
        /// </summary>
        private static void SmoothLineLowerWall3(FilterPointResult smoothResult, IReadOnlyList<Point> upPointsList)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;
                // k starts at 3 so that k-3 exists. With num = 4 the loop body never runs, and
                // ResetPoints receives an unchanged copy.
                for (var k = 3; k < num - 1; k++)
                {
                    // Example: Y = 10,10,14,14,14,10. At k=3 the mean of Y0 and Y4 is 12 and
                    // |14-12| is 2, so nothing changes. At k=4 the mean of Y1 and Y5 is 10 and all
                    // three 14s are off by 4, so they become 10 (before the Math.Max clamp).
                    var tempValue = Math.Max((pointList[k - 3].Y + pointList[k + 1].Y) / 2, upPointsList[k].Y);
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        if (Math.Abs(pointList[k - 1].Y - tempValue) > 2)
                        {
                            // The tests run from k back to k-2, and all three must hold. A run
                            // where only two points stray is not touched here.
                            if (Math.Abs(pointList[k - 2].Y - tempValue) > 2)
                            {
                                newPointList[k - 2] = new Point(pointList[k - 2].X, tempValue);
                                newPointList[k - 1] = new Point(pointList[k - 1].X, tempValue);
                                newPointList[k] = new Point(pointList[k].X, tempValue);
                                // The jump of 3 plus the loop increment makes the next window end
                                // four places later. Its left bracket is then the point just after
                                // the rewritten triple.
                                k = k + 3;
                                changedPointNum = changedPointNum + 3;
                            }
                        }
                    }
                }

                smoothResult.ResetPoints(newPointList);
                smoothResult.InvalidNumber += changedPointNum;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PointsSmooth SmoothLineLowerWall3 error {ex}");
            }
        }

        /// <summary>
        /// 平滑双线的第二条线
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        public static CarotidIntimaMeasureErrorCode SmoothLowerIntimaTwoLine(List<Point> upperMeasureCarotidPoints, List<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                // Fewer than three upper points fails immediately with smoothedNum 0. The passes
                // below read the lower list at the same indices as the upper list and replace its
                // contents in place; the upper list is only read.
                if (upperMeasureCarotidPoints.Count < 3)
                {
                    smoothedNum = 0;
                    return CarotidIntimaMeasureErrorCode.Failed;
                }

                int smoothNum1, smoothNum2, smoothNum3, smoothNum4, smoothNum5, smoothNum6;
                // Passes run from run length six down to one. Each pass clears and refills the
                // same lower list, so each later pass measures gaps against the points the earlier
                // passes already rewrote.
                SmoothLowerIntimaTwoLine6(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum6);
                SmoothLowerIntimaTwoLine5(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum5);
                SmoothLowerIntimaTwoLine4(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum4);
                SmoothLowerIntimaTwoLine3(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum3);
                SmoothLowerIntimaTwoLine2(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum2);
                SmoothLowerIntimaTwoLine1(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum1);
                // The total counts rewrites, not distinct points: a point flattened by the
                // length-6 pass and again by the length-1 pass adds to both terms.
                smoothedNum = smoothNum1 + smoothNum2 + smoothNum3 + smoothNum4 + smoothNum5 + smoothNum6;
                return CarotidIntimaMeasureErrorCode.Success;
            }
            catch (Exception exception)
            {
                // Each sub-pass catches its own exceptions, so this handler is reached only by
                // failures outside them, such as a null upper list at the Count check.
                Logger.WriteLineError("PointsSmooth SmoothLowerIntimaTwoLine error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
                return CarotidIntimaMeasureErrorCode.Failed;
            }
        }

        /// <summary>
        /// 平滑突起长度为1的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothLowerIntimaTwoLine1(IReadOnlyList<Point> upperMeasureCarotidPoints, List<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                // The point count comes from the upper list, and the lower list is indexed up to
                // count-1. A shorter lower list throws inside the loop, which is caught below
                // before the list is cleared, so the list keeps its old points.
                var count = upperMeasureCarotidPoints.Count;
                if (count < 3)
                {
                    smoothedNum = 0;
                    return;
                }

                // The first point is always kept, and detection starts at index 1 because every
                // test needs a point on each side.
                var tempNewPointList = new List<Point> {lowerMeasureCarotidPoints[0]};
                var smoothNum = 0;
                for (var i = 1; i < count - 1; i++)
                {
                    // Each interval is the vertical gap at one index, lower Y minus upper Y. The
                    // three intervals are the gap at the candidate point and the gaps at its two
                    // neighbours.
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    // A point is a one-point bulge when its gap is more than double the gap on
                    // both sides. For example, gaps 5, 12, 4 qualify (12 > 10 and 12 > 8), but 5,
                    // 10, 4 does not, since 10 is not greater than 10. A bracket gap of zero makes
                    // any positive gap qualify.
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval2)
                    {
                        // The lower point is replaced by the integer mean of its own neighbours' Y
                        // values, not by a gap-based value. Lower Y values 30, 50, 34 give
                        // (30+34)/2 = 32 for the middle point.
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i].X, (lowerMeasureCarotidPoints[i - 1].Y + lowerMeasureCarotidPoints[i + 1].Y) / 2));
                        smoothNum++;
                    }
                    else
                    {
                        tempNewPointList.Add(lowerMeasureCarotidPoints[i]);
                    }
                }

                // Last() appends the lower list's final point even when the lower list is longer
                // than count. In that case the rebuilt list holds count points ending with that
                // element.
                tempNewPointList.Add(lowerMeasureCarotidPoints.Last());

                // Clear and AddRange keep the caller's list instance, so the caller sees the
                // smoothed points without a return value. They run only after the whole new list
                // has been built.
                lowerMeasureCarotidPoints.Clear();
                lowerMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("PointsSmooth SmoothLowerIntimaTwoLine1 error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
            }
        }

        /// <summary>
        /// 平滑突起长度为2的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothLowerIntimaTwoLine2(IReadOnlyList<Point> upperMeasureCarotidPoints, List<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                // A two-point bulge needs a bracket point on each side, four points in all. Below
                // five points the pass reports 0 and leaves the list as is.
                if (count < 5)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {lowerMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // i is the first point of the candidate pair, and the loop stops at count-3
                // because the right bracket is read at i+2.
                for (var i = 1; i < count - 2; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    // Both gaps inside the pair must each exceed twice the gap at both bracket
                    // points i-1 and i+2. One tall gap beside a normal one is left for the
                    // single-point pass that runs later.
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval3 && interval2 > 2 * interval0 && interval2 > 2 * interval3)
                    {
                        //处理一段长度为2 的突起，更改为均分处理
                        var distanceY = lowerMeasureCarotidPoints[i + 2].Y - lowerMeasureCarotidPoints[i - 1].Y;
                        // The pair is spread evenly along the straight line between the brackets,
                        // using integer division. With bracket Y values 10 and 40, distanceY is
                        // 30, so the two points become 10+10 = 20 and 10+20 = 30. A negative
                        // distance truncates toward zero, so -10 gives -3 and -6.
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 3));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 1].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 3));
                        // i++ here plus the loop increment moves on to the point after the
                        // rewritten pair. That point's left bracket gap is still read from the
                        // unmodified list.
                        i++;
                        smoothNum = smoothNum + 2;
                    }
                    else
                    {
                        tempNewPointList.Add(lowerMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(lowerMeasureCarotidPoints.Take(count).Skip(tempNewPointList.Count));

                // Only count points survive: Take(count) on the tail drops any lower points beyond
                // the upper list's length.
                lowerMeasureCarotidPoints.Clear();
                lowerMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("PointsSmooth SmoothLowerIntimaTwoLine2 error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
            }
        }

        /// <summary>
        /// 平滑突起长度为3的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothLowerIntimaTwoLine3(IReadOnlyList<Point> upperMeasureCarotidPoints, List<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                // A three-point bulge plus two brackets needs five points; the check requires six
                // before it does any work.
                if (count < 6)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {lowerMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // The loop ends at count-4 because the right bracket sits at i+3.
                for (var i = 1; i < count - 3; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    // Each of the three inner gaps must be more than twice both outer gaps, i-1
                    // and i+3. Example: outer gaps 4 and 5 with inner gaps 11, 12, 13 qualify,
                    // since each inner gap exceeds 10.
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval4 && interval2 > 2 * interval0 && interval2 > 2 * interval4 && interval3 > 2 * interval0 && interval3 > 2 * interval4)
                    {
                        //处理一段长度为3 的突起，更改为均分处理
                        var distanceY = lowerMeasureCarotidPoints[i + 3].Y - lowerMeasureCarotidPoints[i - 1].Y;
                        // The three points are set at quarter steps between the brackets. Bracket
                        // Y values 20 and 60 give distanceY 40 and new Y values 30, 40 and 50.
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 4));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 1].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 2));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 2].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 3 / 4));
                        // The skip of two plus the loop increment resumes at the first point after
                        // the run, i+3, which was the right bracket.
                        i += 2;
                        smoothNum = smoothNum + 3;
                    }
                    else
                    {
                        tempNewPointList.Add(lowerMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(lowerMeasureCarotidPoints.Take(count).Skip(tempNewPointList.Count));

                lowerMeasureCarotidPoints.Clear();
                lowerMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("PointsSmooth SmoothLowerIntimaTwoLine3 error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
            }
        }

        /// <summary>
        /// 平滑突起长度为4的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothLowerIntimaTwoLine4(IReadOnlyList<Point> upperMeasureCarotidPoints, List<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                // Four inner points plus two brackets is six; this pass requires at least seven
                // points.
                if (count < 7)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {lowerMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // The right bracket is at i+4, so i must stay below count-4.
                for (var i = 1; i < count - 4; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    var interval5 = lowerMeasureCarotidPoints[i + 4].Y - upperMeasureCarotidPoints[i + 4].Y;
                    // All four inner gaps must each exceed twice the gaps at i-1 and i+4; a single
                    // inner gap that is not large enough blocks the whole run.
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval5 && interval2 > 2 * interval0 && interval2 > 2 * interval5 && interval3 > 2 * interval0 && interval3 > 2 * interval5 && interval4 > 2 * interval0 && interval4 > 2 * interval5)
                    {
                        //处理一段长度为4 的突起，更改为均分处理
                        var distanceY = lowerMeasureCarotidPoints[i + 4].Y - lowerMeasureCarotidPoints[i - 1].Y;
                        // The run is replaced by fifths of the bracket-to-bracket distance.
                        // Brackets at 0 and 50 give 10, 20, 30 and 40. With distanceY 7 the
                        // integer steps are 1, 2, 4 and 5.
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 5));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 1].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 5));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 2].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 3 / 5));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 3].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 4 / 5));
                        // Three plus the loop increment skips past the four rewritten points to
                        // i+4.
                        i += 3;
                        smoothNum = smoothNum + 4;
                    }
                    else
                    {
                        tempNewPointList.Add(lowerMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(lowerMeasureCarotidPoints.Take(count).Skip(tempNewPointList.Count));

                lowerMeasureCarotidPoints.Clear();
                lowerMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("PointsSmooth SmoothLowerIntimaTwoLine4 error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
            }
        }

        /// <summary>
        /// 平滑突起长度为5的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothLowerIntimaTwoLine5(IReadOnlyList<Point> upperMeasureCarotidPoints, List<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                // Five inner points need seven with brackets; the pass starts at eight points.
                if (count < 8)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {lowerMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // The right bracket is read at i+5, hence the bound count-5.
                for (var i = 1; i < count - 5; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    var interval5 = lowerMeasureCarotidPoints[i + 4].Y - upperMeasureCarotidPoints[i + 4].Y;
                    var interval6 = lowerMeasureCarotidPoints[i + 5].Y - upperMeasureCarotidPoints[i + 5].Y;
                    // All five inner gaps are compared against twice the gaps at i-1 and i+5.
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval6 && interval2 > 2 * interval0 && interval2 > 2 * interval6 && interval3 > 2 * interval0 && interval3 > 2 * interval6 && interval4 > 2 * interval0 && interval4 > 2 * interval6 && interval5 > 2 * interval0 && interval5 > 2 * interval6)
                    {
                        //处理一段长度为5 的突起，更改为均分处理
                        var distanceY = lowerMeasureCarotidPoints[i + 5].Y - lowerMeasureCarotidPoints[i - 1].Y;
                        // The five offsets are sixths of distanceY, with 2/6, 3/6 and 4/6 written
                        // as 1/3, 1/2 and 2/3. Brackets at 0 and 60 give 10, 20, 30, 40 and 50.
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 6));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 1].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 3));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 2].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 2));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 3].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 3));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 4].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 5 / 6));
                        // Four plus the loop increment resumes at i+5.
                        i += 4;
                        smoothNum = smoothNum + 5;
                    }
                    else
                    {
                        tempNewPointList.Add(lowerMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(lowerMeasureCarotidPoints.Take(count).Skip(tempNewPointList.Count));

                lowerMeasureCarotidPoints.Clear();
                lowerMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("PointsSmooth SmoothLowerIntimaTwoLine5 error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
            }
        }

        /// <summary>
        /// 平滑突起长度为6的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothLowerIntimaTwoLine6(IReadOnlyList<Point> upperMeasureCarotidPoints, List<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                // Six inner points need eight with brackets; this longest-run pass, which runs
                // first, requires nine.
                if (count < 9)
                {
                    smoothedNum = 0;
                    return;
                }

                var smoothNum = 0;
                var tempNewPointList = new List<Point> {lowerMeasureCarotidPoints[0]};
                // The right bracket is at i+6, so the loop bound is count-6.
                for (var i = 1; i < count - 6; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    var interval5 = lowerMeasureCarotidPoints[i + 4].Y - upperMeasureCarotidPoints[i + 4].Y;
                    var interval6 = lowerMeasureCarotidPoints[i + 5].Y - upperMeasureCarotidPoints[i + 5].Y;
                    var interval7 = lowerMeasureCarotidPoints[i + 6].Y - upperMeasureCarotidPoints[i + 6].Y;
                    // All six inner gaps must exceed twice the gaps at both brackets, i-1 and i+6.
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval7 && interval2 > 2 * interval0 && interval2 > 2 * interval7 && interval3 > 2 * interval0 && interval3 > 2 * interval7 && interval4 > 2 * interval0 && interval4 > 2 * interval7 && interval5 > 2 * interval0 && interval5 > 2 * interval7 && interval6 > 2 * interval0 && interval6 > 2 * interval7)
                    {
                        //处理一段长度为6 的突起，更改为均分处理
                        var distanceY = lowerMeasureCarotidPoints[i + 6].Y - lowerMeasureCarotidPoints[i - 1].Y;
                        // The run is spread in sevenths. Brackets at 0 and 70 give 10, 20, 30, 40,
                        // 50 and 60, while distanceY 10 gives 1, 2, 4, 5, 7 and 8 after
                        // truncation.
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY / 7));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 1].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 7));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 2].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 3 / 7));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 3].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 4 / 7));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 4].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 5 / 7));
                        tempNewPointList.Add(new Point(lowerMeasureCarotidPoints[i + 5].X, lowerMeasureCarotidPoints[i - 1].Y + distanceY * 6 / 7));
                        // Five plus the loop increment continues at i+6, the right bracket of the
                        // rewritten run.
                        i += 5;
                        smoothNum = smoothNum + 6;
                    }
                    else
                    {
                        tempNewPointList.Add(lowerMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(lowerMeasureCarotidPoints.Take(count).Skip(tempNewPointList.Count));

                lowerMeasureCarotidPoints.Clear();
                lowerMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("PointsSmooth SmoothLowerIntimaTwoLine6 error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
            }
        }

        /// <summary>
        /// 平滑双线的第一条线
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        public static CarotidIntimaMeasureErrorCode SmoothUpperIntimaTwoLine(List<Point> upperMeasureCarotidPoints, IReadOnlyList<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                // This mirrors the lower-line entry point, but the upper list is rebuilt and the
                // lower list only supplies gaps. Fewer than three upper points fails with
                // smoothedNum 0.
                if (upperMeasureCarotidPoints.Count < 3)
                {
                    smoothedNum = 0;
                    return CarotidIntimaMeasureErrorCode.Failed;
                }

                int smoothNum1, smoothNum2, smoothNum3, smoothNum4, smoothNum5, smoothNum6;
                // Same longest-first order as the lower-line version. Each pass refills the upper
                // list, and the gaps measured by the next pass use those new upper Y values.
                SmoothUpperIntimaTwoLine6(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum6);
                SmoothUpperIntimaTwoLine5(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum5);
                SmoothUpperIntimaTwoLine4(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum4);
                SmoothUpperIntimaTwoLine3(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum3);
                SmoothUpperIntimaTwoLine2(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum2);
                SmoothUpperIntimaTwoLine1(upperMeasureCarotidPoints, lowerMeasureCarotidPoints, out smoothNum1);
                // The total counts rewrites across all six passes, so one point can contribute
                // more than once.
                smoothedNum = smoothNum1 + smoothNum2 + smoothNum3 + smoothNum4 + smoothNum5 + smoothNum6;
                return CarotidIntimaMeasureErrorCode.Success;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("PointsSmooth SmoothUpperIntimaTwoLine error." + exception.Message + "," + exception.StackTrace);
                smoothedNum = 0;
                return CarotidIntimaMeasureErrorCode.Failed;
            }
        }

        /// <summary>
        /// 平滑突起长度为1的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothUpperIntimaTwoLine1(List<Point> upperMeasureCarotidPoints, IReadOnlyList<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                // count is the upper list's own length. The lower list must have at least as many
                // points, or the loop throws and the catch leaves the upper list unchanged.
                var count = upperMeasureCarotidPoints.Count;
                if (count < 3)
                {
                    smoothedNum = 0;
                    return;
                }

                // Index 0 is kept as is; the loop rebuilds indices 1 to count-2, and the final
                // point is appended after it.
                var tempNewPointList = new List<Point> {upperMeasureCarotidPoints[0]};
                var smoothNum = 0;
                for (var i = 1; i < count - 1; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    // Gaps are still lower Y minus upper Y. A large gap at one index therefore
                    // means this upper point sits far from the lower line compared with its
                    // neighbours.
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval2)
                    {
                        // The upper point moves to the integer mean of its upper neighbours, so
                        // upper Y values 20, 8, 22 turn the middle one into 21.
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i].X, (upperMeasureCarotidPoints[i - 1].Y + upperMeasureCarotidPoints[i + 1].Y) / 2));
                        smoothNum++;
                    }
                    else
                    {
                        tempNewPointList.Add(upperMeasureCarotidPoints[i]);
                    }
                }

                // The upper list is the one being rebuilt, so its last element is exactly index
                // count-1 and the rebuilt list keeps the same length.
                tempNewPointList.Add(upperMeasureCarotidPoints.Last());

                // Replacing the contents of the caller's list is how the result is returned;
                // nothing else holds the smoothed points.
                upperMeasureCarotidPoints.Clear();
                upperMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                smoothedNum = 0;
                Logger.WriteLineError($"PointsSmooth SmoothUpperIntimaTwoLine1 error {exception}");
            }
        }

        /// <summary>
        /// 平滑突起长度为2的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothUpperIntimaTwoLine2(List<Point> upperMeasureCarotidPoints, IReadOnlyList<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                if (count < 5)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {upperMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // i is the first of a candidate pair, bracketed by i-1 and i+2.
                for (var i = 1; i < count - 2; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval3 && interval2 > 2 * interval0 && interval2 > 2 * interval3)
                    {
                        //处理一段长度为2 的突起，更改为均分处理
                        var distanceY = upperMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i - 1].Y;
                        // Upper Y values are interpolated between the upper brackets. Brackets at
                        // 30 and 0 give distanceY -30, so the pair becomes 20 and 10.
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 3));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 1].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 3));
                        // Skips the second member of the rewritten pair so that it is not examined
                        // again as the start of a new pair.
                        i++;
                        smoothNum = smoothNum + 2;
                    }
                    else
                    {
                        tempNewPointList.Add(upperMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(upperMeasureCarotidPoints.Skip(tempNewPointList.Count));

                // No Take(count) is needed on the tail here because count is this same list's
                // length.
                upperMeasureCarotidPoints.Clear();
                upperMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                smoothedNum = 0;
                Logger.WriteLineError($"PointsSmooth SmoothUpperIntimaTwoLine2 error {exception}");
            }
        }

        /// <summary>
        /// 平滑突起长度为3的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothUpperIntimaTwoLine3(List<Point> upperMeasureCarotidPoints, IReadOnlyList<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                if (count < 6)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {upperMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // The bound keeps the right bracket i+3 inside the list.
                for (var i = 1; i < count - 3; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval4 && interval2 > 2 * interval0 && interval2 > 2 * interval4 && interval3 > 2 * interval0 && interval3 > 2 * interval4)
                    {
                        //处理一段长度为3 的突起，更改为均分处理
                        var distanceY = upperMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i - 1].Y;
                        // Quarter steps between the upper brackets. Brackets at 40 and 0 give 30,
                        // 20 and 10.
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 4));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 1].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 2));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 2].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 3 / 4));
                        // Resumes at i+3, the point after the three rewritten ones.
                        i += 2;
                        smoothNum = smoothNum + 3;
                    }
                    else
                    {
                        tempNewPointList.Add(upperMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(upperMeasureCarotidPoints.Skip(tempNewPointList.Count));

                upperMeasureCarotidPoints.Clear();
                upperMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                smoothedNum = 0;
                Logger.WriteLineError($"PointsSmooth SmoothUpperIntimaTwoLine3 error {exception}");
            }
        }

        /// <summary>
        /// 平滑突起长度为4的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothUpperIntimaTwoLine4(List<Point> upperMeasureCarotidPoints, IReadOnlyList<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                if (count < 7)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {upperMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // The bound keeps the right bracket i+4 inside the list.
                for (var i = 1; i < count - 4; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    var interval5 = lowerMeasureCarotidPoints[i + 4].Y - upperMeasureCarotidPoints[i + 4].Y;
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval5 && interval2 > 2 * interval0 && interval2 > 2 * interval5 && interval3 > 2 * interval0 && interval3 > 2 * interval5 && interval4 > 2 * interval0 && interval4 > 2 * interval5)
                    {
                        //处理一段长度为4 的突起，更改为均分处理
                        var distanceY = upperMeasureCarotidPoints[i + 4].Y - upperMeasureCarotidPoints[i - 1].Y;
                        // Fifths of the distance between upper brackets, truncated toward zero at
                        // each step.
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 5));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 1].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 5));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 2].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 3 / 5));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 3].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 4 / 5));
                        // Resumes at i+4, the right bracket of the rewritten run.
                        i += 3;
                        smoothNum = smoothNum + 4;
                    }
                    else
                    {
                        tempNewPointList.Add(upperMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(upperMeasureCarotidPoints.Skip(tempNewPointList.Count));

                upperMeasureCarotidPoints.Clear();
                upperMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                smoothedNum = 0;
                Logger.WriteLineError($"PointsSmooth SmoothUpperIntimaTwoLine4 error {exception}");
            }
        }

        /// <summary>
        /// 平滑突起长度为5的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothUpperIntimaTwoLine5(List<Point> upperMeasureCarotidPoints, IReadOnlyList<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                if (count < 8)
                {
                    smoothedNum = 0;
                    return;
                }

                var tempNewPointList = new List<Point> {upperMeasureCarotidPoints[0]};
                var smoothNum = 0;
                // The bound keeps the right bracket i+5 inside the list.
                for (var i = 1; i < count - 5; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    var interval5 = lowerMeasureCarotidPoints[i + 4].Y - upperMeasureCarotidPoints[i + 4].Y;
                    var interval6 = lowerMeasureCarotidPoints[i + 5].Y - upperMeasureCarotidPoints[i + 5].Y;
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval6 && interval2 > 2 * interval0 && interval2 > 2 * interval6 && interval3 > 2 * interval0 && interval3 > 2 * interval6 && interval4 > 2 * interval0 && interval4 > 2 * interval6 && interval5 > 2 * interval0 && interval5 > 2 * interval6)
                    {
                        //处理一段长度为5 的突起，更改为均分处理
                        var distanceY = upperMeasureCarotidPoints[i + 5].Y - upperMeasureCarotidPoints[i - 1].Y;
                        // Sixths of the bracket distance, with the middle three written as 1/3,
                        // 1/2 and 2/3.
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 6));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 1].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 3));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 2].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 2));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 3].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 3));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 4].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 5 / 6));
                        // Resumes at i+5 after the five rewritten points.
                        i += 4;
                        smoothNum = smoothNum + 5;
                    }
                    else
                    {
                        tempNewPointList.Add(upperMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(upperMeasureCarotidPoints.Skip(tempNewPointList.Count));

                upperMeasureCarotidPoints.Clear();
                upperMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                smoothedNum = 0;
                Logger.WriteLineError($"PointsSmooth SmoothUpperIntimaTwoLine5 error {exception}");
            }
        }

        /// <summary>
        /// 平滑突起长度为6的点
        /// </summary>
        /// <param name="upperMeasureCarotidPoints"></param>
        /// <param name="lowerMeasureCarotidPoints"></param>
        private static void SmoothUpperIntimaTwoLine6(List<Point> upperMeasureCarotidPoints, IReadOnlyList<Point> lowerMeasureCarotidPoints, out int smoothedNum)
        {
            try
            {
                var count = upperMeasureCarotidPoints.Count;
                if (count < 9)
                {
                    smoothedNum = 0;
                    return;
                }

                var smoothNum = 0;
                var tempNewPointList = new List<Point> {upperMeasureCarotidPoints[0]};
                // The bound keeps the right bracket i+6 inside the list.
                for (var i = 1; i < count - 6; i++)
                {
                    var interval0 = lowerMeasureCarotidPoints[i - 1].Y - upperMeasureCarotidPoints[i - 1].Y;
                    var interval1 = lowerMeasureCarotidPoints[i].Y - upperMeasureCarotidPoints[i].Y;
                    var interval2 = lowerMeasureCarotidPoints[i + 1].Y - upperMeasureCarotidPoints[i + 1].Y;
                    var interval3 = lowerMeasureCarotidPoints[i + 2].Y - upperMeasureCarotidPoints[i + 2].Y;
                    var interval4 = lowerMeasureCarotidPoints[i + 3].Y - upperMeasureCarotidPoints[i + 3].Y;
                    var interval5 = lowerMeasureCarotidPoints[i + 4].Y - upperMeasureCarotidPoints[i + 4].Y;
                    var interval6 = lowerMeasureCarotidPoints[i + 5].Y - upperMeasureCarotidPoints[i + 5].Y;
                    var interval7 = lowerMeasureCarotidPoints[i + 6].Y - upperMeasureCarotidPoints[i + 6].Y;
                    if (interval1 > 2 * interval0 && interval1 > 2 * interval7 && interval2 > 2 * interval0 && interval2 > 2 * interval7 && interval3 > 2 * interval0 && interval3 > 2 * interval7 && interval4 > 2 * interval0 && interval4 > 2 * interval7 && interval5 > 2 * interval0 && interval5 > 2 * interval7 && interval6 > 2 * interval0 && interval6 > 2 * interval7)
                    {
                        //处理一段长度为6 的突起，更改为均分处理
                        var distanceY = upperMeasureCarotidPoints[i + 6].Y - upperMeasureCarotidPoints[i - 1].Y;
                        // Sevenths of the bracket distance; brackets at 70 and 0 give 60, 50, 40,
                        // 30, 20 and 10.
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i].X, upperMeasureCarotidPoints[i - 1].Y + distanceY / 7));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 1].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 2 / 7));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 2].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 3 / 7));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 3].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 4 / 7));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 4].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 5 / 7));
                        tempNewPointList.Add(new Point(upperMeasureCarotidPoints[i + 5].X, upperMeasureCarotidPoints[i - 1].Y + distanceY * 6 / 7));
                        // Resumes at i+6 after the six rewritten points.
                        i += 5;
                        smoothNum = smoothNum + 6;
                    }
                    else
                    {
                        tempNewPointList.Add(upperMeasureCarotidPoints[i]);
                    }
                }

                // The points past those already rebuilt are copied over unchanged, so a run rewritten
                // up to the end is not added a second time.
                tempNewPointList.AddRange(upperMeasureCarotidPoints.Skip(tempNewPointList.Count));

                upperMeasureCarotidPoints.Clear();
                upperMeasureCarotidPoints.AddRange(tempNewPointList);

                smoothedNum = smoothNum;
            }
            catch (Exception exception)
            {
                smoothedNum = 0;
                Logger.WriteLineError($"PointsSmooth SmoothUpperIntimaTwoLine6 error {exception}");
            }
        }

        /// <summary>
        /// Upper-wall counterpart of SmoothLineLowerWall: the same three passes, but each target
        /// value is capped by the lower line's Y at the same index instead of raised by the upper
        /// line's Y.
        /// </summary>
        public static SmoothResult SmoothLineUpperWall(IReadOnlyList<Point> pointList, IReadOnlyList<Point> lowerPointListTemp)
        {
            var smoothResult = new SmoothResult(pointList);
            // Three or fewer points are returned untouched; the first pass reads index 2.
            if (smoothResult.Points.Count <= 3) return smoothResult; //边界点不超过3个 不处理
            // Pass order matches the lower wall: single points, then pairs, then triples. Each
            // pass reads smoothResult.Points again after the previous one has reset it.
            SmoothLineUpperWall1(smoothResult, lowerPointListTemp);
            SmoothLineUpperWall2(smoothResult, lowerPointListTemp);
            SmoothLineUpperWall3(smoothResult, lowerPointListTemp);
            return smoothResult;
        }

        /// <summary>
        /// Replaces any point more than 2 away from its neighbours' mean with that mean, but never
        /// with a value greater than lowerPointListTemp[k].Y. The last point is never examined.
        /// </summary>
        private static void SmoothLineUpperWall1(FilterPointResult smoothResult, IReadOnlyList<Point> lowerPointListTemp)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;

                // The first point is compared with the mean of points 1 and 2. Y1=20 and Y2=26
                // give 23, and a lower-line Y of 21 at index 0 brings the target down to 21.
                var tempValue = Math.Min((pointList[1].Y + pointList[2].Y) / 2, lowerPointListTemp[0].Y);
                if (Math.Abs(pointList[0].Y - tempValue) > 2)
                {
                    newPointList[0] = new Point(pointList[0].X, tempValue);
                    changedPointNum++;
                }

                for (var k = 1; k < num - 1; k++)
                {
                    // Because of Math.Min, a point sitting on its neighbours' mean still moves
                    // when the lower line is more than 2 above it. Mean 30 with lower Y 25 makes a
                    // point at 30 become 25.
                    tempValue = Math.Min((pointList[k - 1].Y + pointList[k + 1].Y) / 2, lowerPointListTemp[k].Y);
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        newPointList[k] = new Point(pointList[k].X, tempValue);
                        changedPointNum++;
                    }
                }

                // Counts accumulate on the same InvalidNumber used by the later passes.
                smoothResult.InvalidNumber += changedPointNum;
                smoothResult.ResetPoints(newPointList);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PointsSmooth SmoothLineUpperWall1 error {ex}");
            }
        }

        /// <summary>
        /// Flattens a pair (k-1, k) that lies more than 2 off the mean of k-2 and k+1, with the
        /// target capped by lowerPointListTemp[k].Y.
        /// </summary>
        private static void SmoothLineUpperWall2(FilterPointResult smoothResult, IReadOnlyList<Point> lowerPointListTemp)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;
                for (var k = 2; k < num - 1; k++)
                {
                    // Both points of the pair receive this single value, clamped using index k
                    // only.
                    var tempValue = Math.Min((pointList[k - 2].Y + pointList[k + 1].Y) / 2, lowerPointListTemp[k].Y);
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        if (Math.Abs(pointList[k - 1].Y - tempValue) > 2)
                        {
                            newPointList[k - 1] = new Point(pointList[k - 1].X, tempValue);
                            newPointList[k] = new Point(pointList[k].X, tempValue);
                            // Plus the loop increment, the next pair examined is (k+2, k+3).
                            k = k + 2;
                            changedPointNum = changedPointNum + 2;
                        }
                    }
                }

                smoothResult.ResetPoints(newPointList);
                smoothResult.InvalidNumber += changedPointNum;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PointsSmooth SmoothLineUpperWall2 error {ex}");
            }
        }

        /// <summary>
        /// Flattens a triple (k-2 to k) that lies more than 2 off the mean of k-3 and k+1, capped
        /// by lowerPointListTemp[k].Y.
        /// </summary>
        private static void SmoothLineUpperWall3(FilterPointResult smoothResult, IReadOnlyList<Point> lowerPointListTemp)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;
                for (var k = 3; k < num - 1; k++)
                {
                    // Example with a high lower line: Y = 20,20,26,26,26,20. At k=4 the mean of Y1
                    // and Y5 is 20, and each 26 is off by 6, so all three become 20.
                    var tempValue = Math.Min((pointList[k - 3].Y + pointList[k + 1].Y) / 2, lowerPointListTemp[k].Y);
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        if (Math.Abs(pointList[k - 1].Y - tempValue) > 2)
                        {
                            if (Math.Abs(pointList[k - 2].Y - tempValue) > 2)
                            {
                                newPointList[k - 2] = new Point(pointList[k - 2].X, tempValue);
                                newPointList[k - 1] = new Point(pointList[k - 1].X, tempValue);
                                newPointList[k] = new Point(pointList[k].X, tempValue);
                                // Plus the loop increment, the next window ends four places later.
                                k = k + 3;
                                changedPointNum = changedPointNum + 3;
                            }
                        }
                    }
                }

                smoothResult.ResetPoints(newPointList);
                smoothResult.InvalidNumber += changedPointNum;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PointsSmooth SmoothLineUpperWall3 error {ex}");
            }
        }

        /// <summary>
        /// 平滑通用方法
        /// </summary>
        /// <param name="pointList"></param>
        /// <returns></returns>
        public static SmoothResult SmoothLine(IReadOnlyList<Point> pointList)
        {
            // Runs the same three passes without any second line to clamp against, so each target
            // is the plain integer mean of the bracketing points.
            var smoothResult = new SmoothResult(pointList);
            // Short lists return with no pass run. Their InvalidNumber is whatever the
            // SmoothResult constructor set.
            if (smoothResult.Points.Count <= 3) return smoothResult; //边界点不超过3个 不处理
            SmoothLine1(smoothResult);
            SmoothLine2(smoothResult);
            SmoothLine3(smoothResult);
            return smoothResult;
        }

        /// <summary>
        /// Single-point pass: every point except the last is compared with the mean of its
        /// neighbours in the unmodified list and replaced when it differs by more than 2.
        /// </summary>
        private static void SmoothLine1(FilterPointResult smoothResult)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;

                // Worked pass over Y = 10,10,20,10,10. Point 0 is compared with (10+20)/2 = 15 and
                // becomes 15.
                var tempValue = (pointList[1].Y + pointList[2].Y) / 2;
                if (Math.Abs(pointList[0].Y - tempValue) > 2)
                {
                    newPointList[0] = new Point(pointList[0].X, tempValue);
                    changedPointNum++;
                }

                for (var k = 1; k < num - 1; k++)
                {
                    // Continuing that example: k=1 sees (10+20)/2 = 15 and becomes 15, k=2 sees
                    // (10+10)/2 = 10 and becomes 10, and k=3 sees 15 and becomes 15. The result is
                    // 15,15,10,15,10 with 4 rewrites, because every test uses the original spike
                    // value.
                    tempValue = (pointList[k - 1].Y + pointList[k + 1].Y) / 2;
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        newPointList[k] = new Point(pointList[k].X, tempValue);
                        changedPointNum++;
                    }
                }

                smoothResult.InvalidNumber += changedPointNum;
                smoothResult.ResetPoints(newPointList);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PointsSmooth SmoothLine1 error {ex}");
            }
        }

        /// <summary>
        /// Pair pass without clamping: two adjacent points both more than 2 from the mean of the
        /// points around them are set to that mean.
        /// </summary>
        private static void SmoothLine2(FilterPointResult smoothResult)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;
                for (var k = 2; k < num - 1; k++)
                {
                    // Example: Y = 10,10,14,14,10. k=2 gives mean 12 and a difference of only 2,
                    // so nothing changes. k=3 gives mean 10 and differences of 4, so the pair
                    // becomes 10,10 and InvalidNumber grows by 2.
                    var tempValue = (pointList[k - 2].Y + pointList[k + 1].Y) / 2;
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        if (Math.Abs(pointList[k - 1].Y - tempValue) > 2)
                        {
                            newPointList[k - 1] = new Point(pointList[k - 1].X, tempValue);
                            newPointList[k] = new Point(pointList[k].X, tempValue);
                            k = k + 2;
                            changedPointNum = changedPointNum + 2;
                        }
                    }
                }

                smoothResult.ResetPoints(newPointList);
                smoothResult.InvalidNumber += changedPointNum;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"PointsSmooth SmoothLine2 error {ex}");
            }
        }

        /// <summary>
        /// Triple pass without clamping: three adjacent points all more than 2 from the mean of k-3
        /// and k+1 are set to that mean.
        /// </summary>
        private static void SmoothLine3(FilterPointResult smoothResult)
        {
            try
            {
                var pointList = smoothResult.Points;
                var newPointList = new List<Point>(pointList);
                var num = pointList.Count;
                var changedPointNum = 0;
                for (var k = 3; k < num - 1; k++)
                {
                    // Example: Y = 10,10,14,14,14,10. k=3 gives (10+14)/2 = 12 and no change. k=4
                    // gives (10+10)/2 = 10, and the three 14s become 10.
                    var tempValue = (pointList[k - 3].Y + pointList[k + 1].Y) / 2;
                    if (Math.Abs(pointList[k].Y - tempValue) > 2)
                    {
                        if (Math.Abs(pointList[k - 1].Y - tempValue) > 2)
                        {
                            if (Math.Abs(pointList[k - 2].Y - tempValue) > 2)
                            {
                                newPointList[k - 2] = new Point(pointList[k - 2].X, tempValue);
                                newPointList[k - 1] = new Point(pointList[k - 1].X, tempValue);
                                newPointList[k] = new Point(pointList[k].X, tempValue);
                                k = k + 3;
                                changedPointNum = changedPointNum + 3;
                            }
                        }
                    }
                }

                // The rebuilt copy is handed back to the result, and the three rewrites are added
                // to the total, only when the whole scan completes.
                smoothResult.ResetPoints(newPointList);
                smoothResult.InvalidNumber += changedPointNum;
            }
            catch (Exception ex)
            {
                // A failure skips both the point reset and the count for this pass, while the
                // changes made by passes 1 and 2 stay in place.
                Logger.WriteLineError($"PointsSmooth SmoothLine3 error {ex}");
            }
        }
    }
}
