/*
 * Measures the carotid intima in a grayscale image. DetectVessel supplies upper and lower vessel
 * edge point lists, and DetectIntimaApi passes each one to DetectIntima. DetectIntima cuts an edge
 * into 100-point chunks, builds a region of interest up to 40 pixels tall around each chunk, and
 * runs the wall measurement on every region. Of the successful regions, the one with the smallest
 * thickness standard deviation supplies the rectangle and result. _imgHeight is set in
 * DetectIntimaApi and read later by GetImageRoiList. Failures become a Failed result or an empty
 * IntimaDetectResult rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    public class IntimaAutoDetect
    {
        /// <summary>
        /// Height of the current image, used to clamp region bottoms; it only holds a valid value
        /// once DetectIntimaApi has set it.
        /// </summary>
        private int _imgHeight;
        /// <summary>
        /// Number of edge points in each chunk; each chunk yields one region of interest.
        /// </summary>
        private const int OneRectWidth = 100;

        public IntimaDetectResult DetectIntimaApi(CarotidIntimaMeasureParameter measureParameter)
        {
            // The Emgu image is disposed in finally, whether detection succeeds or throws.
            var img = new Image(measureParameter.Image);
            try
            {
                _imgHeight = img.Height;
                var detectVessel = new DetectVessel();
                var edgeLines = detectVessel.GetVessel(img);
                var upperResult = DetectIntima(edgeLines.UpperLinePoints.ToArray(), measureParameter, IntimaType.UpperIntima);
                var lowerResult = DetectIntima(edgeLines.LowerLinePoints.ToArray(), measureParameter, IntimaType.LowerIntima);
                return new IntimaDetectResult
                {
                    UpperRect = upperResult.Rect,
                    UpperIntimaResult = upperResult.MeasureResult,
                    LowerRect = lowerResult.Rect,
                    LowerIntimaResult = lowerResult.MeasureResult
                };
            }
            catch (Exception)
            {
                // An exception anywhere, including in vessel detection, returns a default result
                // instead of propagating.
                return new IntimaDetectResult();
            }
            finally
            {
                img.Dispose();
            }
        }

        private OneEdgeDetectResult DetectIntima(Point[] points, CarotidIntimaMeasureParameter measureParameter, IntimaType detectType)
        {
            if (detectType == IntimaType.UpperIntima)
            {
                return new OneEdgeDetectResult(new IntimaRect(0, 0, 0, 0),
                    new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed));
            }
            try
            {
                // An edge with fewer than 20 points is treated as too short to measure.
                if (points.Length < 20)
                {
                    return new OneEdgeDetectResult(new IntimaRect(0, 0, 0, 0), new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed));
                }
                var imageRoiList = GetImageRoiList(points);
                List<CarotidIntimaMeasureResult> intimaResultList;
                if (detectType == IntimaType.UpperIntima)
                {
                    intimaResultList = DetectUpperIntima(imageRoiList, measureParameter);
                }
                else
                {
                    intimaResultList = DetectLowerIntima(imageRoiList, measureParameter);
                }
                // An empty list, including one returned after a caught exception during measuring,
                // is reported as Failed.
                if (intimaResultList.Count == 0)
                {
                    return new OneEdgeDetectResult(new IntimaRect(0, 0, 0, 0), new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed));
                }
                // Picks the successful result with the lowest ThicknessStd. Starting at 100 means
                // a deviation of 100 or more is never chosen: successes with 3.2 and 1.8 pick 1.8,
                // but a lone success of 120 leaves index at -1 and returns Failed.
                var minThicknessStd = 100f;
                var index = -1;
                for (int i = 0; i < intimaResultList.Count; i++)
                {
                    if (intimaResultList[i].ErrorCode != CarotidIntimaMeasureErrorCode.Success)
                    {
                        continue;
                    }
                    if (minThicknessStd <= intimaResultList[i].ThicknessStd)
                    {
                        continue;
                    }
                    minThicknessStd = intimaResultList[i].ThicknessStd;
                    index = i;
                }
                if (index == -1)
                {
                    return new OneEdgeDetectResult(new IntimaRect(0, 0, 0, 0), new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed));
                }
                else
                {
                    return new OneEdgeDetectResult(ChangeRect(imageRoiList[index]), intimaResultList[index]);
                }

            }
            catch (Exception)
            {
                return new OneEdgeDetectResult(new IntimaRect(0, 0, 0, 0),
                    new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed));
            }

        }

        /// <summary>
        /// Copies left, top, width and height unchanged into the result's rectangle type.
        /// </summary>
        private static IntimaRect ChangeRect(Rectangle rectangle)
        {
            return new IntimaRect(rectangle.Left,
                rectangle.Top,
                rectangle.Width,
                rectangle.Height);
        }

        /// <summary>
        /// Splits the edge into consecutive chunks of OneRectWidth points. With 100 or more points,
        /// a trailing remainder under 50 is dropped and a remainder of 50 or more becomes its own
        /// chunk. For 230 points, 230/100+1 = 3 and the remainder of 30 lowers this to 2 chunks
        /// covering 200 points; 260 points gives 3 chunks of 100, 100 and 60.
        /// </summary>
        private List<Rectangle> GetImageRoiList(Point[] points)
        {
            int pointsLength = points.Length;
            var trunkList = new List<Point[]>();
            if (pointsLength < OneRectWidth)
            {
                trunkList.Add(points);
            }
            else
            {
                int recCount = pointsLength / OneRectWidth + 1;
                if (pointsLength % OneRectWidth < 50)
                {
                    recCount--;
                }

                int skipCount = 0;
                for (int i = 0; i < recCount; i++)
                {
                    var temp = points.Skip(skipCount).Take(OneRectWidth).ToArray();
                    trunkList.Add(temp);
                    skipCount += OneRectWidth;
                }
            }
            var result = new List<Rectangle>();
            foreach (var item in trunkList)
            {
                var rect = CvInvoke.BoundingRectangle(new VectorOfPoint(item));
                // The region spans from 20 pixels above to 20 pixels below the chunk's top edge,
                // clamped to the image, and takes its width from the chunk's bounding box. A chunk
                // with top 10 in a 480-pixel-high image gets roiTop 0, roiBottom 30 and height 30.
                var roiTop = Math.Max(rect.Top - 20, 0);
                var roiBottom = Math.Min(rect.Top + 20, _imgHeight - 1);
                result.Add(new Rectangle(new Point(rect.Left, roiTop), new Size(rect.Width, roiBottom - roiTop)));
            }

            return result;
        }

        /// <summary>
        /// Preprocesses the whole image once, then crops a binary image and a Canny image for each
        /// region. Only regions whose preprocessing succeeded are measured, so a skipped region
        /// adds no entry to the result list. All crops are disposed in finally, and any exception
        /// yields an empty list.
        /// </summary>
        private List<CarotidIntimaMeasureResult> DetectUpperIntima(List<Rectangle> rectList,
            CarotidIntimaMeasureParameter measureParameter)
        {
            var imageRoiListForBinary = new Image[rectList.Count];
            var imageRoiListForCanny = new Image[rectList.Count];
            var result = new List<CarotidIntimaMeasureResult>();
            var physicalPerPixel = measureParameter.PhysicalPerPixel;
            try
            {
                var measure = new CarotidUpperIntimaMeasurement();
                using (var img = CarotidUpperIntimaMeasurement.ImagePreprocessing(measureParameter))
                {
                    for (int i = 0; i < rectList.Count; i++)
                    {
                        var once = measure.ImagePreprocessingUpper(img, rectList[i], 0);
                        if (once.IsSuccess)
                        {
                            imageRoiListForBinary[i] = once.ImageRoiBinary;
                            imageRoiListForCanny[i] = once.ImageRoiCanny;
                        }
                    }
                }
                for (int i = 0; i < imageRoiListForBinary.Length; i++)
                {
                    if (imageRoiListForBinary[i] != null)
                    {
                        // Each crop's own ROI is passed alongside the region rectangle, and a new
                        // measurement object is created for each region.
                        var measureResult = new CarotidUpperIntimaMeasurement().MeasureUpperWall(imageRoiListForBinary[i],
                            imageRoiListForCanny[i], rectList[i], imageRoiListForBinary[i].ROI, physicalPerPixel);
                        result.Add(measureResult);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                return new List<CarotidIntimaMeasureResult>();
            }
            finally
            {
                foreach (var item in imageRoiListForBinary)
                {
                    item?.Dispose();
                }
                foreach (var item in imageRoiListForCanny)
                {
                    item?.Dispose();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the upper wall, except that preprocessing goes through an
        /// instance and a single measurement object measures all regions.
        /// </summary>
        private List<CarotidIntimaMeasureResult> DetectLowerIntima(List<Rectangle> rectList, CarotidIntimaMeasureParameter measureParameter)
        {
            var imageRoiListForBinary = new Image[rectList.Count];
            var imageRoiListForCanny = new Image[rectList.Count];
            var result = new List<CarotidIntimaMeasureResult>();
            var physicalPerPixel = measureParameter.PhysicalPerPixel;
            try
            {
                var measure = new CarotidLowerIntimaMeasurement();

                using (var img = measure.ImagePreprocessing(measureParameter))
                {
                    for (int i = 0; i < rectList.Count; i++)
                    {
                        var once = measure.ImagePreprocessingLower(img, rectList[i], 0, 0);
                        if (once.IsSuccess)
                        {
                            imageRoiListForBinary[i] = once.ImageRoiBinary;
                            imageRoiListForCanny[i] = once.ImageRoiCanny;
                        }
                    }
                }
                var lowerMeasurement = new CarotidLowerIntimaMeasurement();
                for (int i = 0; i < imageRoiListForBinary.Length; i++)
                {
                    if (imageRoiListForBinary[i] != null)
                    {
                        var measureResult = lowerMeasurement.MeasureLowerWall(imageRoiListForBinary[i], imageRoiListForCanny[i],
                            rectList[i], imageRoiListForBinary[i].ROI, physicalPerPixel);
                        result.Add(measureResult);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                return new List<CarotidIntimaMeasureResult>();
            }
            finally
            {
                foreach (var item in imageRoiListForBinary)
                {
                    item?.Dispose();
                }
                foreach (var item in imageRoiListForCanny)
                {
                    item?.Dispose();
                }
            }
        }

        /// <summary>
        /// Selects which wall DetectIntima measures; values start at 1.
        /// </summary>
        private enum IntimaType
        {
            UpperIntima = 1,
            LowerIntima
        }

        /// <summary>
        /// Pairs one edge's chosen region rectangle with its measurement result.
        /// </summary>
        private struct OneEdgeDetectResult
        {
            public readonly CarotidIntimaMeasureResult MeasureResult;
            public readonly IntimaRect Rect;
            public OneEdgeDetectResult(IntimaRect rect, CarotidIntimaMeasureResult measureResult)
            {
                Rect = rect;
                MeasureResult = measureResult;
            }
        }
    }
}
