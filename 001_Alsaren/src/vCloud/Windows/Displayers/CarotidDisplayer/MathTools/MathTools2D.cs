/*
 * Static 2D geometry helpers for image-space points: vector differences, least-squares line
 * fitting, cosines between vectors, applying a 2x3 affine matrix to points, bounding ranges and
 * polygon half-plane tests. GetPolygonEdgeLineEquation builds one oriented line per edge through
 * GetLineEquation, and IsIntPolygon takes that list to classify a point. GetImageMapMatrix builds
 * a rotation matrix, maps the image corners with GetRotatedPoint, and shifts the translation
 * column so the rotated image lands in positive coordinates. Most methods catch exceptions, log
 * them and return a zeroed or empty default instead of throwing, so callers must treat zeros as
 * possible failure values. No state is shared between calls.
 */
using Emgu.CV;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.MathTools
{
    /// <summary>
    /// All members are static and keep no fields, so the class never needs to be instantiated or
    /// initialized.
    /// </summary>
    public class MathTools2D
    {
        #region 向量计算
        public static Vector2I GetVector(Vector2I pointStart, Vector2I pointEnd)
        {
            // The vector points from start to end; for example (2,3) to (5,1) gives (3,-2).
            return new Vector2I(pointEnd.X - pointStart.X, pointEnd.Y - pointStart.Y);
        }

        public static Vector2 GetVector(Vector2 pointStart, Vector2 pointEnd)
        {
            return new Vector2(pointEnd.X - pointStart.X, pointEnd.Y - pointStart.Y);
        }
        #endregion

        #region 拟合计算
        /// <summary>
        /// 浮充一条直线
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static double[] CalculateFittedLine(List<Point> points)
        {
            // Stays [0,0] if copying throws, for example on a null list, because the exception is
            // logged and this array is returned.
            double[] slope = new double[2]; //斜率k，截距b

            try
            {

                int count = points.Count;
                // Because Y grows downward, a line that rises on screen gets a negative k.
                var arrayX = new double[count];//图像操作时X正向右，Y正向下
                var arrayY = new double[count];

                for (int i = 0; i < count; i++)
                {
                    arrayX[i] = points[i].X;
                    arrayY[i] = points[i].Y;
                }

                slope = CalculateFittedLine(arrayX, arrayY);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools2D CalculateFittedLine error," + ex.Message + "," + ex.StackTrace);
            }
            return slope;
        }

        /// <summary>
        /// 浮充一条直线
        /// </summary>
        /// <param name="arrayX">横座标点</param>
        /// <param name="arrayY">纵坐标点</param>
        /// <returns></returns>
        public static double[] CalculateFittedLine(double[] arrayX, double[] arrayY)
        {
            try
            {
                double[] slope = new double[2]; //斜率k，截距b
                // Arrays of different lengths return [0,0] without logging; empty arrays make
                // Average throw, which is caught below and also yields [0,0].
                if (arrayX.Length == arrayY.Length)
                {
                    double averX = arrayX.Average();
                    double averY = arrayY.Average();
                    // Ordinary least squares: k = Σ(dx·dy)/Σdx² about the means, and b = ȳ − k·x̄.
                    // For (0,1),(1,3),(2,5) the means are 1 and 3, so k = 4/2 = 2 and b = 3 − 2·1
                    // = 1.
                    slope[0] = CalculateSlope(averX, averY, arrayX, arrayY);
                    slope[1] = averY - slope[0] * averX;
                }
                return slope;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools2D CalculateFittedLine error," + ex.Message + "," + ex.StackTrace);
                return new double[2];
            }
        }

        private static double CalculateSlope(double averX, double averY, double[] arrayX, double[] arrayY)
        {
            try
            {
                double slope = 0;
                if (arrayX.Length == arrayY.Length)
                {
                    // The numerator accumulates the covariance sum and the denominator the spread
                    // of X.
                    double son = 0;
                    double mom = 0;

                    for (int i = 0; i < arrayX.Length; i++)
                    {
                        son += (arrayX[i] - averX) * (arrayY[i] - averY);
                        mom += Math.Pow(arrayX[i] - averX, 2);
                    }
                    // When every X is (nearly) equal the denominator vanishes and 0 is returned
                    // instead of an infinite slope, so a vertical run of points is fitted as the
                    // horizontal line y = averY.
                    if (Math.Abs(mom) < MathToolsBasis.Precision)
                    {
                        return 0;
                    }
                    slope = son / mom;
                }
                return slope;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools2D CalculateSlope error," + ex.Message + "," + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 二维图形计算

        /// <summary>
        /// Averages the coordinates and rounds with Math.Round's default to-even rule, so
        /// (0,0),(5,0) gives X = 2.5, which rounds to 2.
        /// </summary>
        public static Point GetCenterPoint(List<Vector2I> endPointList2D)
        {
            int count = endPointList2D.Count;
            double sumX = 0, sumY = 0;
            for (int i = 0; i < count; i++)
            {
                sumX += endPointList2D[i].X;
                sumY += endPointList2D[i].Y;
            }
            return new Point((int)Math.Round(sumX / count), (int)Math.Round(sumY / count));
        }

        /// <summary>
        /// 获取两向量夹角余弦值
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static double GetCosA2D(Vector2 v1, Vector2 v2)
        {
            //增加特殊情况下判断，两个向量完全重合，直接判定重叠，
            if (v1.Equals(new Vector2(0, 0)))
            {
                // A zero vector has no direction, so it is reported as fully aligned (cosine 1)
                // instead of dividing by zero.
                return 1;
            }
            if (v2.Equals(new Vector2(0, 0)))
            {
                return 1;
            }

            double vLength1 = Math.Sqrt(Math.Abs(v1.X * v1.X + v1.Y * v1.Y));
            double vLength2 = Math.Sqrt(Math.Abs(v2.X * v2.X + v2.Y * v2.Y));

            // Catches lengths that are tiny but not exactly zero, which the equality checks above
            // miss.
            if (Math.Abs(vLength1) < MathToolsBasis.Precision || Math.Abs(vLength2) < MathToolsBasis.Precision)
            {
                return 1;
            }
            // Dot product divided by both lengths: (1,0) and (0,1) give 0, and (1,0) and (-2,0)
            // give -1.
            return (v1.X * v2.X + v1.Y * v2.Y) / (vLength1 * vLength2);
        }

        /// <summary>
        /// 计算两个矢量的余弦值
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        public static double GetCosA2D(Vector2I v1, Vector2I v2)
        {
            //增加特殊情况下判断，两个向量完全重合，直接判定重叠，
            if (v1.Equals(new Vector2I(0, 0)))
            {
                // Same zero-vector rule as the Vector2 overload: treated as aligned.
                return 1;
            }
            if (v2.Equals(new Vector2I(0, 0)))
            {
                return 1;
            }

            double vLength1 = Math.Sqrt(Math.Abs(v1.X * v1.X + v1.Y * v1.Y));
            double vLength2 = Math.Sqrt(Math.Abs(v2.X * v2.X + v2.Y * v2.Y));

            if (Math.Abs(vLength1) < MathToolsBasis.Precision || Math.Abs(vLength2) < MathToolsBasis.Precision)
            {
                return 1;
            }
            // Same formula as the floating overload; the products are formed from the integer
            // components before division by the double lengths.
            return (v1.X * v2.X + v1.Y * v2.Y) / (vLength1 * vLength2);
        }

        /// <summary>
        /// 旋转矩阵转换点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="mapMatrix"></param>
        /// <returns></returns>
        public static Vector2 GetRotatedPoint(Point point, Matrix<double> mapMatrix)
        {
            try
            {
                // The matrix is read as a 2x3 affine map [a00 a01 b00; a10 a11 b01], so x' = a00·x
                // + a01·y + b00 and y' = a10·x + a11·y + b01.
                double a00 = mapMatrix[0, 0];
                double a01 = mapMatrix[0, 1];
                double a10 = mapMatrix[1, 0];
                double a11 = mapMatrix[1, 1];
                double b00 = mapMatrix[0, 2];
                double b01 = mapMatrix[1, 2];

                int x1 = point.X;
                int y1 = point.Y;

                double x2 = a00 * x1 + a01 * y1 + b00;
                // Positive results go through GetUpperInt and zero or negative ones through
                // GetLowerInt, so the returned Vector2 holds integer values.
                int x22 = x2 > 0 ? MathToolsBasis.GetUpperInt(x2) : MathToolsBasis.GetLowerInt(x2);

                double y2 = a10 * x1 + a11 * y1 + b01;
                int y22 = y2 > 0 ? MathToolsBasis.GetUpperInt(y2) : MathToolsBasis.GetLowerInt(y2);

                return new Vector2(x22, y22);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools2D GetRotatedPoint error," + ex.Message + "," + ex.StackTrace);
                // On failure, such as a matrix smaller than 2x3, the input point is returned
                // unmapped.
                return new Vector2(point.X, point.Y);
            }
        }

        /// <summary>
        /// 将Vector2I转换为Point
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static List<Point> ChangeVector2IToPoint(List<Vector2I> points)
        {
            // An empty input gets a fresh empty list; a null list throws at Count because nothing
            // here catches it.
            if (points.Count == 0)
            {
                return new List<Point>();
            }
            List<Point> cutPoints = new List<Point>();
            foreach (var point in points)
            {
                cutPoints.Add(new Point(point.X, point.Y));
            }
            return cutPoints;
        }

        /// <summary>
        /// 旋转矩阵转换点列
        /// </summary>
        /// <param name="pointList"></param>
        /// <param name="mapMatrix"></param>
        /// <returns></returns>
        public static List<Vector2> GetRotatedPoints(List<Point> pointList, Matrix<double> mapMatrix)
        {
            try
            {
                // The coefficients are read once and reused for every point, with the same integer
                // rounding as GetRotatedPoint.
                double a00 = mapMatrix[0, 0];
                double a01 = mapMatrix[0, 1];
                double a10 = mapMatrix[1, 0];
                double a11 = mapMatrix[1, 1];
                double b00 = mapMatrix[0, 2];
                double b01 = mapMatrix[1, 2];

                List<Vector2> listPoints = new List<Vector2>();

                foreach (Point point in pointList)
                {
                    int x1 = point.X;
                    int y1 = point.Y;

                    double x2 = a00 * x1 + a01 * y1 + b00;
                    int x22 = x2 > 0 ? MathToolsBasis.GetUpperInt(x2) : MathToolsBasis.GetLowerInt(x2);

                    double y2 = a10 * x1 + a11 * y1 + b01;
                    int y22 = y2 > 0 ? MathToolsBasis.GetUpperInt(y2) : MathToolsBasis.GetLowerInt(y2);

                    listPoints.Add(new Vector2(x22, y22));
                }
                return listPoints;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools2D GetRotatedPoint error," + ex.Message + "," + ex.StackTrace);
                // Any failure discards the points already mapped and returns an empty list, never
                // a partial one.
                return new List<Vector2>();
            }
        }

        /// <summary>
        /// 获取坐标范围
        /// </summary>
        /// <param name="endPointList2"></param>
        /// <returns></returns>
        public static CoordinateRange GetCoordinateRange(List<Vector2> endPointList2)
        {
            // The sentinels start inverted, so an empty list returns MinX = int.MaxValue and MaxX
            // = int.MinValue, a range with min above max.
            double minY = int.MaxValue, minX = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            for (int i = 0; i < endPointList2.Count; i++)
            {
                //X值
                if (endPointList2[i].X < minX)
                {
                    minX = endPointList2[i].X;
                }
                if (endPointList2[i].X > maxX)
                {
                    maxX = endPointList2[i].X;
                }
                //Y值
                if (endPointList2[i].Y < minY)
                {
                    minY = endPointList2[i].Y;
                }
                if (endPointList2[i].Y > maxY)
                {
                    maxY = endPointList2[i].Y;
                }
            }
            return new CoordinateRange()
            {
                MinX = minX,
                MinY = minY,
                MaxX = maxX,
                MaxY = maxY,
            };
        }

        /// <summary>
        /// 获取顶点位置索引
        /// </summary>
        /// <param name="endPointList2"></param>
        /// <returns></returns>
        public static int GetTopPointIndex(List<Vector2> endPointList2)
        {
            int count = endPointList2.Count;
            if (count == 0)
            {
                // An empty list also yields 0, which is not a valid index there.
                return 0;
            }
            int returnValue = 0;
            // The smallest Y is the topmost point in image coordinates; the strict comparison
            // keeps the first index on ties.
            double top = int.MaxValue;
            for (int i = 0; i < count; i++)
            {
                if (endPointList2[i].Y < top)
                {
                    returnValue = i;
                    top = endPointList2[i].Y;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 获取多边型的边方程
        /// </summary>
        /// <param name="imagePointList"></param>
        /// <returns></returns>
        public static List<LineEquation> GetPolygonEdgeLineEquation(List<Vector2I> imagePointList)
        {
            try
            {
                List<LineEquation> polygonEdgeLines = new List<LineEquation>();
                int count = imagePointList.Count;
                // With exactly two vertices the other point lies on the edge itself, so no line is
                // flipped and two lines are returned; IsIntPolygon treats that as too few.
                if (count < 2)
                {
                    return new List<LineEquation>();
                }
                // Edge i runs from the previous vertex (wrapping to the last for i = 0) to vertex
                // i, and the test point is the vertex two places back, wrapping as well.
                for (int i = 0; i < count; i++)
                {
                    LineEquation lineEquation =
                        GetLineEquation(i == 0 ? imagePointList[count - 1] : imagePointList[i - 1], imagePointList[i]);
                    Vector2I otherPoint = i == 0 ? imagePointList[count - 2] :
                        i == 1 ? imagePointList[count - 1] : imagePointList[i - 2];
                    // The line is negated when that other vertex gives a negative value, so the
                    // polygon's side of every edge evaluates non-negative. For the triangle
                    // (0,0),(4,0),(0,4) this gives x = 0, y = 0 and −x − y + 4 = 0, all positive
                    // at the opposite vertex.
                    if (lineEquation.A * otherPoint.X + lineEquation.B * otherPoint.Y + lineEquation.C < 0)
                    {
                        lineEquation = new LineEquation()
                        {
                            A = -lineEquation.A,
                            B = -lineEquation.B,
                            C = -lineEquation.C
                        };
                    }
                    polygonEdgeLines.Add(lineEquation);
                }
                return polygonEdgeLines;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools2D GetPolygonEdgeLineEquation error," + ex.Message + "," + ex.StackTrace);
                return new List<LineEquation>();
            }
        }

        /// <summary>
        /// 根据两点计算方程
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static LineEquation GetLineEquation(Vector2I point1, Vector2I point2)
        {
            try
            {
                // Identical points give the all-zero line, which evaluates to 0 for every point; a
                // polygon with a repeated consecutive vertex therefore reports any point not
                // outside as on an edge.
                if (Math.Abs(point1.X - point2.X) < MathToolsBasis.Precision &&
                    Math.Abs(point1.Y - point2.Y) < MathToolsBasis.Precision)
                {
                    return new LineEquation
                    {
                        A = 0,
                        B = 0,
                        C = 0
                    };
                }
                // A vertical line is written as x − x1 = 0.
                if (Math.Abs(point1.X - point2.X) < MathToolsBasis.Precision)
                {
                    return new LineEquation
                    {
                        A = 1,
                        B = 0,
                        C = -point1.X
                    };
                }
                // A horizontal line is written as y − y1 = 0.
                if (Math.Abs(point1.Y - point2.Y) < MathToolsBasis.Precision)
                {
                    return new LineEquation
                    {
                        A = 0,
                        B = 1,
                        C = -point1.Y
                    };
                }
                // Otherwise y = kx + c is stored as kx − y + c = 0, with k computed in float;
                // (0,1),(2,5) gives k = 2, c = 1, so 2x − y + 1 = 0.
                var k = (float)(point1.Y - point2.Y) / (point1.X - point2.X);
                var c = point1.Y - k * point1.X;
                return new LineEquation
                {
                    A = k,
                    B = -1,
                    C = c
                };
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools2D GetLineEquation error," + ex.Message + "," + ex.StackTrace);
                return new LineEquation
                {
                    A = 0,
                    B = 0,
                    C = 0
                };
            }
        }

        /// <summary>
        /// 判断点在多边形内
        /// </summary>
        /// <param name="point"></param>
        /// <param name="polygonEdgeLines"></param>
        /// <returns></returns>
        public static int IsIntPolygon(Vector2I point, List<LineEquation> polygonEdgeLines)
        {
            int count = polygonEdgeLines.Count;
            // Fewer than three edges return 0, the same code as a point on an edge.
            if (count < 3)
            {
                return 0;
            }
            bool onEdge = false;
            for (int i = 0; i < count; i++)
            {
                double value = polygonEdgeLines[i].A * point.X + polygonEdgeLines[i].B * point.Y + polygonEdgeLines[i].C;
                // Each edge line is evaluated at the point; a value below
                // MathToolsBasis.NegPrecision on any edge puts it outside, and -1 is returned at
                // once.
                if (value < MathToolsBasis.NegPrecision)
                {
                    return -1;
                }
                // A point on one edge is remembered, and the remaining edges are still checked.
                if (Math.Abs(value) < MathToolsBasis.Precision)
                {
                    onEdge = true;
                }
            }
            // 1 means strictly inside, 0 on at least one edge, -1 outside. With the triangle
            // above, (1,1) gives 1, (0,2) gives 0 and (5,5) gives -1.
            return onEdge ? 0 : 1;
        }

        /// <summary>
        /// 获取两点距离
        /// </summary>
        /// <param name="pointA"></param>
        /// <param name="pointB"></param>
        /// <returns></returns>
        public static double GetTwoPointDistance(Vector2I pointA, Vector2I pointB)
        {
            int x = pointA.X - pointB.X;
            int y = pointA.Y - pointB.Y;
            // Euclidean distance from integer differences; (0,0) and (3,4) give 5.
            return Math.Sqrt(x * x + y * y);
        }
        #endregion

        #region 图像配准映射相关
        public static List<Point> GetImageEndPoint(Size imageSize)
        {
            // The corners go clockwise on screen from top-left and use Width−1 and Height−1 as the
            // last pixel indices; a 100x50 image gives (0,0),(99,0),(99,49),(0,49).
            return new List<Point>()
            {
                new Point(0,0),new Point(imageSize.Width-1,0),
                new Point(imageSize.Width-1,imageSize.Height-1),new Point(0,imageSize.Height-1)
            };
        }

        /// <summary>
        /// 根据中心点转动角度及图像大小，构造图像映射矩阵，并计算矩阵图像左上角偏移量
        /// </summary>
        /// <param name="center"></param>
        /// <param name="rotateAngle"></param>
        /// <param name="imageSrcSize"></param>
        /// <returns></returns>
        public static Matrix<double> GetImageMapMatrix(Point center, double rotateAngle, Size imageSrcSize)
        {

            List<Point> endPoints = GetImageEndPoint(imageSrcSize);
            Matrix<double> mapMatrix = new Matrix<double>(2, 3);
            // Emgu's wrapper of OpenCV fills a 2x3 rotation about center with scale 1; OpenCV
            // takes the angle in degrees, with positive values rotating counterclockwise.
            CvInvoke.GetRotationMatrix2D(center, rotateAngle, 1, mapMatrix);
            List<Vector2> endPointsNew = new List<Vector2>();
            foreach (Point point in endPoints)
            {
                // The corners must be mapped before the translation column is changed below,
                // because GetRotatedPoint reads that column.
                endPointsNew.Add(MathTools2D.GetRotatedPoint(point, mapMatrix));
            }
            // The smallest rotated corner coordinates minus 1 give the shift; if the minimum
            // rotated X is -20, imageSrcX is -21.
            double imageSrcX = endPointsNew.Min(o => o.X) - 1;
            double imageSrcY = endPointsNew.Min(o => o.Y) - 1;
            // Subtracting the shift from the translation moves that smallest corner to 1 on each
            // axis, so -20 becomes -20 + 21 = 1 and no rotated corner falls at a negative
            // coordinate.
            mapMatrix[0, 2] = mapMatrix[0, 2] - imageSrcX;
            mapMatrix[1, 2] = mapMatrix[1, 2] - imageSrcY;
            return mapMatrix;
        }
        #endregion
    }
}
