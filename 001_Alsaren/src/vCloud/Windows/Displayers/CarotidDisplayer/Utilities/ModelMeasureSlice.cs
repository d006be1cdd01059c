/*
 * Cuts a polygon out of a model slice and returns it as a rotated, cropped grayscale bitmap.
 * SetMeasureSliceData must run first: it stores the polygon vertices and fills a reusable buffer
 * with the slice pixels inside the polygon and zero outside. GetModelMeasureBitmap then stores the
 * coordinate transformation and rotates the buffer about the polygon centre. The angle is measured
 * toward a border point picked through the 3D mapping. It may also turn the result 180 degrees and
 * mirror it, then crops to the transformed polygon. The buffer, its size and the vertex list are
 * state shared between the two calls.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;
using Point = System.Drawing.Point;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public class ModelMeasureSlice
    {
        /// <summary>
        /// Reusable buffer that grows in SetMeasureSliceData and never shrinks, so it can be longer
        /// than SliceWidth * SliceHeight.
        /// </summary>
        private ModelSlice _measureModelSlice;
        /// <summary>
        /// Polygon vertices in slice pixel coordinates; they are later passed through the same
        /// rotation, turn and mirror as the image to find the crop.
        /// </summary>
        private List<Vector2I> _imageEndPoint;
        private readonly float _precision;
        private readonly float _negPrecision;
        /// <summary>
        /// Set by GetModelMeasureBitmap and read by the angle and 180-degree checks that map slice
        /// pixels to 3D.
        /// </summary>
        private CoordinateTransformation3D _coordinateTransformation3D;

        /// <summary>
        /// maxSliceLength only sizes the first buffer; larger slices replace it later.
        /// </summary>
        public ModelMeasureSlice(int maxSliceLength)
        {
            _precision = MathToolsBasis.Precision;
            _negPrecision = MathToolsBasis.NegPrecision;
            _measureModelSlice = new ModelSlice
                                 {
                                     SliceImageData = new byte[maxSliceLength]
                                 };
        }

        /// <summary>
        /// Requires modelSlice.SliceImageData to hold at least SliceWidth * SliceHeight bytes in
        /// row-major order. Returns false and logs if an exception escapes.
        /// </summary>
        public bool SetMeasureSliceData(ModelSlice modelSlice, List<Vector2I> imagePointList)
        {
            try
            {
                int sliceLength = modelSlice.SliceWidth * modelSlice.SliceHeight;
                if (sliceLength > _measureModelSlice.SliceImageData.Length)
                {
                    _measureModelSlice.SliceImageData = new byte[sliceLength];
                }
                // The list is copied, so adding to or removing from the caller's list later does
                // not move the crop polygon.
                _imageEndPoint = new List<Vector2I>(imagePointList);
                var lines = MathTools2D.GetPolygonEdgeLineEquation(imagePointList);
                GetImageInLines(lines, modelSlice);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ModelMeasureSlice SetMeasureSliceData have an error," + ex.Message + "," + ex.StackTrace);
                return false;
            }


        }

        /// <summary>
        /// Returns null and logs when an exception escapes.
        /// </summary>
        public Bitmap GetModelMeasureBitmap(CoordinateTransformation3D coordinateTransformation3D, ClipCategory clipCategory, bool isFlip)
        {
            try
            {
                _coordinateTransformation3D = coordinateTransformation3D;
                using (var sliceMat = new Mat(_measureModelSlice.SliceHeight, _measureModelSlice.SliceWidth, DepthType.Cv8U, 1))
                {
                    // Only width * height bytes are copied, since the buffer may be longer than
                    // the current slice.
                    Marshal.Copy(_measureModelSlice.SliceImageData, 0, sliceMat.DataPointer, _measureModelSlice.SliceWidth * _measureModelSlice.SliceHeight);
                    RotateParameter rotateParameter = GetRotateParameter(clipCategory);
                    using (var resultMat = new Mat(rotateParameter.ImageRotatedSize, DepthType.Cv8U, 1))
                    {
                        CvInvoke.WarpAffine(sliceMat, resultMat, rotateParameter.MapMatrix, resultMat.Size, Inter.Linear);
                        // The vertices go through the same map matrix as the image, so they still
                        // locate the polygon after the warp.
                        List<Vector2> rotatedPoints = MathTools2D.GetRotatedPoints(MathTools2D.ChangeVector2IToPoint(_imageEndPoint), rotateParameter.MapMatrix);
                        if (rotateParameter.Add180)
                        {
                            CvInvoke.Rotate(resultMat, resultMat, RotateFlags.Rotate180);
                            rotatedPoints = GetRotated180EndPoints(rotatedPoints, resultMat.Size);
                        }
                        // The horizontal mirror is applied when isFlip is false.
                        if (!isFlip)
                        {
                            CvInvoke.Flip(resultMat, resultMat, FlipType.Horizontal);
                            rotatedPoints = GetFlipedEndPoints(rotatedPoints, resultMat.Size);
                        }
                        // The crop comes from the transformed vertices, so the 180 turn and the
                        // mirror above must be applied to them in the same order as to the image.
                        Rectangle rect = GetMinRoi(rotatedPoints, resultMat.Size);
                        using (var image = resultMat.ToImage<Gray, byte>(false))
                        {
                            // Clone hands the caller a separate Bitmap object.
                            return image.Copy(rect).Bitmap.Clone() as Bitmap;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ModelMeasureSlice GetModelMeasureBitmap have an error," + ex.Message + "," + ex.StackTrace);
                return null;
            }


        }

        /// <summary>
        /// Bounding box of the rounded vertices, widened by one pixel on each side and clamped into
        /// [0, width] by [0, height]. Example: x from 10.4 to 50.6 gives left 10 and right 51.
        /// Widening makes them 9 and 52, so the width is 43.
        /// </summary>
        private Rectangle GetMinRoi(List<Vector2> endPoints, Size imageSize)
        {
            int left = Int32.MaxValue;
            int right = 0;
            int top = Int32.MaxValue;
            int bottom = 0;
            for (int i = 0; i < endPoints.Count; i++)
            {
                if (endPoints[i].X < left)
                {
                    left = (int)Math.Round(endPoints[i].X);
                }
                if (endPoints[i].X > right)
                {
                    right = (int)Math.Round(endPoints[i].X);
                }
                if (endPoints[i].Y < top)
                {
                    top = (int)Math.Round(endPoints[i].Y);
                }
                if (endPoints[i].Y > bottom)
                {
                    bottom = (int)Math.Round(endPoints[i].Y);
                }
            }

            left = Math.Min(left - 1, imageSize.Width);
            left = Math.Max(0, left);

            right = Math.Min(right + 1, imageSize.Width);
            right = Math.Max(0, right);

            top = Math.Min(top - 1, imageSize.Height);
            top = Math.Max(0, top);

            bottom = Math.Min(bottom + 1, imageSize.Height);
            bottom = Math.Max(0, bottom);

            Rectangle rect = new Rectangle(new Point(left, top), new Size(right - left, bottom - top));
            return rect;
        }

        /// <summary>
        /// Maps each vertex to where a 180-degree turn of an image of imageSize sends it. After
        /// rounding and clamping into the image, (x, y) becomes (W - 1 - x, H - 1 - y). Example:
        /// with W = 100 and H = 50, (10, 5) becomes (89, 44).
        /// </summary>
        private List<Vector2> GetRotated180EndPoints(List<Vector2> endPoints, Size imageSize)
        {
            List<Vector2> rotated180End = new List<Vector2>();
            foreach (var point in endPoints)
            {
                int nx = (int)Math.Round(point.X);
                nx = Math.Max(0, nx);
                nx = Math.Min(imageSize.Width - 1, nx);

                int ny = (int)Math.Round(point.Y);
                ny = Math.Max(0, ny);
                ny = Math.Min(imageSize.Height - 1, ny);

                nx = imageSize.Width - 1 - nx;
                ny = imageSize.Height - 1 - ny;

                rotated180End.Add(new Vector2(nx, ny));
            }
            return rotated180End;
        }

        /// <summary>
        /// Horizontal mirror of the vertices: after rounding and clamping, x becomes W - 1 - x,
        /// while y is only rounded and clamped.
        /// </summary>
        private List<Vector2> GetFlipedEndPoints(List<Vector2> endPoints, Size imageSize)
        {
            List<Vector2> rotated180End = new List<Vector2>();
            int lenX = imageSize.Width - 1;

            foreach (var point in endPoints)
            {
                int nx = (int)Math.Round(point.X);
                nx = Math.Max(0, nx);
                nx = Math.Min(lenX, nx);

                int ny = (int)Math.Round(point.Y);
                ny = Math.Max(0, ny);
                ny = Math.Min(imageSize.Height - 1, ny);

                nx = lenX - nx;

                rotated180End.Add(new Vector2(nx, ny));
            }
            return rotated180End;
        }

        /// <summary>
        /// Walks the slice in row-major order, so index equals row * width + col in both the source
        /// and the buffer. Where IsIntPolygon returns a positive value for the pixel, the source
        /// byte is copied; otherwise 0 is written. The width and height set here are the ones
        /// GetModelMeasureBitmap later uses to size its Mat.
        /// </summary>
        private void GetImageInLines(List<LineEquation> lines, ModelSlice modelSlice)
        {
            try
            {
                _measureModelSlice.SliceWidth = modelSlice.SliceWidth;
                _measureModelSlice.SliceHeight = modelSlice.SliceHeight;
                int index = 0;
                for (int row = 0; row < _measureModelSlice.SliceHeight; row++)
                {
                    for (int col = 0; col < _measureModelSlice.SliceWidth; col++)
                    {
                        if (MathTools2D.IsIntPolygon(new Vector2I(col, row), lines) > 0)
                        {
                            _measureModelSlice.SliceImageData[index] = modelSlice.SliceImageData[index];
                        }
                        else
                        {
                            _measureModelSlice.SliceImageData[index] = 0;
                        }
                        index++;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ModelMeasureSlice GetImageInLines have an error," + ex.Message + "," + ex.StackTrace);
            }
        }

        /// <summary>
        /// Searches the top row and the rightmost column for a border point whose 3D Y, through the
        /// stored transformation, is within Precision of the centre's 3D Y. The first such point is
        /// returned. With no hit, it returns the candidate with the smallest Y difference, or (0,
        /// 0) if every candidate equals the centre. The corner (width - 1, 0) is listed twice,
        /// which does not change the result.
        /// </summary>
        private Point GetOtherPointEqualY(Point centerPoint2D)
        {
            Vector3D p1 = MathTools3D.Change2DTo3D(centerPoint2D, _coordinateTransformation3D);
            var p2 = new Point(0, 0);
            double leastDistinct = Int32.MaxValue;
            var points = new List<Point>();
            for (int i = 0; i < _measureModelSlice.SliceWidth; i++)
            {
                points.Add(new Point(i, 0));
            }
            int len = _measureModelSlice.SliceWidth - 1;
            for (int i = 0; i < _measureModelSlice.SliceHeight; i++)
            {
                points.Add(new Point(len, i));
            }
            foreach (Point p in points)
            {
                if (p == centerPoint2D)
                {
                    continue;
                }
                Vector3D p3d = MathTools3D.Change2DTo3D(p, _coordinateTransformation3D);
                var distinct = Math.Abs(p3d.Y - p1.Y);
                if (distinct < _precision)
                {
                    return p;
                }
                if (distinct < leastDistinct)
                {
                    leastDistinct = distinct;
                    p2 = p;
                }
            }
            return p2;
        }
        /// <summary>
        /// Same search as GetOtherPointEqualY, comparing 3D X instead of Y.
        /// </summary>
        private Point GetOtherPointEqualX(Point centerPoint2D)
        {
            Vector3D p1 = MathTools3D.Change2DTo3D(centerPoint2D, _coordinateTransformation3D);
            var p2 = new Point(0, 0);
            double leastDistinct = Int32.MaxValue;
            var points = new List<Point>();
            for (int i = 0; i < _measureModelSlice.SliceWidth; i++)
            {
                points.Add(new Point(i, 0));
            }
            int len = _measureModelSlice.SliceWidth - 1;
            for (int i = 0; i < _measureModelSlice.SliceHeight; i++)
            {
                points.Add(new Point(len, i));
            }
            foreach (Point p in points)
            {
                if (p == centerPoint2D)
                {
                    continue;
                }
                Vector3D p3d = MathTools3D.Change2DTo3D(p, _coordinateTransformation3D);
                var distinct = Math.Abs(p3d.X - p1.X);
                if (distinct < _precision)
                {
                    return p;
                }
                if (distinct < leastDistinct)
                {
                    leastDistinct = distinct;
                    p2 = p;
                }
            }
            return p2;
        }

        /// <summary>
        /// Orders the two points so the vector runs from the smaller Y to the larger, or from the
        /// smaller X to the larger when Y is equal. The result therefore never has a negative Y,
        /// and its angle to the x axis stays within 0 to π. Example: (5, 8) and (2, 3) give (3, 5).
        /// </summary>
        private Vector2 GetVector(Point p1, Point p2)
        {
            Point p, q;
            if (Math.Abs(p1.Y - p2.Y) < _precision) //p1.Y == p2.Y
            {
                if (p1.X < p2.X)
                {
                    p = p1;
                    q = p2;
                }
                else
                {
                    p = p2;
                    q = p1;
                }
            }
            else if (p1.Y - p2.Y < _negPrecision) //p1.Y < p2.Y
            {
                p = p1;
                q = p2;
            }
            else
            {
                p = p2;
                q = p1;
            }
            return new Vector2(q.X - p.X, q.Y - p.Y);
        }

        /// <summary>
        /// Angle between the centre-to-border-point direction and the horizontal reference (width -
        /// 1, 0), taken from the acos of their cosine and converted by ChangeRadianToAngle.
        /// Transverse clips match the border point on 3D Y, and every other category on 3D X.
        /// </summary>
        private double GetRotateAngle(Point centerPoint, ClipCategory clipType)
        {
            Point leftMiddle;
            if (clipType == ClipCategory.Transverse)
            {
                leftMiddle = GetOtherPointEqualY(centerPoint);
            }
            else
            {
                leftMiddle = GetOtherPointEqualX(centerPoint);
            }
            Vector2 vector0 = GetVector(centerPoint, leftMiddle); //Rotate Axis Vector
            var vector1 = new Vector2(_measureModelSlice.SliceWidth - 1, 0); //Reference Axis Vector

            return MathToolsBasis.ChangeRadianToAngle(Math.Acos(MathTools2D.GetCosA2D(vector0, vector1)));
        }

        private RotateParameter GetRotateParameter(ClipCategory clipType)
        {
            try
            {
                // The rotation pivot is the centre of the stored polygon vertices.
                Point centerPoint = MathTools2D.GetCenterPoint(_imageEndPoint);
                double rotateAngle = GetRotateAngle(centerPoint, clipType);
                return GetRotateMatrix(centerPoint, rotateAngle, clipType);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ModelMeasureSlice GetRotateParameter have an error," + ex.Message + "," + ex.StackTrace);
                // On failure the parameter carries a null matrix and a zero size.
                return new RotateParameter(null);
            }

        }
        /// <summary>
        /// Builds the map matrix, then rotates the image end points from GetImageEndPoint to find
        /// the extent of the rotated image. Each dimension is the extent rounded plus 1. Example:
        /// rotated x from -3.2 to 96.7 gives a width of 101.
        /// </summary>
        private RotateParameter GetRotateMatrix(Point center, double rotateAngle, ClipCategory clipType)
        {
            try
            {
                var currentSize = new Size(_measureModelSlice.SliceWidth, _measureModelSlice.SliceHeight);
                Matrix<double> mapMarix = MathTools2D.GetImageMapMatrix(center, rotateAngle, currentSize);

                List<Point> oPoints = MathTools2D.GetImageEndPoint(currentSize);
                List<Vector2> rPoints = MathTools2D.GetRotatedPoints(oPoints, mapMarix); //Rotated end points

                CoordinateRange range = MathTools2D.GetCoordinateRange(rPoints);
                var imageRotatedSize = new Size((int)Math.Round(Math.Abs(range.MaxX - range.MinX)) + 1,
                                                (int)Math.Round(Math.Abs(range.MaxY - range.MinY)) + 1); //Rotated image Size

                // Add180 is set for Transverse clips when the original point that becomes topmost
                // after rotation has a 3D Y greater than the centre's by more than Precision. For
                // Sagittal clips the same test uses 3D X. Other categories never turn 180.
                bool add180 = false;
                int topIndex = MathTools2D.GetTopPointIndex(rPoints);
                Vector3D p1 = MathTools3D.Change2DTo3D(oPoints[topIndex], _coordinateTransformation3D);
                Vector3D p2 = MathTools3D.Change2DTo3D(center, _coordinateTransformation3D);
                if (clipType == ClipCategory.Transverse && p1.Y - p2.Y > _precision)
                {
                    add180 = true;
                }
                if (clipType == ClipCategory.Sagittal && p1.X - p2.X > _precision)
                {
                    add180 = true;
                }

                return new RotateParameter
                       {
                           Add180 = add180,
                           ImageRotatedSize = imageRotatedSize,
                           Angle = rotateAngle,
                           MapMatrix = mapMarix
                       };
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ModelMeasureSlice GetRotateMatrix error," + ex.Message + "," + ex.StackTrace);
                return new RotateParameter(null);
            }

        }

    }
}
