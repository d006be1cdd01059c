/*
 * Slices a box-shaped volume with a plane and turns the cut into a flat 2D frame, where the box's
 * corners sit at integer indices 0..Length-1 on each axis. GetModelSliceType classifies the three
 * defining points. GetIntersectionOfPlaneAndModel returns the cut's corner points: a fixed
 * rectangle for axis-aligned cuts, or clipped cube edges otherwise. GetOne2DPlaneBasicPoints picks
 * an origin and two axis points among them, and ChangePlaneBasic3DPointTo2D,
 * GetRotatedImageEndPoints and SortEndPointClockwise give those points 2D positions in a fixed
 * order. GetCoordinateTransformationParameter then derives the matrices that Change2DTo3D uses to
 * map a 2D pixel back into the volume. Every member is static and keeps no state; data moves only
 * through arguments and return values.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities;

namespace vCloud.Windows.Displayers.CarotidDisplayer.MathTools
{
    /// <summary>
    /// 立体计算常用工具
    /// </summary>
    public class MathTools3D
    {

        /// <summary>
        /// Builds the plane A*x+B*y+C*z+D=0 through three double-precision points. Collinearity is
        /// judged by IsParallel on the points rounded to integers, so distinct points that round
        /// onto one line are also rejected. Any rejection or exception yields the all-zero plane,
        /// which callers can recognise by A=B=C=0.
        /// </summary>
        public static PlaneEquation GetPlaneEquation(Vector3D point1, Vector3D point2, Vector3D point3)
        {

            try
            {
                //判断共面的三个点，
                //计算如下的A*x*+ B*y + C*z+D=0
                if (IsParallel(point1, point2, point3))
                {
                    // Collinear or coincident points do not define a plane, so no normal can be
                    // formed from them.
                    Logger.WriteLineError("MathTools3D GetPlaneEquation, three points is in one line.");
                    return new PlaneEquation(){A = 0,B =0,C=0,D=0};
                }
                double xS = point1.X;
                double yS = point1.Y;
                double zS = point1.Z;
                double xE = point2.X;
                double yE = point2.Y;
                double zE = point2.Z;
                double xI = point3.X;
                double yI = point3.Y;
                double zI = point3.Z;
                // A, B and C are the x, y and z components of the cross product (P2-P1)x(P3-P1),
                // i.e. the plane normal. For (0,0,0), (1,0,0) and (0,1,0) this gives A=0, B=0,
                // C=1, which is the plane z=0.
                double parameterA = yS*(zE - zI) + yE*(zI - zS) + yI*(zS - zE);
                double parameterB = zS*(xE - xI) + zE*(xI - xS) + zI*(xS - xE);
                double parameterC = xS*(yE - yI) + xE*(yI - yS) + xI*(yS - yE);
                // D is the negated determinant of the 3x3 matrix whose rows are the three points,
                // which makes each input point satisfy the equation; for the z=0 example above,
                // D=0.
                double parameterD = -xS*(yE*zI - yI*zE) - xE*(yI*zS - yS*zI) - xI*(yS*zE - yE*zS);
                return new PlaneEquation() {A = parameterA,B = parameterB,C = parameterC,D = parameterD};
            }
            catch (Exception ex)
            {
                // Logs message and stack trace, then returns the same all-zero plane as the
                // collinear case, so callers see a single failure value.
                Logger.WriteLineError("MathTools3D GetPlaneEquation error," + ex.Message + "," + ex.StackTrace);
                return new PlaneEquation() { A = 0, B = 0, C = 0, D = 0 };
            }
        }

        /// <summary>
        /// Returns |A*x+B*y+C*z+D| / sqrt(A^2+B^2+C^2). For example, point (0,0,5) and plane z=0
        /// (A=B=D=0, C=1) give 5/1 = 5.
        /// </summary>
        public static double GetPointToPlaneDistance(Vector3I point, PlaneEquation plane)
        {
            double dTemp = point.X*plane.A + point.Y*plane.B + point.Z*plane.C + plane.D;
            dTemp = Math.Abs(dTemp);
            // A point whose substituted value is below the tolerance is treated as lying on the
            // plane, so the distance is 0 and the normal is not computed.
            if (dTemp < MathToolsBasis.Precision)
            {
                return 0;
            }
            double parameters = plane.A*plane.A + plane.B*plane.B + plane.C*plane.C;
            // The squared normal length is tested here, before the square root; a degenerate
            // (all-zero) plane returns 0 instead of dividing by zero.
            if (Math.Abs(parameters) < MathToolsBasis.Precision)
            {
                return 0;
            }
            parameters = Math.Sqrt(parameters);
            double dDistance = dTemp/parameters;
            return dDistance;
        }
        
        /// <summary>
        /// Integer-point variant of the plane builder. It uses the same cross-product and
        /// determinant formulas and the same all-zero result for collinear input or exceptions.
        /// </summary>
        public static PlaneEquation GetPlaneEquation(Vector3I point1, Vector3I point2, Vector3I point3)
        {
            try
            {
                //判断共面的三个点，
                //计算如下的A*x*+ B*y + C*z+D=0
                if (IsParallel(point1, point2, point3))
                {
                    Logger.WriteLineError("MathTools3D GetPlaneEquation, three points is in one line.");
                    return new PlaneEquation() { A = 0, B = 0, C = 0, D = 0 };
                }
                int xS = point1.X;
                int yS = point1.Y;
                int zS = point1.Z;
                int xE = point2.X;
                int yE = point2.Y;
                int zE = point2.Z;
                int xI = point3.X;
                int yI = point3.Y;
                int zI = point3.Z;
                // Every product on the right side is evaluated in int arithmetic and converted to
                // double only when assigned, so the intermediate values must fit in an int.
                double parameterA = yS*(zE - zI) + yE*(zI - zS) + yI*(zS - zE);
                double parameterB = zS*(xE - xI) + zE*(xI - xS) + zI*(xS - xE);
                double parameterC = xS*(yE - yI) + xE*(yI - yS) + xI*(yS - yE);
                double parameterD = -xS*(yE*zI - yI*zE) - xE*(yI*zS - yS*zI) - xI*(yS*zE - yE*zS);
                return new PlaneEquation() { A = parameterA, B = parameterB, C = parameterC, D = parameterD };
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("MathTools3D GetPlaneEquation error," + ex.Message + "," + ex.StackTrace);
                return new PlaneEquation() { A = 0, B = 0, C = 0, D = 0 };
            }
        }

        /// <summary>
        /// Tests whether three integer points lie on one line, which includes any two of them
        /// coinciding. v1=p2-p1 and v2=p2-p3 are parallel exactly when all three 2x2 minors of
        /// their cross product vanish. Example: (0,0,0), (1,1,1), (2,2,2) give v1=(1,1,1) and
        /// v2=(-1,-1,-1), all minors 0, so the result is true.
        /// </summary>
        public static bool IsParallel(Vector3I p1, Vector3I p2, Vector3I p3)
        {
            //排除直线和点重复的情况
            Vector3I v1 = new Vector3I(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z); 
            Vector3I v2 = new Vector3I(p2.X - p3.X, p2.Y - p3.Y, p2.Z - p3.Z);
            // tmpx, tmpy and tmpz are the components of v1 x v2 up to sign and order; only their
            // magnitudes are tested, so the sign does not matter.
            int tmpx = v1.X * v2.Y - v1.Y * v2.X;
            int tmpy = v1.X * v2.Z - v1.Z * v2.X;
            int tmpz = v1.Y * v2.Z - v1.Z * v2.Y;
            return (Math.Abs(tmpx) < MathToolsBasis.Precision) && (Math.Abs(tmpy) < MathToolsBasis.Precision) && (Math.Abs(tmpz) < MathToolsBasis.Precision);
        }

        /// <summary>
        /// Rounds each coordinate with Math.Round, which by default sends midpoints to the even
        /// integer (2.5 becomes 2, 3.5 becomes 4), and then runs the integer collinearity test.
        /// </summary>
        public static bool IsParallel(Vector3D point1, Vector3D point2, Vector3D point3)
        {
            var p1 = new Vector3I((int)Math.Round(point1.X), (int)Math.Round(point1.Y), (int)Math.Round(point1.Z));
            var p2 = new Vector3I((int)Math.Round(point2.X), (int)Math.Round(point2.Y), (int)Math.Round(point2.Z));
            var p3 = new Vector3I((int)Math.Round(point3.X), (int)Math.Round(point3.Y), (int)Math.Round(point3.Z));
            return IsParallel(p1,p2,p3);
        }

        /// <summary>
        /// 输入一个二维数组点空间上的坐标矩阵，由二维坐标转化为三维坐标
        /// </summary>
        /// <param name="point2D"></param>
        /// <param name="coordinateTransformation3D"></param>
        /// <returns></returns>
        public static Vector3D Change2DTo3D(System.Drawing.Point point2D, CoordinateTransformation3D coordinateTransformation3D)
        {
            // Maps a 2D pixel (u,v) to 3D as R*(u,v,0)+T. Only the first two entries of each row
            // of the row-major 3x3 RotationMatrix are read (indices 0,1; 3,4; 6,7); entries 2, 5
            // and 8 play no part. The arrays must hold at least 9 and 3 elements, as
            // GetCoordinateTransformationParameter allocates them.
            double px = coordinateTransformation3D.RotationMatrix[0];
            double qx = coordinateTransformation3D.RotationMatrix[1];

            double py = coordinateTransformation3D.RotationMatrix[3];
            double qy = coordinateTransformation3D.RotationMatrix[4];

            double pz = coordinateTransformation3D.RotationMatrix[6];
            double qz = coordinateTransformation3D.RotationMatrix[7];

            double tx = coordinateTransformation3D.TranslationMatrix[0];
            double ty = coordinateTransformation3D.TranslationMatrix[1];
            double tz = coordinateTransformation3D.TranslationMatrix[2];
            // Example: RotationMatrix[0]=1, RotationMatrix[4]=1, the other read entries 0, and
            // translation (10,20,30) map pixel (3,4) to (13,24,30).
            double x = px*point2D.X + qx*point2D.Y + tx;
            double y = py*point2D.X + qy*point2D.Y + ty;
            double z = pz*point2D.X + qz*point2D.Y + tz;
            return new Vector3D(x, y, z);
        }

        /// <summary>
        /// 求线段与面的交点，若线段在面上，返回线段的两个点，若线段或线段的某一个点在面上，返回线段或交点的那个点，若无交点返回空列表
        /// </summary>
        /// <param name="endPoint1"></param>
        /// <param name="endPoint2"></param>
        /// <param name="planeEquation"></param>
        /// <returns></returns>
        public static List<Vector3D> GetIntersectionOfLineAndPlane(Vector3I endPoint1, Vector3I endPoint2, PlaneEquation planeEquation)
        {
            // Classifies the segment by substituting both endpoints into the plane equation. Both
            // values near zero means the whole segment lies in the plane, so both endpoints are
            // returned; one near zero returns that endpoint; opposite signs return one computed
            // crossing point; the same sign returns an empty list. The four conditions exclude
            // each other, so at most two points come back.
            var a = planeEquation.A;
            var b = planeEquation.B;
            var c = planeEquation.C;
            var d = planeEquation.D;
            var intersectionPointList = new List<Vector3D>();
            double dis1 = a*endPoint1.X + b*endPoint1.Y + c*endPoint1.Z + d; //采用点代入法判断平面两侧点的位置，下面不为0使用乘法是避免除法
            double dis2 = a*endPoint2.X + b*endPoint2.Y + c*endPoint2.Z + d;
            if (Math.Abs(dis1) < MathToolsBasis.Precision && Math.Abs(dis2) < MathToolsBasis.Precision)
            {
                intersectionPointList.Add(new Vector3D(endPoint1.X,endPoint1.Y,endPoint1.Z)); //线段在平面上
                intersectionPointList.Add(new Vector3D(endPoint2.X, endPoint2.Y, endPoint2.Z));
            }
            if (Math.Abs(dis1) < MathToolsBasis.Precision && Math.Abs(dis2) >= MathToolsBasis.Precision)
            {
                intersectionPointList.Add(new Vector3D(endPoint1.X, endPoint1.Y, endPoint1.Z)); //线段的端点在平面上
            }
            if (Math.Abs(dis1) >= MathToolsBasis.Precision && Math.Abs(dis2) < MathToolsBasis.Precision)
            {
                intersectionPointList.Add(new Vector3D(endPoint2.X, endPoint2.Y, endPoint2.Z)); //线段的端点在平面上
            }
            // The sign test on the product catches a crossing without dividing; both values are
            // already known to exceed the tolerance, so neither endpoint is on the plane.
            if (Math.Abs(dis1) >= MathToolsBasis.Precision && Math.Abs(dis2) >= MathToolsBasis.Precision && dis1 * dis2 < 0) //线段与平面相交
            {
                int x1 = endPoint1.X;
                int y1 = endPoint1.Y;
                int z1 = endPoint1.Z;
                int x2 = endPoint2.X;
                int y2 = endPoint2.Y;
                int z2 = endPoint2.Z;
                // u equals dis1-dis2 and cannot be zero here, because dis1 and dis2 have opposite
                // signs.
                var u = a*x1 - a*x2 + b*y1 - b*y2 + c*z1 - c*z2;
                // Each coordinate is the parametric point P1 + t*(P2-P1) with t =
                // dis1/(dis1-dis2), expanded. Example: plane z=0, P1=(1,2,-1) and P2=(3,4,3) give
                // u=-4 and the point (1.5, 2.5, 0), i.e. t=0.25.
                var x = -(d*x1 - d*x2 + b*x1*y2 - b*x2*y1 + c*x1*z2 - c*x2*z1)/u;
                var y = -(d*y1 - d*y2 - a*x1*y2 + a*x2*y1 + c*y1*z2 - c*y2*z1)/u;
                var z = -(d*z1 - d*z2 - a*x1*z2 + a*x2*z1 - b*y1*z2 + b*y2*z1)/u;
                intersectionPointList.Add(new Vector3D(x,y,z)); //计算交点
            }
            return intersectionPointList;
        }

        /// <summary>
        /// 去除重复点
        /// </summary>
        /// <param name="endPointListSrc"></param>
        /// <returns></returns>
        public static List<Vector3D> RemoveRepeatingPoint(List<Vector3D> endPointListSrc)
        {
            // Returns each input point once, keeping the first occurrence in input order. Equality
            // is IsEqualVector3D, so points accepted by that comparison collapse into the one
            // listed first. An empty input returns an empty list; the input list is not modified.
            var distinctEndPointList = new List<Vector3D>();
            for (int i = 0; i < endPointListSrc.Count; i++)
            {
                foreach (Vector3D tmpPoint in endPointListSrc)
                {
                    if (distinctEndPointList.Count == 0)
                    {
                        distinctEndPointList.Add(tmpPoint);
                    }
                    else
                    {
                        bool alreadyListed = false;
                        foreach (var distinctPoint in distinctEndPointList)
                        {
                            // A point is added only when no point already kept matches it.
                            if(IsEqualVector3D(tmpPoint,distinctPoint))
                            {
                                alreadyListed = true;
                                break;
                            }
                        }
                        if(!alreadyListed)
                        {
                            distinctEndPointList.Add(tmpPoint);
                        }
                    }
                }
            }
            return distinctEndPointList;

        }
        

        /// <summary>
        /// 获取正方体的12条边
        /// </summary>
        /// <param name="modelSize"></param>
        /// <returns></returns>
        public static List<LineSegment3I> GetModelAllEdge(ModelSize modelSize)
        {
            // Returns the 12 edges of the box whose corners lie at 0 and Length-1 on each axis.
            // p0..p3 lie on the z=0 face and p4..p7 on the z=Length-1 face. The first four edges
            // bound the far-z face, the next four join the two faces along z, and the last four
            // bound the z=0 face. Example: size 3x4x5 puts p5 at (2,3,4).
            var modelAllEdgeList = new List<LineSegment3I>();
            var p7 = new Vector3I(0, 0, modelSize.ModelLengthZ - 1);
            var p6 = new Vector3I(0, modelSize.ModelLengthY - 1, modelSize.ModelLengthZ - 1);
            var p5 = new Vector3I(modelSize.ModelLengthX - 1, modelSize.ModelLengthY - 1, modelSize.ModelLengthZ - 1);
            var p4 = new Vector3I(modelSize.ModelLengthX - 1, 0, modelSize.ModelLengthZ - 1);
            var p3 = new Vector3I(0, 0, 0);
            var p2 = new Vector3I(0, modelSize.ModelLengthY - 1, 0);
            var p1 = new Vector3I(modelSize.ModelLengthX - 1, modelSize.ModelLengthY - 1, 0);
            var p0 = new Vector3I(modelSize.ModelLengthX - 1, 0, 0);
            //上下左右
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p7, EndPointEnd = p6 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p6, EndPointEnd = p5 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p5, EndPointEnd = p4 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p7, EndPointEnd = p4 });
            //前后
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p7, EndPointEnd = p3 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p6, EndPointEnd = p2 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p5, EndPointEnd = p1 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p4, EndPointEnd = p0 });
            //中间一层
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p3, EndPointEnd = p2 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p2, EndPointEnd = p1 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p1, EndPointEnd = p0 });
            modelAllEdgeList.Add(new LineSegment3I() { EndPointBegin = p3, EndPointEnd = p0 });
          return modelAllEdgeList;
        }

        /// <summary>
        /// 获取模型在指定X切片的四个端点 X轴垂直的截面
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="modelSize"></param>
        /// <returns></returns>
        private static List<Vector3D> GetIntersectionOfPlaneAndModelX(int xValue, ModelSize modelSize)
        {
            // Returns the four corners of the cut at x=xValue in a fixed order: (maxY,maxZ),
            // (0,maxZ), (0,0), (maxY,0) in the (y,z) plane. GetRotatedImageEndPointsX reads
            // element 0 as the maximum corner, so this order must be kept. xValue is used as
            // given, without clamping to the box.
            var endPointList3D = new List<Vector3D>();
            var p7 = new Vector3D(xValue, modelSize.ModelLengthY - 1, modelSize.ModelLengthZ - 1);
            var p6 = new Vector3D(xValue, 0, modelSize.ModelLengthZ - 1);
            endPointList3D.Add(p7);
            endPointList3D.Add(p6);
            endPointList3D.Add(new Vector3D(xValue, 0, 0));
            endPointList3D.Add(new Vector3D(xValue, modelSize.ModelLengthY - 1, 0));
            return endPointList3D;
        }
        /// <summary>
        /// 获取模型在指定Y切片的四个端点 Y轴垂直的截面
        /// </summary>
        /// <param name="yValue"></param>
        ///  <param name="modelSize"></param>
        /// <returns></returns>
        private static List<Vector3D> GetIntersectionOfPlaneAndModelY(int yValue, ModelSize modelSize)
        {
            // Same as the X cut but at y=yValue, with element 0 holding the maximum x and z that
            // GetRotatedImageEndPointsY reads.
            var endPointList3D = new List<Vector3D>();
            var p7 = new Vector3D(modelSize.ModelLengthX - 1, yValue, modelSize.ModelLengthZ - 1);
            var p6 = new Vector3D(0, yValue, modelSize.ModelLengthZ - 1);
            endPointList3D.Add(p7);
            endPointList3D.Add(p6);
            endPointList3D.Add(new Vector3D(0, yValue, 0));
            endPointList3D.Add(new Vector3D(modelSize.ModelLengthX - 1, yValue, 0));
            return endPointList3D;
        }
        /// <summary>
        /// 获取模型在指定Z切片的四个端点 Z轴垂直的截面
        /// </summary>
        /// <param name="zValue"></param>
        /// <param name="modelSize"></param>
        /// <returns></returns>
        private static List<Vector3D> GetIntersectionOfPlaneAndModelZ(int zValue, ModelSize modelSize)
        {
            // Same as the X cut but at z=zValue, with element 0 holding the maximum x and y that
            // GetRotatedImageEndPointsZ reads.
            var endPointList3D = new List<Vector3D>();
            var p7 = new Vector3D(modelSize.ModelLengthX - 1, modelSize.ModelLengthY - 1,zValue);
            var p6 = new Vector3D(0, modelSize.ModelLengthY - 1, zValue);
            endPointList3D.Add(p7);
            endPointList3D.Add(p6);
            endPointList3D.Add(new Vector3D(0, 0, zValue));
            endPointList3D.Add(new Vector3D(modelSize.ModelLengthX - 1, 0, zValue));
            return endPointList3D;
        }
        /// <summary>
        /// 获取指定方程在模型中的交点列表
        /// </summary>
        /// <param name="planeEquation"></param>
        /// <param name="modelSize"></param>
        /// <returns></returns>
        private static List<Vector3D> GetIntersectionOfPlaneAndModelNomal(PlaneEquation planeEquation, ModelSize modelSize)
        {
            // Clips a general plane against the box by intersecting it with each of the 12 edges.
            // A plane that crosses the box interior yields three to six distinct points; one that
            // misses the box yields none. The points are returned in edge order, not sorted around
            // the polygon.
            var modelAllEdgeList = GetModelAllEdge(modelSize);
            var intersectionPointListHelp = new List<Vector3D>(); 
            foreach (var tmpEdge in modelAllEdgeList)
            {
                // A plane through a box corner produces that corner from each of the three edges
                // that meet there, and an edge lying in the plane contributes both ends, so
                // duplicates are expected before the next step.
                intersectionPointListHelp.AddRange(GetIntersectionOfLineAndPlane(tmpEdge.EndPointBegin, tmpEdge.EndPointEnd, planeEquation));
            }
            var distinctIntersectionPointList = RemoveRepeatingPoint(intersectionPointListHelp);
            var intersectionPointList = new List<Vector3D>();
            foreach (var point in distinctIntersectionPointList)
            {
                // Keeps only points inside the box bounds widened by the tolerances in IsInModel.
                if (IsInModel(point, modelSize))
                {
                    intersectionPointList.Add(point);
                }
            }
            return intersectionPointList;
        }
        /// <summary>
        /// 概略判断点是否在模型内
        /// </summary>
        /// <param name="point3D"></param>
        /// <param name="modelSize"></param>
        /// <returns></returns>
        public static bool IsInModel(Vector3D point3D, ModelSize modelSize)
        {
            // Uses strict comparisons against bounds widened by the tolerances: above NegPrecision
            // at the low end and below Length-1+Precision at the high end. A point lying exactly
            // on a face, such as x=0, is therefore still inside.
            float xMinModel = MathToolsBasis.NegPrecision;
            float yMinModel = MathToolsBasis.NegPrecision;
            float zMinModel = MathToolsBasis.NegPrecision;
            float xMaxModel = modelSize.ModelLengthX - 1 + MathToolsBasis.Precision;
            float yMaxModel = modelSize.ModelLengthY - 1 + MathToolsBasis.Precision;
            float zMaxModel = modelSize.ModelLengthZ - 1 + MathToolsBasis.Precision;
            return (point3D.X > xMinModel && point3D.Y > yMinModel && point3D.Z > zMinModel && point3D.X < xMaxModel &&
                    point3D.Y < yMaxModel && point3D.Z < zMaxModel);
        }

        /// <summary>
        /// 获取模型在指定平面上的端点列表,顺序暂时不保证，可通过多个点的CosA来对点进行排序
        /// </summary>
        /// <param name="one3DPlaneThreeBasicPoints"></param>
        /// <param name="modelSize"></param>
        /// <param name="sliceType"></param>
        /// <returns></returns>
        public static List<Vector3D> GetIntersectionOfPlaneAndModel(One3DPlaneThreeBasicPoints one3DPlaneThreeBasicPoints, ModelSize modelSize, ModelSliceType sliceType = ModelSliceType.Normal)
        {
            // For axis-aligned cuts only PointA's coordinate on that axis is used, converted by
            // DoubleToInt, and the result is the fixed rectangle for that slice. Normal cuts build
            // the plane from all three points and clip it. An unrecognised slice type returns an
            // empty list.
            switch (sliceType)
            {
                case ModelSliceType.XEqual:
                    return GetIntersectionOfPlaneAndModelX(MathToolsBasis.DoubleToInt(one3DPlaneThreeBasicPoints.PointA.X), modelSize);
                case ModelSliceType.YEqual:
                    return GetIntersectionOfPlaneAndModelY(MathToolsBasis.DoubleToInt(one3DPlaneThreeBasicPoints.PointA.Y), modelSize);
                case ModelSliceType.ZEqual:
                    return GetIntersectionOfPlaneAndModelZ(MathToolsBasis.DoubleToInt(one3DPlaneThreeBasicPoints.PointA.Z), modelSize);
                case ModelSliceType.Normal:
                    return GetIntersectionOfPlaneAndModelNomal(GetPlaneEquation(one3DPlaneThreeBasicPoints.PointA, one3DPlaneThreeBasicPoints.PointB, one3DPlaneThreeBasicPoints.PointC),modelSize);
                default:
                    return new List<Vector3D>();
            }
        }

        /// <summary>
        /// 获取旋转后在二维坐标下的点列表X
        /// </summary>
        /// <param name="endPointList3D"></param>
        /// <returns></returns>
        private static List<Vector2I> GetRotatedImageEndPointsX(List<Vector3D> endPointList3D)
        {
            // Builds the 2D rectangle (0,0), (w,0), (w,h), (0,h) for an X cut, with w and h taken
            // from element 0 of the list, the maximum-y, maximum-z corner from
            // GetIntersectionOfPlaneAndModelX. An empty list throws on the index.
            var endPointList2I = new List<Vector2I>();
            int width = MathToolsBasis.DoubleToInt(endPointList3D[0].Y);
            int height = MathToolsBasis.DoubleToInt(endPointList3D[0].Z);
            endPointList2I.Add(new Vector2I(0, 0));
            endPointList2I.Add(new Vector2I(width, 0));
            endPointList2I.Add(new Vector2I(width, height));
            endPointList2I.Add(new Vector2I(0, height));
            return endPointList2I;
        }
        /// <summary>
        /// 获取旋转后在二维坐标下的点列表Y
        /// </summary>
        /// <param name="endPointList3D"></param>
        /// <returns></returns>
        private static List<Vector2I> GetRotatedImageEndPointsY(List<Vector3D> endPointList3D)
        {
            // Y-cut counterpart: width is element 0's x and height its z.
            var endPointList2I = new List<Vector2I>();
            int width = MathToolsBasis.DoubleToInt(endPointList3D[0].X);
            int height = MathToolsBasis.DoubleToInt(endPointList3D[0].Z);
            endPointList2I.Add(new Vector2I(0, 0));
            endPointList2I.Add(new Vector2I(width, 0));
            endPointList2I.Add(new Vector2I(width, height));
            endPointList2I.Add(new Vector2I(0, height));
            return endPointList2I;
        }
        /// <summary>
        /// 获取旋转后在二维坐标下的点列表Z
        /// </summary>
        /// <param name="endPointList3D"></param>
        /// <returns></returns>
        private static List<Vector2I> GetRotatedImageEndPointsZ(List<Vector3D> endPointList3D)
        {
            // Z-cut counterpart: width is element 0's x and height its y.
            var endPointList2I = new List<Vector2I>();
            int width = MathToolsBasis.DoubleToInt(endPointList3D[0].X);
            int height = MathToolsBasis.DoubleToInt(endPointList3D[0].Y);
            endPointList2I.Add(new Vector2I(0, 0));
            endPointList2I.Add(new Vector2I(width, 0));
            endPointList2I.Add(new Vector2I(width, height));
            endPointList2I.Add(new Vector2I(0, height));
            return endPointList2I;
        }

        /// <summary>
        /// 获取经过点列表点的平面的三个基本点
        /// </summary>
        /// <param name="endPointList3D"></param>
        /// <returns></returns>
        public static One2DPlaneThreeBasic3DPoints GetOne2DPlaneBasicPoints(List<Vector3D> endPointList3D)
        {
            One2DPlaneThreeBasic3DPoints basicPoints;
            try
            {
                // The origin candidate is the highest point under ComparePoint3D's Z-then-Y-then-X
                // ordering. Example: the square (0,0,5), (4,0,5), (4,3,5), (0,3,5) gives (4,3,5).
                var maxEndPoint = GetMaxPoint(endPointList3D);
                Vector3D nearPointX;
                Vector3D nearPointY;
                // Continuing the example: the nearest point (4,0,5) and the widest-angle point
                // (0,3,5) are chosen, then swapped so that the X-axis point (0,3,5) ranks above
                // the Y-axis point (4,0,5).
                GetTwoMinDistancePoint(maxEndPoint, endPointList3D, out nearPointX, out nearPointY);
                var xAxis = GetVector(maxEndPoint, nearPointX);
                var xAxis2 = GetVector(maxEndPoint, nearPointY);
                // The value is the cosine of the angle at the max point between the edges to the
                // two axis points, not an axis.
                var yAxis = GetCosA3D(xAxis, xAxis2);
                // If the cosine is below NegPrecision, the origin becomes the foot of the
                // perpendicular from the Y-axis point onto the line through the max point and the
                // X-axis point (see GetZeroPoint); otherwise the max point itself is the origin.
                var zeroPoint = (yAxis<MathToolsBasis.NegPrecision) ? GetZeroPoint(maxEndPoint, nearPointX, nearPointY) : maxEndPoint;
                basicPoints = new One2DPlaneThreeBasic3DPoints() {ZeroPoint = zeroPoint,XAxisPoint = nearPointX,YAxisPoint  = nearPointY};
            }
            catch (Exception ex)
            {
                // On an exception all three basic points become (0,0,0), which gives a zero-length
                // X axis to the later 2D conversion.
                Logger.WriteLineError("MathTools3D GetOne2DPlaneBasicPoints  error," + ex.Message + "," + ex.StackTrace);
                basicPoints = new One2DPlaneThreeBasic3DPoints()
                {
                    ZeroPoint = new Vector3D(0, 0, 0),
                    XAxisPoint = new Vector3D(0, 0, 0),
                    YAxisPoint = new Vector3D(0, 0, 0)
                };
            }
            return basicPoints;
        }



        /// <summary>
        /// 求三点的坐标系下的零点
        /// </summary>
        /// <param name="maxPoint"></param>
        /// <param name="nearPointX"></param>
        /// <param name="nearPointY"></param>
        /// <returns></returns>
    private static Vector3D GetZeroPoint(Vector3D maxPoint, Vector3D nearPointX, Vector3D nearPointY)
        {
            // Returns the orthogonal projection of nearPointY (B) onto the line through nearPointX
            // (A) and maxPoint (C): A + ((B-A)·(C-A)/|C-A|^2)*(C-A). Example: C=(2,0,0), A=(4,0,0)
            // and B=(0,3,0) give t=8/4=2 and the result (0,0,0), directly below B on the x axis.
            var pointAx = nearPointX.X;
            var pointAy = nearPointX.Y;
            var pointAz = nearPointX.Z;
            var pointBx = nearPointY.X;
            var pointBy = nearPointY.Y;
            var pointBz = nearPointY.Z;
            var pointCx = maxPoint.X;
            var pointCy = maxPoint.Y;
            var pointCz = maxPoint.Z;
            // s1 is |C-A|^2, the divisor of the projection parameter; it is zero when A and C
            // coincide.
            var s1 = (pointCx - pointAx)*(pointCx - pointAx) + (pointCy - pointAy)*(pointCy - pointAy) +
                     (pointCz - pointAz)*(pointCz - pointAz);
            // s2 is B·(C-A); subtracting A·(C-A) in the lines below gives (B-A)·(C-A).
            var s2 = pointBx*pointCx - pointAx*pointBx + pointBy*pointCy - pointAy*pointBy + pointBz*pointCz -
                     pointAz*pointBz;
            // The three components apply one projection factor, ((B-A)·(C-A))/s1, to C-A along x,
            // y and z in turn and then add A.
            var component2I = (s2 - pointAx*(pointCx - pointAx) - (pointCy - pointAy)*pointAy - pointAz*(pointCz - pointAz))*(pointCx - pointAx)/s1 + pointAx;
            var component2X = (pointCy - pointAy)*s2 - pointAx*(pointCx - pointAx)*(pointCy - pointAy) -
                              (pointCy - pointAy)*(pointCy - pointAy)*pointAy -
                              pointAz*(pointCz - pointAz)*(pointCy - pointAy);
            component2X = component2X/s1 + pointAy;
           double component2Z = (s2 - pointAx * (pointCx - pointAx) - (pointCy - pointAy) * pointAy - pointAz * (pointCz - pointAz)) * (pointCz - pointAz);
            component2Z = component2Z / s1 + pointAz;
            return new Vector3D(component2I,component2X,component2Z);
        }
        /// <summary>
        /// 获取旋转后在二维坐标下的点列表
        /// </summary>
        /// <param name="endPointList3D"></param>
        /// <param name="plane2DBasic3DPoints"></param>
        /// <returns></returns>
        public static List<Vector2I> GetRotatedImageEndPoints(List<Vector3D> endPointList3D,One2DPlaneThreeBasic3DPoints plane2DBasic3DPoints, ModelSliceType sliceType = ModelSliceType.Normal)
        {
            // Axis-aligned cuts ignore plane2DBasic3DPoints and return the fixed rectangle;
            // general cuts project each point with Chang3DTo2D; an unrecognised type returns an
            // empty list.
            switch (sliceType)
            {
                case ModelSliceType.XEqual:
                    return GetRotatedImageEndPointsX(endPointList3D);
                case ModelSliceType.YEqual:
                    return GetRotatedImageEndPointsY(endPointList3D);
                case ModelSliceType.ZEqual:
                    return GetRotatedImageEndPointsZ(endPointList3D);
                case ModelSliceType.Normal:
                    return Chang3DTo2D(endPointList3D, plane2DBasic3DPoints);
                default:
                    return new List<Vector2I>();
            }
        }

        /// <summary>
        /// 计算三维坐标下任意两点的距离（立体上的勾股定理）
        /// </summary>
        /// <param name="pointA"></param>
        /// <param name="pointB"></param>
        /// <returns></returns>
        public static double GetTwoPointDistance(Vector3D pointA, Vector3D pointB)
        {
            // Plain Euclidean distance; for example (0,0,0) to (1,2,2) is 3.
            double xDifferenceSquare = (pointA.X - pointB.X)*(pointA.X - pointB.X);
            double yDifferenceSquare = (pointA.Y - pointB.Y)*(pointA.Y - pointB.Y);
            double zDifferenceSquare = (pointA.Z - pointB.Z)*(pointA.Z - pointB.Z);
            return Math.Sqrt(xDifferenceSquare + yDifferenceSquare + zDifferenceSquare);
        }
        /// <summary>
        /// 计算两点的距离（立体上的勾股定理） 不进行开平方运算
        /// </summary>
        /// <param name="pointA"></param>
        /// <param name="pointB"></param>
        /// <returns></returns>
        public static double GetTwoPointDistancePow2(Vector3D pointA, Vector3D pointB)
        {
            // Squared distance, which the law-of-cosines projections use directly without a square
            // root.
            double xDifferenceSquare = (pointA.X - pointB.X) * (pointA.X - pointB.X);
            double yDifferenceSquare = (pointA.Y - pointB.Y) * (pointA.Y - pointB.Y);
            double zDifferenceSquare = (pointA.Z - pointB.Z) * (pointA.Z - pointB.Z);
            return xDifferenceSquare + yDifferenceSquare + zDifferenceSquare;
        }

        /// <summary>
        /// Finds the point nearest to maxEndPoint, skipping points equal to it. The first candidate
        /// seeds the minimum, a strictly smaller distance replaces it, and distances reported equal
        /// by TwoDoubleEqual go to the point ranked higher by ComparePoint3D. If the list has no
        /// other point, the freshly constructed Vector3D is returned untouched.
        /// </summary>
        public static Vector3D GetMinDistancePoint(Vector3D maxEndPoint, List<Vector3D> endPointList3D)
        {
           var nearPoinitX = new Vector3D();
           double minDistance = 0;
            int loopTimes = 0;//只循环一次，第一次进入循环
            foreach (var tmpEndPoint in endPointList3D)
            {
                if (!IsEqualVector3D(tmpEndPoint, maxEndPoint))
                {
                    var dis = GetTwoPointDistance(maxEndPoint, tmpEndPoint);
                    if (loopTimes == 0)
                    {
                        minDistance = dis;
                        nearPoinitX.X = tmpEndPoint.X;
                        nearPoinitX.Y = tmpEndPoint.Y;
                        nearPoinitX.Z = tmpEndPoint.Z;
                    }
                    // The TwoDoubleEqual check keeps near-ties out of this branch, so they are
                    // settled only by the coordinate comparison below and the choice is
                    // independent of list order.
                    if (loopTimes > 0 && !MathToolsBasis.TwoDoubleEqual(dis, minDistance) && dis < minDistance)
                    {
                        minDistance = dis;
                        nearPoinitX.X = tmpEndPoint.X;
                        nearPoinitX.Y = tmpEndPoint.Y;
                        nearPoinitX.Z = tmpEndPoint.Z;
                    }
                    if (loopTimes > 0 && MathToolsBasis.TwoDoubleEqual(dis, minDistance))
                    {
                        //如果此时距离值为相同的比较坐标大小

                        if (ComparePoint3D(tmpEndPoint, nearPoinitX))
                        {
                            minDistance = dis;
                            nearPoinitX.X = tmpEndPoint.X;
                            nearPoinitX.Y = tmpEndPoint.Y;
                            nearPoinitX.Z = tmpEndPoint.Z;
                        }
                    }
                    loopTimes++;
                }
            }
             return nearPoinitX;
        }
        /// <summary>
        /// Component-wise comparison with TwoDoubleEqual on X, Y and Z; all three must match.
        /// </summary>
        public static bool IsEqualVector3D(Vector3D point1, Vector3D point2)
        {
            return MathToolsBasis.TwoDoubleEqual(point1.X, point2.X) && MathToolsBasis.TwoDoubleEqual(point1.Y, point2.Y) && MathToolsBasis.TwoDoubleEqual(point1.Z, point2.Z);
        }

        /// <summary>
        /// 获取两点决定的向量
        /// </summary>
        /// <param name="pointStart"></param>
        /// <param name="pointEnd"></param>
        /// <returns></returns>
        public static Vector3D GetVector(Vector3D pointStart, Vector3D pointEnd)
        {
            // Returns pointEnd - pointStart, so the vector points from the first argument towards
            // the second.
            return new Vector3D(pointEnd.X - pointStart.X, pointEnd.Y - pointStart.Y, pointEnd.Z - pointStart.Z);
        }

        /// <summary>
        /// 获取两个空间向量之间的cosA
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <returns></returns>
        public static double GetCosA3D(Vector3D vector1, Vector3D vector2)
        {
            // A zero vector has no direction, so it is reported as cosine 1 (same direction)
            // rather than dividing by zero. Example: (1,0,0) with (0,1,0) gives 0, and with
            // (-1,0,0) gives -1.
            if(IsEqualVector3D(vector1,new Vector3D(0,0,0)))
            {
                return 1.0d;
            }
            if (IsEqualVector3D(vector2, new Vector3D(0, 0, 0)))
            {
                return 1.0d;
            }
            var vector1Len = GetTwoPointDistance(new Vector3D(0, 0, 0), vector1);
            var vector2Len = GetTwoPointDistance(new Vector3D(0, 0, 0),vector2);
            // These length checks also catch vectors that pass the component test but still have a
            // length below the tolerance.
            if (Math.Abs(vector1Len) < MathToolsBasis.Precision)
            {
                return 1.0d;
            }
            if (Math.Abs(vector2Len) < MathToolsBasis.Precision)
            {
                return 1.0d;
            }
            return (vector1.X*vector2.X + vector1.Y*vector2.Y + vector1.Z*vector2.Z)/(vector1Len*vector2Len);
        }

        /// <summary>
        /// Picks the nearest point as the X-axis point, then the remaining point whose direction
        /// from maxEndPoint makes the widest angle (smallest cosine) with the X edge. The strict
        /// comparison keeps the earlier point on a tie. If no other point remains, nearPoinitY
        /// stays a fresh Vector3D.
        /// </summary>
        private static void GetTwoMinDistancePoint(Vector3D maxEndPoint, List<Vector3D> endPointList3D, out Vector3D nearPointX, out Vector3D nearPoinitY)
        {
            nearPointX = new Vector3D();
            nearPoinitY = new Vector3D();
            nearPointX=GetMinDistancePoint(maxEndPoint,endPointList3D);
            var vector1 = GetVector(maxEndPoint, nearPointX);
            // Starting above the largest possible cosine of 1 guarantees that the first eligible
            // point is taken.
            double minCosA = 2; //最小的CosA应该在-1~1的范围
            foreach (var tmpEndPoint in endPointList3D)
            {
                if (!IsEqualVector3D(tmpEndPoint, nearPointX) && !IsEqualVector3D(tmpEndPoint,maxEndPoint))
                {
                    var vector2 = GetVector(maxEndPoint, tmpEndPoint);
                    var cosA = GetCosA3D(vector1, vector2);
                    if (cosA < minCosA)
                    {
                        minCosA = cosA;
                        nearPoinitY.X = tmpEndPoint.X;
                        nearPoinitY.Y = tmpEndPoint.Y;
                        nearPoinitY.Z = tmpEndPoint.Z;
                    }
                }
            }
            // After the swap, nearPointX is always the point that ComparePoint3D ranks higher,
            // whichever was found nearer.
            if (!ComparePoint3D(nearPointX, nearPoinitY))
            {
                //交换两个点，将数轴较大的点赋给X轴点
                var tmpPoint = new Vector3D(){X = nearPoinitY.X,Y = nearPoinitY.Y,Z =nearPoinitY.Z };
                nearPoinitY.X = nearPointX.X;
                nearPoinitY.Y = nearPointX.Y;
                nearPoinitY.Z = nearPointX.Z;
                nearPointX.X = tmpPoint.X;
                nearPointX.Y = tmpPoint.Y;
                nearPointX.Z = tmpPoint.Z;
            }
        }

        private static Vector3D GetMaxPoint(IEnumerable<Vector3D> endPointList3D)
        {
            // Scans from (0,0,0), so only points ranking above the origin replace it. An empty
            // list, or one where no point ranks above the origin, returns (0,0,0).
            var maxEndPoint = new Vector3D(0, 0, 0);
            foreach (var tmpPoint in endPointList3D)
            {
                if (ComparePoint3D(tmpPoint, maxEndPoint))
                {
                    maxEndPoint.X = tmpPoint.X;
                    maxEndPoint.Y = tmpPoint.Y;
                    maxEndPoint.Z = tmpPoint.Z;
                }
            }
            return maxEndPoint;
        }
        /// <summary>
        /// 比较两个三维的点大小,
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns>
        /// 返回false或者true,如果前者对应的Z轴上的值大，
        /// </returns>
        public static bool ComparePoint3D(Vector3D point1, Vector3D point2)
        {
            // Lexicographic order on Z, then Y, then X, each compared with TwoDoubleEqual first.
            // The result is true only when point1 ranks strictly higher; equal points give false.
            // Example: (5,0,2) against (0,9,1) is true because 2 > 1, whatever the other
            // coordinates are.
            bool flag;
            if (MathToolsBasis.TwoDoubleEqual(point1.Z, point2.Z))
            {
                if (MathToolsBasis.TwoDoubleEqual(point1.Y, point2.Y))
                {
                    if (MathToolsBasis.TwoDoubleEqual(point1.X, point2.X))
                    {
                        flag = false;
                    }
                    else
                    {
                        flag = point1.X > point2.X;
                    }
                }
                else
                {
                    flag = point1.Y > point2.Y;
                }
            }
            else
            {
                flag = point1.Z > point2.Z;
            }
            return flag;
        }

        /// <summary>
        /// 判断切面是垂直的还是不垂直的，这个需要实时获取当前位置
        /// </summary>
        /// <param name="basicPoints"></param>
        /// <returns></returns>
        public static ModelSliceType GetModelSliceType(One3DPlaneThreeBasicPoints basicPoints)
        {
            // The axes are checked in the order X, Y, Z, so points sharing both X and Y report
            // XEqual. Any plane with no axis constant across all three points is Normal.
            if (MathToolsBasis.TwoDoubleEqual(basicPoints.PointA.X, basicPoints.PointB.X) &&
                MathToolsBasis.TwoDoubleEqual(basicPoints.PointA.X, basicPoints.PointC.X) &&
                MathToolsBasis.TwoDoubleEqual(basicPoints.PointB.X, basicPoints.PointC.X))
            {
                return ModelSliceType.XEqual;
            }
            if (MathToolsBasis.TwoDoubleEqual(basicPoints.PointA.Y, basicPoints.PointB.Y) &&
                MathToolsBasis.TwoDoubleEqual(basicPoints.PointA.Y, basicPoints.PointC.Y) &&
                MathToolsBasis.TwoDoubleEqual(basicPoints.PointB.Y, basicPoints.PointC.Y))
            {
                return ModelSliceType.YEqual;
            }
            if (MathToolsBasis.TwoDoubleEqual(basicPoints.PointA.Z, basicPoints.PointB.Z) &&
                MathToolsBasis.TwoDoubleEqual(basicPoints.PointA.Z, basicPoints.PointC.Z) &&
                MathToolsBasis.TwoDoubleEqual(basicPoints.PointB.Z, basicPoints.PointC.Z))
            {
                return ModelSliceType.ZEqual;
            }
            return ModelSliceType.Normal;
        }

        /// <summary>
        /// 获取坐标系转换的系数矩阵
        /// </summary>
        /// <param name="basicPoints3D">组成平面的三个基本点</param>
        /// <param name="basicPoints2D">与上述三个基本点对应的2D点</param>
        /// <returns></returns>
        public static CoordinateTransformation3D GetCoordinateTransformationParameter(One2DPlaneThreeBasic3DPoints basicPoints3D, One2DPlaneThreeBasic2DPoints basicPoints2D)
        {
            // Translation is the 3D origin. The rotation columns are solved from two constraints:
            // 2D (xX,0) must map to the 3D X-axis point and 2D (yX,yY) to the 3D Y-axis point.
            // Only entries 0,1,3,4,6,7 are filled, matching what Change2DTo3D reads.
            var parameter = new CoordinateTransformation3D() { TranslationMatrix = new double[3], RotationMatrix = new double[9] };
            parameter.TranslationMatrix[0] = basicPoints3D.ZeroPoint.X;
            parameter.TranslationMatrix[1] = basicPoints3D.ZeroPoint.Y;
            parameter.TranslationMatrix[2] = basicPoints3D.ZeroPoint.Z;
            

            int xAxisPointX = basicPoints2D.XAxisPoint.X;
            int yAxisPointX = basicPoints2D.YAxisPoint.X;
            int yAxisPointY = basicPoints2D.YAxisPoint.Y;
            // Both early returns leave the rotation all zeros with the translation set, so
            // Change2DTo3D would then map every pixel to the origin.
            if (xAxisPointX == 0)
            {
                Logger.WriteLineError("MathTools3D GetCoordinateTransformationParameter error,The width of the plane after rotation is 0");
                return parameter;
            }
            if (yAxisPointY == 0)
            {
                Logger.WriteLineError("MathTools3D GetCoordinateTransformationParameter error,The height of the plane after rotation is 0");
                return parameter;
            }
            double pointZeroX = basicPoints3D.ZeroPoint.X;
            double pointZeroY = basicPoints3D.ZeroPoint.Y;
            double pointZeroZ = basicPoints3D.ZeroPoint.Z;
            double pointXX = basicPoints3D.XAxisPoint.X;
            double pointXY = basicPoints3D.XAxisPoint.Y;
            double pointXZ = basicPoints3D.XAxisPoint.Z;
            double pointYX = basicPoints3D.YAxisPoint.X;
            double pointYY = basicPoints3D.YAxisPoint.Y;
            double pointYZ = basicPoints3D.YAxisPoint.Z;
            // First column c1 = (X3 - O)/xX, the 3D step per 2D unit along the X axis. Example:
            // origin (4,3,5), X point (0,3,5) with 2D (4,0) gives c1=(-1,0,0).
            parameter.RotationMatrix[0] = (pointXX - pointZeroX) / xAxisPointX;
            // Second column c2 = ((Y3 - O) - yX*c1)/yY, which removes the part of the Y point
            // reached along the X axis. Example: Y point (4,0,5) with 2D (0,3) gives c2=(0,-1,0),
            // so pixel (4,3) maps back to (0,0,5).
            parameter.RotationMatrix[1] = (pointYX - pointZeroX) / yAxisPointY + (yAxisPointX * pointZeroX - yAxisPointX * pointXX) / (xAxisPointX * yAxisPointY);
            parameter.RotationMatrix[3] = (pointXY - pointZeroY) / xAxisPointX;
            parameter.RotationMatrix[4] = (pointYY - pointZeroY) / yAxisPointY + (yAxisPointX * pointZeroY - yAxisPointX * pointXY) / (xAxisPointX * yAxisPointY);
            parameter.RotationMatrix[6] = (pointXZ-pointZeroZ)/xAxisPointX;
            parameter.RotationMatrix[7] = (pointYZ - pointZeroZ) / yAxisPointY + (yAxisPointX * pointZeroZ - yAxisPointX * pointXZ) / (xAxisPointX * yAxisPointY);
            return parameter;
        }

        /// <summary>
        /// 将三维的坐标系转化为二维的坐标系
        /// </summary>
        /// <param name="point3D"></param>
        /// <param name="basicPoints"></param>
        /// <returns></returns>
        public static Vector2I Chang3DTo2D(Vector3D point3D, One2DPlaneThreeBasic3DPoints basicPoints)
        {
            // Places a point in the plane frame by the law of cosines on the triangle origin, X
            // point, P: x = (|PO|^2 - |PX|^2 + d^2)/(2d) and y = sqrt(|PO|^2 - x^2). Example:
            // origin (4,3,5), X point (0,3,5) and P=(0,0,5) give d=4 and x=(25-9+16)/8=4, y=3.
            var zeroPoint = basicPoints.ZeroPoint;
            var xAxisPoint = basicPoints.XAxisPoint;
            var d = GetTwoPointDistance(zeroPoint, xAxisPoint);
            if (IsEqualVector3D(zeroPoint,point3D)) //当要转化的点和zeropoint相同时，改变比较大小的方法，不然精度不过，比较器输出不统一
            {
                return new Vector2I(0, 0);
            }
            var temp0 = GetTwoPointDistancePow2(point3D, zeroPoint);
            var temp1 = GetTwoPointDistancePow2(point3D, xAxisPoint);
            var temp2 = (temp0 - temp1 + d*d)/(2*d); //x轴坐标
            // Taking Abs before the root absorbs small negative values from rounding; the
            // resulting y is never negative, so every point lands on the non-negative side of the
            // X axis.
            var temp3 = Math.Sqrt(Math.Abs(temp0 - temp2*temp2)); //y轴坐标
            return new Vector2I(MathToolsBasis.DoubleToInt(temp2), MathToolsBasis.DoubleToInt(temp3));
        }

        /// <summary>
        /// 将三维的空间坐标转化为二维的坐标
        /// </summary>
        /// <param name="endPointList3D"></param>
        /// <param name="basicPoints"></param>
        /// <returns></returns>
        public static List<Vector2I> Chang3DTo2D(List<Vector3D> endPointList3D, One2DPlaneThreeBasic3DPoints basicPoints)
        {
            // List form of the same projection, keeping input order. A zero-length X axis (origin
            // equal to the X point) makes the division below produce non-finite doubles instead of
            // throwing.
            var endPointList2I = new List<Vector2I>();
            var zeroPoint = basicPoints.ZeroPoint;
            var xAxisPoint = basicPoints.XAxisPoint;
            var xAxisX = GetTwoPointDistance(zeroPoint, xAxisPoint);
            foreach (var tmpEndPoint in endPointList3D)
            {
                //当要转化的点和zeropoint相同时，改变比较大小的方法，不然精度不过，比较器输出不统一
                if (IsEqualVector3D(zeroPoint, tmpEndPoint))
                {
                    endPointList2I.Add(new Vector2I(0, 0));
                }
                else
                {
                    var dis1 = GetTwoPointDistancePow2(tmpEndPoint, zeroPoint);
                    var dis2 = GetTwoPointDistancePow2(tmpEndPoint, xAxisPoint);
                    var x = (dis1 - dis2 + xAxisX*xAxisX)/(2*xAxisX); //x轴坐标
                    var y = Math.Sqrt(Math.Abs(dis1 - x*x)); //y轴坐标
                    endPointList2I.Add(new Vector2I(MathToolsBasis.DoubleToInt(x), MathToolsBasis.DoubleToInt(y)));
                }
            }
            return endPointList2I;
        }
        /// <summary>
        /// 对平面上的几个点进行排序
        /// </summary>
        /// <param name="endPointList3D"></param>
        /// <param name="endPointList2I"></param>
        public static void SortEndPointClockwise(One2DPlaneThreeBasic2DPoints basicPoints, List<Vector3D> endPointList3D,List<Vector2I> endPointList2I)
        {
            // Sorts parallel lists in place: element i of endPointList3D must pair with element i
            // of endPointList2I. Fewer than three points are left unchanged.
            int pointnum = endPointList3D.Count;
            if (pointnum < 3)
            {
                return;
            }
            
            // Angles are measured from the 2D X-axis direction, (0,0) to basicPoints.XAxisPoint.
            Vector2I b = MathTools2D.GetVector(new Vector2I(0, 0), basicPoints.XAxisPoint);
            var endPointStructList = new List<EndPointStruct>();
            for (int i = 0; i < pointnum; i++)
            {
                Vector2I a = MathTools2D.GetVector(new Vector2I(0, 0), endPointList2I[i]);
                var tmpEndPoint = new EndPointStruct()
                {
                    EndPoint3D = endPointList3D[i],
                    EndPoint2I = endPointList2I[i],
                    CosA = MathTools2D.GetCosA2D(b, a),
                    Molecule = b.X * a.X + b.Y * a.Y,
                    Denominator  = (int)(Math.Sqrt(b.X * b.X + b.Y * b.Y) * Math.Sqrt(a.X * a.X + a.Y * a.Y))
                };
                endPointStructList.Add(tmpEndPoint);
            }
            // List.Sort is not stable, so records the comparer reports equal may come out in any
            // order.
            endPointStructList.Sort(CompareEndPointStruct);

            // Both lists are cleared and refilled from the sorted records, so callers holding
            // these list instances see the new order.
            endPointList3D.Clear();
            endPointList2I.Clear();
            foreach(var tmpEndPoint in endPointStructList)
            {
                endPointList3D.Add(tmpEndPoint.EndPoint3D);
                endPointList2I.Add(tmpEndPoint.EndPoint2I);
            }

        }

        /// <summary>
        /// 比较两个2D点struct
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static int CompareEndPointStruct(EndPointStruct point1, EndPointStruct point2)
        {
            // Orders points by their angle from the +X axis around the origin. The origin comes
            // first, points on the X axis come next by increasing X, points on the Y axis (X=0, Y
            // not 0) come last with larger Y first, and the rest follow decreasing cosine.
            // Example: (0,0), (4,0), (4,3), (0,3) already sort in this order.
            const int point1After = 1;//第一个点更大，但在排序函数中的返回值要为-1
            const int point1Before = -1;//第二个点更大，但在排序函数中的返回值要为1
            // The origin is placed ahead of every other point; this test comes before all angle
            // checks because its angle is undefined.
            if (point1.EndPoint2I.X == 0 && point1.EndPoint2I.Y == 0)
            {
                return point1Before;
            }
            if (point2.EndPoint2I.X == 0 && point2.EndPoint2I.Y == 0)
            {
                return point1After;
            }
            // Two points on the X axis share angle 0, so only their distance along the axis
            // separates them, nearer first.
            if (point1.EndPoint2I.Y == 0 && point2.EndPoint2I.Y == 0)//只有Y等于0时进行一下判断
            {
                if (point1.EndPoint2I.X < point2.EndPoint2I.X)
                {
                    return point1Before;
                }
                if (point1.EndPoint2I.X > point2.EndPoint2I.X)
                {
                    return point1After;
                }
            }
            // Two points on the Y axis share the same angle, so the one with larger Y is placed
            // first.
            if (point1.EndPoint2I.X == 0 && point2.EndPoint2I.X == 0) //只有计算到X等于0是才进行判断
            {
                if (point1.EndPoint2I.Y < point2.EndPoint2I.Y)
                {
                    return point1After;
                }
                if (point1.EndPoint2I.Y > point2.EndPoint2I.Y)
                {
                    return point1Before;
                }
            }
            // A point on the X axis has the smallest angle, so it precedes any point off the axis.
            if (point1.EndPoint2I.Y == 0 && point2.EndPoint2I.Y != 0)
            {
                return point1Before;
            }
            if (point1.EndPoint2I.Y!=0 && point2.EndPoint2I.Y == 0)
            {
                return point1After;
            }
            // A point on the Y axis is placed after any point not on it.
            if (point1.EndPoint2I.X == 0 && point1.EndPoint2I.Y != 0 && point2.EndPoint2I.X != 0)
            {
                return point1After;
            }
            if (point2.EndPoint2I.X == 0 && point2.EndPoint2I.Y != 0 && point1.EndPoint2I.X != 0)
            {
                return point1Before;
            }
            // A smaller cosine means a wider angle from +X, so that point sorts later.
            if (point1.CosA - point2.CosA < MathToolsBasis.NegPrecision)
            {
                return point1After;
            }
            if (point1.CosA-point2.CosA > MathToolsBasis.Precision)
            {
                return point1Before;
            }
            // When the cosines are within tolerance, the same ratio is compared exactly by
            // cross-multiplying numerator and denominator. The denominator was truncated to an int
            // when the record was built.
            if (point1.Molecule * point2.Denominator < point2.Molecule * point1.Denominator)
            {
                return point1After;
            }
            if (point1.Molecule * point2.Denominator > point2.Molecule * point1.Denominator)
            {
                return point1Before;
            }
            // On an exact angle tie, the point with smaller X comes first, then the one with
            // larger Y; identical points return 0.
            if (point1.EndPoint2I.X <point2.EndPoint2I.X)//当上边的条件不满足时进行这一条比较
            {
                return point1Before;
            }
            if (point1.EndPoint2I.X >point2.EndPoint2I.X)
            {
                return point1After;
            }
            if (point1.EndPoint2I.Y<point2.EndPoint2I.Y)
            {
                return point1After;
            }
            if (point1.EndPoint2I.Y >point2.EndPoint2I.Y)
            {
                return point1Before;
            }
            return 0;
        }

        /// <summary>
        /// 将三维的平面上三个点转化为二维点
        /// </summary>
        /// <param name="basicPoints"></param>
        /// <returns></returns>
        public static One2DPlaneThreeBasic2DPoints ChangePlaneBasic3DPointTo2D(One2DPlaneThreeBasic3DPoints basicPoints)
        {
            // Turns the three 3D basic points into plane coordinates: the origin goes to (0,0),
            // the X-axis point to (|OX|,0), and the Y-axis point is placed by the same
            // law-of-cosines formula as Chang3DTo2D.
            var zeroPoint = basicPoints.ZeroPoint;
            var xAxisPoint = basicPoints.XAxisPoint;
            var yAxisPoint = basicPoints.YAxisPoint;
            var xAxisX = GetTwoPointDistance(basicPoints.ZeroPoint, basicPoints.XAxisPoint);
            var dis1 = GetTwoPointDistancePow2(yAxisPoint, zeroPoint);
            var dis2 = GetTwoPointDistancePow2(yAxisPoint, xAxisPoint);
            // Example: origin (4,3,5), X point (0,3,5) and Y point (4,0,5) give xAxisX=4, dis1=9
            // and dis2=25, so yAxisX=(9-25+16)/8=0 and yAxisY=3.
            var yAxisX = (dis1 - dis2 + xAxisX * xAxisX) / (2 * xAxisX); //x轴坐标
            var yAxisY = Math.Sqrt(Math.Abs(dis1 - yAxisX * yAxisX)); //y轴坐标
            var zero = new Vector2I(0, 0);
            // These integer points feed GetCoordinateTransformationParameter, whose zero checks on
            // XAxisPoint.X and YAxisPoint.Y apply to the values after this conversion.
            var x = new Vector2I(MathToolsBasis.DoubleToInt(xAxisX), 0);
            var y = new Vector2I(MathToolsBasis.DoubleToInt(yAxisX), MathToolsBasis.DoubleToInt(yAxisY));
            return new One2DPlaneThreeBasic2DPoints() { ZeroPoint = zero, XAxisPoint = x, YAxisPoint = y };
        }
    }
}
