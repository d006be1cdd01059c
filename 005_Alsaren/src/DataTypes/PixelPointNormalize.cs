/*
 * Converts point lists between pixel coordinates and coordinates relative to a bounding rectangle,
 * where 0 is the rectangle's left or top edge and 1 its right or bottom edge. It also flips
 * normalized points horizontally or vertically. Two-column arrays hold X and Y; four-column arrays
 * add a top and a bottom border Y, both scaled by the height. Normalize followed by the matching
 * Convert method with the same bounds gives back the pixel points up to rounding.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataTypes
{
    internal static class PixelPointNormalize
    {
        public static double[,] Normalize(this IList<IntPoint> points, IntRect bounds)
        {
            // Worked example: bounds X=100, Y=50, Width=200, Height=100 and point (150, 75) give
            // (50 × 0.005, 25 × 0.01) = (0.25, 0.25). Because 1.0 is a double, the division is
            // floating point, so a zero width or height gives an infinite factor instead of
            // throwing.
            double normalizeX = 1.0/bounds.Width;
            double normalizeY = 1.0/bounds.Height;
            var newPoints = new double[points.Count, 2];

            for (var i = 0; i < points.Count; i++)
            {
                var intPoint = points[i];
                newPoints[i, 0] = (intPoint.X - bounds.X)*normalizeX;
                newPoints[i, 1] = (intPoint.Y - bounds.Y)*normalizeY;
            }
            return newPoints;
        }

        public static double[,] Normalize(this IList<PleuralLinePoint> points, IntRect bounds)
        {
            double normalizeX = 1.0 / bounds.Width;
            double normalizeY = 1.0 / bounds.Height;
            
            var newPoints = new double[points.Count, 4];

            for (var i = 0; i < points.Count; i++)
            {
                var intPoint = points[i];
                newPoints[i, 0] = (intPoint.X - bounds.X) * normalizeX;
                newPoints[i, 1] = (intPoint.Y - bounds.Y) * normalizeY;
                // Both border values are measured from the rectangle's top and scaled by its
                // height, the same way as Y.
                newPoints[i, 2] = (intPoint.TopBorderY - bounds.Y) * normalizeY;
                newPoints[i, 3] = (intPoint.BottomBorderY - bounds.Y) * normalizeY;
            }
            return newPoints;
        }

        public static List<IntPoint> ConvertToPoints(this double[,] normalizePoints, IntRect bounds)
        {
            var rowCount = normalizePoints.GetLength(0);
            // An empty array is accepted whatever its column count, so the double[0, 0] that
            // Reverse returns for empty input converts to an empty list.
            if (rowCount == 0)
            {
                return new List<IntPoint>();
            }
            if (normalizePoints.GetLength(1) != 2)
            {
                throw new ArgumentException("normalizePoints");
            }
            var points = new List<IntPoint>(rowCount);
            for (int i = 0; i < rowCount; i++)
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // one, so a product of 50.5 becomes 50 and 51.5 becomes 52. A NaN or out-of-range
                // product throws OverflowException.
                int x = bounds.X + Convert.ToInt32(normalizePoints[i, 0] * bounds.Width);
                int y = bounds.Y + Convert.ToInt32(normalizePoints[i, 1] * bounds.Height);
                points.Add(new IntPoint(x, y));
            }
            return points;
        }

        public static List<PleuralLinePoint> ConvertToPleuralLinePoints(this double[,] normalizePoints, IntRect bounds)
        {
            var rowCount = normalizePoints.GetLength(0);
            if (rowCount == 0)
            {
                return new List<PleuralLinePoint>();
            }
            if (normalizePoints.GetLength(1) != 4)
            {
                throw new ArgumentException("normalizePoints");
            }
            var points = new List<PleuralLinePoint>(rowCount);
            for (int i = 0; i < rowCount; i++)
            {
                int x = bounds.X + Convert.ToInt32(normalizePoints[i, 0] * bounds.Width);
                int y = bounds.Y + Convert.ToInt32(normalizePoints[i, 1] * bounds.Height);
                int topBorderY  = bounds.Y + Convert.ToInt32(normalizePoints[i, 2] * bounds.Height);
                int bottomBorderY = bounds.Y + Convert.ToInt32(normalizePoints[i, 3] * bounds.Height);
                PleuralLinePoint onePoint = new PleuralLinePoint(x, y, topBorderY, bottomBorderY);
                points.Add(onePoint);
            }
            return points;
        }

        /// <summary>
        /// Reverse the sequence of points, as the curve on screen has changed direction.
        /// It was adjusted by user to fit for the scanning direction.
        /// </summary>
        /// <param name="normalizePoints"></param>
        /// <param name="upDown"></param>
        /// <param name="leftRight"></param>
        public static double[,] Reverse(this double[,] normalizePoints, bool upDown, bool leftRight)
        {
            var rowCount = normalizePoints.GetLength(0);
            if (rowCount == 0)
            {
                return new double[0, 0];
            }
            var colCount = normalizePoints.GetLength(1);
            if (colCount != 2)
            {
                throw new ArgumentException("normalizePoints");
            }
            var newPoints = new double[rowCount, colCount];

            for (var i = 0; i < rowCount; i++)
            {
                // With leftRight the row order is reversed and X is mirrored (x becomes 1 − x);
                // with upDown Y is mirrored. For example, [(0.1, 0.2), (0.4, 0.5)] with leftRight
                // only becomes [(0.6, 0.5), (0.9, 0.2)], so X still increases along the rows. The
                // input array is left unchanged.
                var row = leftRight ? rowCount - 1 - i : i;
                newPoints[row, 0] = leftRight ? 1 - normalizePoints[i, 0] : normalizePoints[i, 0];
                newPoints[row, 1] = upDown ? 1 - normalizePoints[i, 1] : normalizePoints[i, 1];
            }
            return newPoints;
        }

        /// <summary>
        /// 翻转四个坐标点（静息胸膜线用）
        /// </summary>
        /// <param name="normalizePoints"></param>
        /// <param name="upDown"></param>
        /// <param name="leftRight"></param>
        /// <returns></returns>
        public static double[,] ReversePleuralLinePoint(this double[,] normalizePoints, bool upDown, bool leftRight)
        {
            var rowCount = normalizePoints.GetLength(0);
            if (rowCount == 0)
            {
                return new double[0, 0];
            }
            var colCount = normalizePoints.GetLength(1);
            if (colCount != 4)
            {
                throw new ArgumentException("normalizePoints");
            }
            var newPoints = new double[rowCount, colCount];

            for (var i = 0; i < rowCount; i++)
            {
                var row = leftRight ? rowCount - 1 - i : i;
                newPoints[row, 0] = leftRight ? 1 - normalizePoints[i, 0] : normalizePoints[i, 0];
                newPoints[row, 1] = upDown ? 1 - normalizePoints[i, 1] : normalizePoints[i, 1];
                // On a vertical flip the borders swap as well as mirror, so the top column still
                // holds the smaller value: top 0.3 and bottom 0.6 become top 0.4 and bottom 0.7.
                newPoints[row, 2] = upDown ? 1 - normalizePoints[i, 3] : normalizePoints[i, 2];
                newPoints[row, 3] = upDown ? 1 - normalizePoints[i, 2] : normalizePoints[i, 3];
            }
            return newPoints;
        }
    }
}
