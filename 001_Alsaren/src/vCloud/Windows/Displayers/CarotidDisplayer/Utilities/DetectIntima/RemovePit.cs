/*
 * Flattens downward dents in a boundary held as one point per column, where a larger Y lies lower
 * in the image. RemovePitInLowerIntima first finds windows of at least five points whose inner
 * points sit on one side of their chord with the middle below both ends. It takes each window's
 * deepest point and grows outward from it to the rims, then drops short or overlapping pits and
 * measures the rest. For each deep enough pit it overwrites the columns between the rims with
 * points along the rim-to-rim line. Every stage indexes the list by X, so point i must have X
 * equal to i, and each stage logs its own exceptions and returns a fallback result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    public class RemovePit
    {
        public static RemovePitResult RemovePitInLowerIntima(IReadOnlyList<Point> pointsList)
        {
            try
            {
                // Each stage consumes the previous one's output. The Distinct and Select sequences
                // are deferred and are evaluated inside the next stage's try.
                var pitLinePoint = GetPitLinePoint(pointsList);
                var pitMaxPoint = GetMaxPointInPit(pitLinePoint);
                var pitPoints = GetNewPitsBaseMaxPointInPits(pitMaxPoint, pointsList);
                var pitAttrList = GetPitAttributes(pitPoints);
                return FilletPit(pointsList, pitAttrList);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit RemovePitInLowerIntima error.{ex.Message},{ex.StackTrace}");
                // On error the caller gets its own list back with InvalidNumber 0.
                return new RemovePitResult(pointsList);
            }
        }

        private static IEnumerable<Point[]> GetPitLinePoint(IReadOnlyCollection<Point> points)
        {
            try
            {
                var allPits = new List<Point[]>();
                int pointsNumber = points.Count;
                // Tests every window from i to j-1 with j - i of at least 5, so the cost grows
                // roughly with the cube of the point count. Each match is stored without its last
                // point.
                for (int i = 0; i < pointsNumber - 5; ++i)
                {
                    for (int j = i + 5; j < pointsNumber; ++j)
                    {
                        int b = i;
                        int e = j;
                        var tmpRange = points.Skip(b).Take(e - b).ToArray();
                        if (IsOnTheSameSide(tmpRange) && IsUpperPit(tmpRange))
                        {
                            allPits.Add(points.Skip(b).Take(e - b - 1).ToArray());
                        }
                    }
                }
                return allPits;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit GetPitLinePoint error.{ex.Message},{ex.StackTrace}");
                return new List<Point[]>();
            }
        }

        private static IEnumerable<Point> GetMaxPointInPit(IEnumerable<Point[]> allPitEdgePoints)
        {
            try
            {
                var maxPoints = new List<Point>();
                foreach (var tmp in allPitEdgePoints)
                {
                    // maxY starts at 0 and the test is strict, so the leftmost deepest point wins
                    // ties, and a window with no Y above 0 yields (0, 0).
                    int maxY = 0;
                    int maxYX = 0;
                    foreach (var point in tmp)
                    {
                        if (point.Y > maxY)
                        {
                            maxY = point.Y;
                            maxYX = point.X;
                        }
                    }
                    maxPoints.Add(new Point(maxYX, maxY));
                }
                // Many overlapping windows share one deepest point, and Distinct collapses them to
                // a single seed.
                return maxPoints.Distinct();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit GetMaxPointInPit error.{ex.Message},{ex.StackTrace}");
                return new List<Point>();
            }
        }

        private static IEnumerable<Point[]> GetNewPitsBaseMaxPointInPits(IEnumerable<Point> pitMaxPoint, IReadOnlyList<Point> pointsArray)
        {
            try
            {
                var pitPointsList = new List<Point[]>();
                // The right walk stops at this X, which only matches the last index when point i
                // has X equal to i.
                int rightmostPixelCoordinateX = pointsArray.Last().X;
                foreach (var maxPoint in pitMaxPoint)
                {
                    // Columns within 3 pixels of the deepest Y always extend the pit. Other
                    // columns extend it while the stretch from there up to the deepest column
                    // stays on one side of its chord, and the first failure ends the walk. The rim
                    // is the visited point with the smallest Y.
                    var xLeftBound = Math.Max(maxPoint.X - 1, 0);
                    var leftPoint = new Point(xLeftBound, int.MaxValue);
                    while (xLeftBound >= 0)
                    {
                        if (Math.Abs(maxPoint.Y - pointsArray[xLeftBound].Y) < 3)
                        {//edge point
                            if (pointsArray[xLeftBound].Y < leftPoint.Y)
                                leftPoint = pointsArray[xLeftBound];
                            xLeftBound--;
                            continue;
                        }
                        if (IsOnTheSameSide(pointsArray.Skip(xLeftBound).Take(maxPoint.X - xLeftBound).ToArray()))
                        {
                            //continue finding pit left edge
                            if (pointsArray[xLeftBound].Y < leftPoint.Y)
                                leftPoint = pointsArray[xLeftBound];
                            xLeftBound--;
                        }
                        else //find it
                            break;
                    }

                    // Mirrors the left walk. Here the one-side test covers the deepest column
                    // through the column before xRightBound.
                    var xRightBound = Math.Min(maxPoint.X + 1, rightmostPixelCoordinateX);
                    var rightPoint = new Point(xRightBound, int.MaxValue);
                    while (xRightBound <= rightmostPixelCoordinateX)
                    {
                        if (Math.Abs(maxPoint.Y - pointsArray[xRightBound].Y) < 3)
                        {//edge point

                            if (pointsArray[xRightBound].Y < rightPoint.Y)
                                rightPoint = pointsArray[xRightBound];
                            xRightBound++;
                            continue;
                        }
                        if (IsOnTheSameSide(pointsArray.Skip(maxPoint.X).Take(xRightBound - maxPoint.X).ToArray()))
                        {
                            //continue finding pit right edge
                            if (pointsArray[xRightBound].Y < rightPoint.Y)
                                rightPoint = pointsArray[xRightBound];
                            xRightBound++;
                            continue;
                        }
                        else//find it
                            break;
                    }
                    // The pit runs from the left rim to the right rim inclusive. Example: rims at
                    // X 20 and 31 give 12 points.
                    if (leftPoint.X != maxPoint.X && rightPoint.X != maxPoint.X)
                        pitPointsList.Add(pointsArray.Skip(leftPoint.X).Take(rightPoint.X - leftPoint.X + 1).ToArray());
                }

                return RemoveSamePit(pitPointsList);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit GetNewPitsBaseMaxPointInPits error.{ex.Message},{ex.StackTrace}");
                return new List<Point[]>();
            }
        }

        private static IEnumerable<Pit> GetPitAttributes(IEnumerable<Point[]> pitEdgePoints)
        {
            try
            {
                // Width is the X distance between the ends, and each height is the deepest Y minus
                // that end's Y. Example: ends at Y 40 and 42 with deepest Y 47 give heights 7 and
                // 5.
                var pitList = pitEdgePoints.Select((Point[] edgePoints) =>
                    new
                    {
                        edgePoints,
                        pitMaxY = edgePoints.Max(o => o.Y)
                    }).
                    Select(a => new Pit
                     {
                         PitWidth = a.edgePoints.Last().X - a.edgePoints[0].X,
                         PitHeightBegin = a.pitMaxY - a.edgePoints[0].Y,
                         PitHeightEnd = a.pitMaxY - a.edgePoints.Last().Y,
                         IsUpward = IsUpperPit(a.edgePoints),
                         PitEdgePoints = a.edgePoints
                     });
                return pitList;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit GetPitAttributes error.{ex.Message},{ex.StackTrace}");
                return new List<Pit>();
            }
        }

        private static RemovePitResult FilletPit(IReadOnlyList<Point> pointsList, IEnumerable<Pit> pitList)
        {
            // Only pits deeper than 2 pixels from both rims, with the middle below both ends, are
            // filled.
            try
            {
                //remove noise
                var tmpPits = pitList.Where(pit =>
                pit.PitHeightBegin > 2 &&
                pit.PitHeightEnd > 2 &&
                pit.IsUpward).ToList();
                int pointsCount = 0;
                // ToArray copies the Point structs, so the caller's list is left as it was. The
                // result is built on the original list and then switched to this copy.
                var pointsArray = pointsList.ToArray();
                //calculate new points and insert them
                for (int i = 0; i < tmpPits.Count; ++i)
                {
                    var pitEdgePoints = tmpPits[i].PitEdgePoints;
                    // RemoveLinePoint nudges long flat runs in the rim-to-rim list before it is
                    // written.
                    var newPointsInPit = ImageTools.GetPointsInTwoPoint(pitEdgePoints[0], pitEdgePoints.Last());
                    RemoveLinePoint(newPointsInPit);

                    int rightBorder = pitEdgePoints.Last().X;
                    int k = 0;
                    //从1开始 pit开始的像素不能增加，否则存在pit开始的像素值改变了的不正常的情况
                    for (int j = pitEdgePoints[0].X + 1; j < rightBorder; ++j)
                    {
                        // Only columns strictly between the rims change, taking Y from successive
                        // list entries starting at 0, and each one adds to InvalidNumber. Example:
                        // rims at 20 and 31 rewrite columns 21 to 30. A short list throws and
                        // returns the original points.
                        pointsArray[j] = new Point(j, newPointsInPit[k].Y);
                        k++;
                        pointsCount++;
                    }
                }
                var navigateToResult = new RemovePitResult(pointsList) { InvalidNumber = pointsCount };
                navigateToResult.ResetPoints(pointsArray);
                return navigateToResult;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit FilletPit error.{ex.Message},{ex.StackTrace}");
                return new RemovePitResult(pointsList);
            }
        }

        private static bool IsOnTheSameSide(IReadOnlyList<Point> points)
        {
            try
            {
                // Fewer than 3 points never count as one-sided.
                var pointNumber = points.Count;
                if (pointNumber < 3)
                {
                    return false;
                }
                const int upSide = 2;
                const int downSide = 1;
                const int line = 0;

                var firstPoint = points[0];
                var lastPoint = points[pointNumber - 1];

                // sameSide stays line until the first checked point off the chord. After that, a
                // point on the other side returns false and points on the chord are ignored. Only
                // indices 1 to Count-3 are checked.
                int sameSide = line;

                //const parameters (1,row) const parameters(column,1)
                if (firstPoint.X == lastPoint.X)
                {
                    // A vertical chord compares X directly, which avoids a division by zero in the
                    // slope.
                    for (int columnIndex = 1; columnIndex < pointNumber - 2; columnIndex++)
                    {
                        int side = line;
                        if (points[columnIndex].X < firstPoint.X)
                        {
                            side = downSide;
                        }
                        if (points[columnIndex].X > firstPoint.X)
                        {
                            side = upSide;
                        }
                        if (sameSide != line)
                        {
                            if (side == line || side == sameSide)
                            {
                                continue;
                            }
                            return false;
                        }
                        if (side != line)
                        {
                            sameSide = side;
                        }
                    }
                    return true;
                }
                if (firstPoint.Y == lastPoint.Y)
                {
                    // Example: ends at Y 10 with inner Y 12, 13 and 12 all lie on the larger-Y
                    // side, so the result is true.
                    for (int rowIndex = 1; rowIndex < pointNumber - 2; rowIndex++)
                    {
                        int side = line;
                        if (points[rowIndex].Y < firstPoint.Y)
                        {
                            side = downSide;
                        }
                        if (points[rowIndex].Y > firstPoint.Y)
                        {
                            side = upSide;
                        }
                        if (sameSide != line)
                        {
                            if (side == line || side == sameSide)
                            {
                                continue;
                            }
                            return false;
                        }
                        if (side != line)
                        {
                            sameSide = side;
                        }
                    }
                    return true;
                }

                //Calculate linear function
                float k = ((float)(firstPoint.Y - lastPoint.Y) / (float)(firstPoint.X - lastPoint.X));
                // The chord is y = kx + b through both ends, and the sign of kx - y + b gives the
                // point's side, with exactly 0 counting as on the chord.
                float b = firstPoint.Y - k * firstPoint.X;
                for (int index = 1; index < pointNumber - 2; index++)
                {
                    int side = line;
                    if (k * points[index].X - points[index].Y + b > 0)
                    {
                        side = downSide;
                    }
                    if (k * points[index].X - points[index].Y + b < 0)
                    {
                        side = upSide;
                    }
                    if (sameSide != line)
                    {
                        if (side == line || side == sameSide)
                        {
                            continue;
                        }
                        return false;
                    }
                    if (side != line)
                    {
                        sameSide = side;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit IsOnTheSameSide error.{ex.Message},{ex.StackTrace}");
                return false;
            }
        }

        private static bool IsUpperPit(IReadOnlyList<Point> points)
        {
            // Looks only at the first, last and middle (Count/2) points. Example: Y 10, 12, 15,
            // 12, 10 gives 15 > 10 for both ends, so true.
            int length = points.Count;
            int yBeginNum = points[0].Y;
            int yEndNum = points[length - 1].Y;
            int yMidNum = points[length / 2].Y;
            return yMidNum > yBeginNum && yMidNum > yEndNum;
        }

        private static IEnumerable<Point[]> RemoveSamePit(IEnumerable<Point[]> pitList)
        {
            try
            {
                // Pits shorter than five points are dropped. A new pit is rejected when a kept pit
                // ends in (first X, last X - 1] or starts in [first X, last X - 1], so order
                // decides which survives. Example: kept 10..20 and new 15..30: 20 lies in (15,
                // 29], so the new pit is dropped.
                var allPitPoints = new List<Point[]>();
                foreach (var pit in pitList)
                {
                    //filter noise
                    if (pit.Length < 5)
                    {
                        continue;
                    }
                    if (allPitPoints.Count > 0)
                    {
                        int minX = pit[0].X;
                        int maxX = pit.Last().X - 1;
                        bool samePitIsExist = false;
                        foreach (var allPitPointsRange in allPitPoints)
                        {
                            int existMinX = allPitPointsRange[0].X;
                            int existMaxX = allPitPointsRange.Last().X;
                            if (existMaxX <= maxX && existMaxX > minX)
                            {
                                samePitIsExist = true;
                                break;
                            }
                            if (existMinX <= maxX && existMinX >= minX)
                            {
                                samePitIsExist = true;
                                break;
                            }
                        }
                        if (!samePitIsExist)
                        {
                            allPitPoints.Add(pit);
                        }
                    }
                    else
                    {
                        allPitPoints.Add(pit);
                    }
                }
                return allPitPoints;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit RemoveSamePit error.{ex.Message},{ex.StackTrace}");
                return new List<Point[]>();
            }
        }

        private static void RemoveLinePoint(IList<Point> pointList)
        {
            try
            {
                // Edits the list in place, passing a run of equal Y to ChangeLinePoints when it
                // spans more than 5 steps. An empty list throws on index 0 and is only logged.
                int pointCount = pointList.Count;
                var currentPoint = pointList[0];
                int beginIndex = 0;
                int endIndex = 0;
                //消除重复填充的情况（接近直线的pit）
                for (int j = 1; j < pointCount; ++j)
                {
                    if (pointList[j].Y == currentPoint.Y)
                    {
                        endIndex++;
                        // A run that reaches the last point is adjusted whatever its length, since
                        // no later Y change would trigger the length check.
                        if (endIndex >= pointCount - 1)
                        {
                            ChangeLinePoints(pointList, beginIndex, endIndex);
                        }
                    }
                    else
                    {
                        if (endIndex - beginIndex > 5)
                        {
                            ChangeLinePoints(pointList, beginIndex, endIndex);
                        }
                        beginIndex = j;
                        endIndex = j;
                        currentPoint = pointList[j];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit RemoveLinePoint error.{ex.Message},{ex.StackTrace}");
            }
        }

        private static void ChangeLinePoints(IList<Point> pointList, int beginIndex, int endIndex)
        {
            try
            {
                // Leaves both ends alone and offsets the inner points by 0, 1, 0, -1, 0, 1 and so
                // on, stepping every span points, where span is a third of the run capped at 6.
                // Example: 0 to 12 gives span 4, so points 1-4 get +0, 5-8 get +1 and 9-11 get +0.
                int add = 0;
                int changeIndex = 0;
                int sign = 1;
                int span = (endIndex - beginIndex) / 3;
                if (span > 6)
                    span = 6;
                for (int i = beginIndex + 1; i < endIndex; ++i)
                {
                    // With span 0 (fewer than three steps), the first pass switches to +1 and
                    // changeIndex never returns to 0, so every inner point gets +1.
                    if (changeIndex == span)
                    {
                        changeIndex = 0;
                        if (add == -1)
                        {
                            sign = -sign;
                            add += sign;
                        }
                        else if (add == 1)
                        {
                            sign = -sign;
                            add += sign;
                        }
                        else
                            add += sign;
                    }
                    pointList[i] = new Point(pointList[i].X, pointList[i].Y + add);
                    changeIndex++;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RemovePit ChangeLinePoints error.{ex.Message},{ex.StackTrace}");
            }
        }
    }
}
