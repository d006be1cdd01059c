/*
 * Measures the intima on both walls of a carotid vessel inside a selected region of a grayscale
 * image. AutoMeasure clips the selection to the image and finds the vessel lumen in the clipped
 * crop through GetBloodVesselRect and GetMaxAreaVesselRect. It then splits the selection at the
 * lumen's vertical midpoint. The top part goes to the upper-wall measurement and the bottom part
 * to the lower-wall one, and both must succeed for a combined success result. Failures are logged
 * and returned as an error code rather than thrown.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Drawing;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    public class CarotidIntimaMeasurementBoth : CarotidIntimaMeasurement
    {
        /// <summary>
        /// The result carries either both partial results or one error code. Checks run in order
        /// and the upper wall is measured first, so the earliest failure decides the code.
        /// </summary>
        public CarotidIntimaMeasurementBothResult AutoMeasure(CarotidIntimaMeasureParameter measureParameter)
        {
            try
            {
                var selectedRect = measureParameter.SelectRoi;
                // A selection under 3 pixels in either direction is rejected before any image
                // work.
                if (selectedRect.Width < 3 || selectedRect.Height < 3)
                {
                    Logger.WriteLineError("CarotidIntimaMeasurementBoth MeasureApi error.Selected roi is too small.");
                    return new CarotidIntimaMeasurementBothResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                // 原始图像变大时，待测区域可能超出图像范围

                var newWidth = selectedRect.Width;
                var newHeight = selectedRect.Height;

                var imageSize = measureParameter.Image.Size;
                // Width and height are clipped so the crop stays inside the image. For example,
                // image width 640, left 600 and width 60 give 660 > 640, so newWidth becomes 640 -
                // 1 - 600 = 39.
                if (selectedRect.Left + newWidth > imageSize.Width)
                {
                    newWidth = imageSize.Width - 1 - selectedRect.Left;
                }

                if (selectedRect.Top + newHeight > imageSize.Height)
                {
                    newHeight = imageSize.Height - 1 - selectedRect.Top;
                }

                Rectangle newRect = new Rectangle(new Point(selectedRect.Left, selectedRect.Top), new Size(newWidth, newHeight));
                Rectangle bloodVesselRect;
                using (Image<Gray, Byte> imgGray = new Image<Gray, Byte>(measureParameter.Image))
                {
                    // The copy gives GetBloodVesselRect a crop it can equalize in place, leaving
                    // the source image untouched. The returned rectangle is in crop coordinates,
                    // relative to the selection's top-left corner.
                    bloodVesselRect = GetBloodVesselRect(imgGray.Copy(newRect));
                }

                // 血管中线
                int medialBloodVesselLine = bloodVesselRect.Top + bloodVesselRect.Height / 2;
                // The midline is an offset from the selection's top, used as the upper part's
                // height and as the lower part's start. For example, lumen top 20 and height 40
                // give 40; with selection top 100 and clipped height 80, the upper part covers
                // rows 100–139 and the lower part rows 140–179. If lumen detection failed, the
                // empty rectangle gives 0 and the upper height check rejects it.
                Rectangle upperIntimaRect = new Rectangle(new Point(selectedRect.Left, selectedRect.Top), new Size(newWidth, medialBloodVesselLine));
                // The lower part takes the rest of the clipped selection, so its bottom stays
                // inside the image.
                Rectangle lowerIntimaRect = new Rectangle(new Point(selectedRect.Left, selectedRect.Top + medialBloodVesselLine), new Size(newWidth, newHeight - medialBloodVesselLine));

                var upperIntimaIntRect = new IntimaRect(upperIntimaRect.X, upperIntimaRect.Y, upperIntimaRect.Width, upperIntimaRect.Height);
                var lowerIntimaIntRect = new IntimaRect(lowerIntimaRect.X, lowerIntimaRect.Y, lowerIntimaRect.Width, lowerIntimaRect.Height);

                // Each part needs at least 3 rows, the same minimum applied to the whole
                // selection.
                if (upperIntimaIntRect.Height < 3)
                {
                    Logger.WriteLineError("CarotidIntimaMeasurementBoth MeasureApi error.The height of the selection upperIntima is too small.");
                    return new CarotidIntimaMeasurementBothResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                if (lowerIntimaIntRect.Height < 3)
                {
                    Logger.WriteLineError("CarotidIntimaMeasurementBoth MeasureApi error.The height of the selection lowerIntima is too small.");
                    return new CarotidIntimaMeasurementBothResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                var upperIntimaProcessor = new CarotidUpperIntimaMeasurement();
                // Each sub-measurement gets the full image with its own part as the region, plus
                // the caller's process state and pixel scale.
                var upperIntimaParameter = new CarotidIntimaMeasureParameter(measureParameter.Image, upperIntimaIntRect, measureParameter.ImageProcessState, measureParameter.PhysicalPerPixel);
                var upperIntimaResult = upperIntimaProcessor.MeasureApi(upperIntimaParameter);
                if (upperIntimaResult.ErrorCode != CarotidIntimaMeasureErrorCode.Success)
                {
                    return new CarotidIntimaMeasurementBothResult(upperIntimaResult.ErrorCode);
                }

                var lowerIntimaProcessor = new CarotidLowerIntimaMeasurement();
                var lowerIntimaParameter = new CarotidIntimaMeasureParameter(measureParameter.Image, lowerIntimaIntRect, measureParameter.ImageProcessState, measureParameter.PhysicalPerPixel);
                var lowerIntimaResult = lowerIntimaProcessor.MeasureApi(lowerIntimaParameter);
                if (lowerIntimaResult.ErrorCode != CarotidIntimaMeasureErrorCode.Success)
                {
                    return new CarotidIntimaMeasurementBothResult(lowerIntimaResult.ErrorCode);
                }
                return new CarotidIntimaMeasurementBothResult(CarotidIntimaMeasureErrorCode.Success, upperIntimaResult, lowerIntimaResult);
            }
            catch (Exception ex)
            {
                // Any exception above, including ones from the two sub-measurements, is logged
                // with its stack trace and reported as Failed.
                Logger.WriteLineError("CarotidIntimaMeasurementBoth MeasureApi error." + ex.Message + "," + ex.StackTrace);
                return new CarotidIntimaMeasurementBothResult(CarotidIntimaMeasureErrorCode.Failed);
            }
        }

        /// <summary>
        /// Turns the crop into a binary mask of the dark lumen. It equalizes the histogram in
        /// place, thresholds at the value from ImageTools.GetThreshold, and applies a 3x3 median
        /// blur to drop speckle. On the resulting 0/255 mask, the inverted threshold with any value
        /// below 255 just swaps foreground and background, so dark regions become white for the
        /// contour search. Any exception yields an empty rectangle.
        /// </summary>
        private Rectangle GetBloodVesselRect(CvArray<byte> imgGray)
        {
            try
            {
                CvInvoke.EqualizeHist(imgGray, imgGray);
                Image<Gray, byte> imgThresholdDst = new Image<Gray, byte>(imgGray.Width, imgGray.Height);

                var thresholdValue = ImageTools.GetThreshold(imgGray);

                CvInvoke.Threshold(imgGray, imgThresholdDst, thresholdValue, 255, ThresholdType.Binary);
                CvInvoke.MedianBlur(imgThresholdDst, imgThresholdDst, 3);
                CvInvoke.Threshold(imgThresholdDst, imgThresholdDst, thresholdValue, 255, ThresholdType.BinaryInv);

                return this.GetMaxAreaVesselRect(imgThresholdDst);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidIntimaMeasurementBoth GetMaxVesselRect error." + ex.Message + "," + ex.StackTrace);
                return new Rectangle();
            }
        }

        /// <summary>
        /// Returns the bounding box of the largest-area contour. The strict comparison keeps the
        /// earliest contour on ties, and if every area is zero the index stays 0, so the first
        /// contour is used. Any exception is logged and yields an empty rectangle, which
        /// AutoMeasure turns into a failure through its height checks.
        /// </summary>
        private Rectangle GetMaxAreaVesselRect(Image<Gray, byte> imageBri)
        {
            try
            {
                var bloodVesselContours = ImageTools.FindContours(imageBri);
                var maxArea = 0.0;
                int max_idx = 0;
                for (int i = 0; i < bloodVesselContours.Size; i++)
                {
                    var bloodVesselArea = CvInvoke.ContourArea(bloodVesselContours[i]);
                    if (maxArea < bloodVesselArea)
                    {
                        maxArea = bloodVesselArea;
                        max_idx = i;
                    }
                }

                return CvInvoke.BoundingRectangle(bloodVesselContours[max_idx]);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidIntimaMeasurementBoth GetMaxVesselRect error." + ex.Message + "," + ex.StackTrace);
                return new Rectangle();
            }
        }
    }
}
