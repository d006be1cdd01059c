/*
 * Provides shared helpers for intima thickness measurement. They compute the Y variance of a
 * contour and thickness statistics from paired upper and lower boundary points. They also clamp a
 * selection rectangle to the image and pass narrow contours of a binary image to ImageTools.
 * Limits, pixel size and threshold are kept in protected fields, so every helper and any derived
 * class reads the same settings. CarotidIntimaMeasurementBothResult pairs an upper-wall and a
 * lower-wall result under one error code.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Emgu.CV.Util;
using Alsaren.IUS.Common.Log;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    /// <summary>
    /// Intima thickness measurement
    /// </summary>
    public class CarotidIntimaMeasurement
    {
        #region Private and protected Const variable

        protected const float LowerWallMaxIntimaThick = 0.12f;
        protected const float UpperWallMaxIntimaThick = 0.1f;
        protected const float LowerWallMinIntimaThick = 0.03f;
        protected const float UpperMinIntimaThick = 0.01f;

        #endregion

        #region Private and protected variable

        /// <summary>
        /// Max pixel size allowed by neighborhood in intima direction
        /// </summary>
        protected int MaxIntimaThickPix;

        /// <summary>
        /// Minimum intimal thickness can be distinguished
        /// </summary>
        protected int MinIntimaThickPix = 1;

        /// <summary>
        /// Remove ROI if the value is too small
        /// </summary>
        protected int MinRoiHeight = 5;

        /// <summary>
        /// Trim Range of upper boundary of lower intima
        /// </summary>
        protected int LowerIntimaUpperEdgeTrimRange = 6;
        protected float PhysicalPerPixel;
        protected int ImageThreshold;

        #endregion

        #region Contour Index
        /// <summary>
        /// Find the variance of the point sequence in the Y direction
        /// </summary>
        /// <param name="vectorPoint"></param>
        /// <returns></returns>
        protected double GetVariance(VectorOfPoint vectorPoint)
        {
            // Computes the population variance of the Y coordinates, dividing by the count rather
            // than count minus one, and ignores X. Example: Y values 2, 4 and 6 give mean 4 and
            // variance (4+0+4)/3 ≈ 2.67.
            double sum = 0;
            int pointNum = vectorPoint.Size;
            for (int i = 0; i < pointNum; i++)
            {
                sum += vectorPoint[i].Y;
            }
            // With no points this is 0/0 in double arithmetic, so the mean and the returned
            // variance are NaN and no exception is thrown.
            double avg = sum / pointNum;
            sum = 0;
            for (int i = 0; i < pointNum; i++)
            {
                sum += (vectorPoint[i].Y - avg) * (vectorPoint[i].Y - avg);
            }
            return sum / pointNum;
        }
        #endregion

        #region Data Statistics

        /// <summary>
        /// Holds either a full set of statistics or only an error code. The one-argument
        /// constructor leaves every number at 0.
        /// </summary>
        protected class DataStatisticsResult
        {
            public float MaxThick { get; }
            public float MinThick { get; }
            public float AverageThick { get; }
            public float SdThickness { get; }
            public float ValidPointsNum { get; }
            /// <summary>
            /// These two are public fields, so unlike the get-only properties they can be changed
            /// after construction.
            /// </summary>
            public float ThicknessStd;
            public CarotidIntimaMeasureErrorCode ErrorCode;

            /// <summary>
            /// Initial with necessary nformation
            /// </summary>
            /// <param name="errorCode"></param>
            /// <param name="maxThick"></param>
            /// <param name="minThick"></param>
            /// <param name="averageThick"></param>
            /// <param name="sdThickness"></param>
            /// <param name="validPointsNum"></param>
            /// <param name="thicknessStd"></param>
            public DataStatisticsResult(CarotidIntimaMeasureErrorCode errorCode, float maxThick, float minThick, float averageThick, float sdThickness, float validPointsNum, float thicknessStd) : this(errorCode)
            {
                MaxThick = maxThick;
                MinThick = minThick;
                AverageThick = averageThick;
                SdThickness = sdThickness;
                ValidPointsNum = validPointsNum;
                ThicknessStd = thicknessStd;
            }

            /// <summary>
            ///  Initial with simple information (failed or invalid)
            /// </summary>
            /// <param name="errorCode"></param>
            public DataStatisticsResult(CarotidIntimaMeasureErrorCode errorCode)
            {
                ErrorCode = errorCode;
            }


        }
        /// <summary>
        /// Get statistics of measurement
        /// </summary>
        /// <param name="upperPoint"></param>
        /// <param name="lowerPoint"></param>
        /// <param name="invalidPitPointsNum"></param>
        /// <param name="invalidSmoothedPointNum"></param>
        /// <returns></returns>
        protected DataStatisticsResult GetDataStatistics(List<Point> upperPoint, List<Point> lowerPoint, int invalidPitPointsNum, int invalidSmoothedPointNum)
        {
            try
            {
                // Only an empty upper list fails here. An empty lower list gives an empty
                // thickness array, so Max() on it throws and the catch returns a zero-valued
                // Failed result.
                if (upperPoint.Count == 0)
                {
                    return new DataStatisticsResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                // Thickness is paired by index, lowerPoint[j] against upperPoint[j], so the lists
                // must be aligned and upperPoint must be at least as long as lowerPoint, or the
                // indexer throws into the catch. Example: upper Y 100 and lower Y 108 give 8.
                var thicknessList = new int[lowerPoint.Count];
                var tmpThick = 0;
                for (int j = 0; j < thicknessList.Length; j++)
                {
                    thicknessList[j] = Math.Abs(lowerPoint[j].Y - upperPoint[j].Y);
                    tmpThick += thicknessList[j];
                }
                float avgThick = (float)tmpThick / (float)thicknessList.Length;
                //calculate valid points num rate
                var allPointNums = upperPoint.Count + lowerPoint.Count;
                // Sums the two invalid counts and divides by all upper and lower points. Example:
                // 6 and 4 with 100 upper and 100 lower points give 10 / 200 = 0.05.
                var valiPointsNumRate = allPointNums == 0 ? 0 : (float)(invalidPitPointsNum + invalidSmoothedPointNum) / allPointNums;
                //calculate std
                var stdThick = MathToolsBasis.GetStandardDeviation(thicknessList);
                // The argument order puts this ratio into SdThickness, twice the pair count into
                // ValidPointsNum and the MathToolsBasis deviation into ThicknessStd.
                return new DataStatisticsResult(CarotidIntimaMeasureErrorCode.Success,
                    thicknessList.Max(), thicknessList.Min(), avgThick, valiPointsNumRate,
                    2 * thicknessList.Length, stdThick);
            }
            catch (Exception ex)
            {
                // Any exception, including mismatched list lengths, is logged and becomes Failed
                // with all values 0.
                Logger.WriteLineError($"CarotidIntimaMeasureResult GetDataStatistics error." +
                                      $"{ex.Message},{ex.StackTrace}");
                return new DataStatisticsResult(CarotidIntimaMeasureErrorCode.Failed, 0, 0, 0, 0, 0, 0);
            }
        }

        #endregion

        #region ImageProcess

        /// <summary>
        /// Intercept picture area
        /// </summary>
        /// <param name="selectRect"></param>
        /// <param name="imageSize"></param>
        /// <returns></returns>
        protected Rectangle GetImageRoi(IntimaRect selectRect, Size imageSize)
        {
            int xBeignCoordinateOfRoi = selectRect.Left;
            int yBeignCoordinateOfRoi = selectRect.Top;
            int widthOfRoi = selectRect.Width;
            int heightOfRoi = selectRect.Height;
            // Only the far edges are clamped, and Left and Top are kept as given. A rectangle that
            // runs past the right or bottom border is cut to end one pixel short of it. Example:
            // width 640, Left 600 and Width 100 give 640 - 1 - 600 = 39, while Width 40 fits and
            // stays 40.
            if (xBeignCoordinateOfRoi + widthOfRoi > imageSize.Width)
            {
                widthOfRoi = imageSize.Width - 1 - xBeignCoordinateOfRoi;
            }
            if (yBeignCoordinateOfRoi + heightOfRoi > imageSize.Height)
            {
                heightOfRoi = imageSize.Height - 1 - yBeignCoordinateOfRoi;
            }
            return new Rectangle(xBeignCoordinateOfRoi, yBeignCoordinateOfRoi, widthOfRoi, heightOfRoi);
        }

        /// <summary>
        /// Removes small impurities and covers in the image
        /// </summary>
        /// <param name="image"></param>
        protected void RemoveImpurity(Image<Gray, byte> image)
        {
            // Every contour narrower than half the image width is passed to ImageTools with its
            // points, its bounding box and this same image. Wider contours are skipped.
            var vectOfContours = ImageTools.FindContours(image);
            int maxWidth = image.Width / 2;
            int contoursNumber = vectOfContours.Size;
            for (int i = 0; i < contoursNumber; ++i)
            {
                var vp = vectOfContours[i];
                var rectRange = CvInvoke.BoundingRectangle(vp);

                if (rectRange.Width < maxWidth)
                {
                    var array = vp.ToArray();
                    //Vertical line
                    if (rectRange.Height > rectRange.Width)
                    {
                        ImageTools.ChangeImageH(image, array, rectRange);
                    }
                    else //Horizontal line
                    {
                        ImageTools.ChangeImageW(image, array, rectRange);
                    }
                }
            }
        }
        #endregion
    }

    #region Both calculation

    /// <summary>
    /// Groups an upper-wall and a lower-wall result under one overall code. The single-argument
    /// constructor leaves both results null.
    /// </summary>
    public class CarotidIntimaMeasurementBothResult
    {
        public CarotidIntimaMeasureErrorCode ErrorCode { get; }
        public CarotidIntimaMeasureResult UpperMeasureResult { get; }

        public CarotidIntimaMeasureResult LowerMeasureResult { get; }

        public CarotidIntimaMeasurementBothResult(CarotidIntimaMeasureErrorCode errorCode,
            CarotidIntimaMeasureResult upperMeasureResult, CarotidIntimaMeasureResult lowerMeasureResult) : this(errorCode)
        {
            UpperMeasureResult = upperMeasureResult;
            LowerMeasureResult = lowerMeasureResult;
        }

        /// <summary>
        ///  Initial with simple information (failed or invalid)
        /// </summary>
        /// <param name="errorCode"></param>
        public CarotidIntimaMeasurementBothResult(CarotidIntimaMeasureErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }
    }

    #endregion
}
