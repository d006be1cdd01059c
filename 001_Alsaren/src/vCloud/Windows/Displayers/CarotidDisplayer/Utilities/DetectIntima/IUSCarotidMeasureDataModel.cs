using System.Collections.Generic;
using System.Drawing;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    #region Parameter and result Class

    public class IntimaRect
    {
        public IntimaRect(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public int Left { get; }
        public int Top { get; }
        public int Width { get; }
        public int Height { get; }
    }

    /// <summary>
    /// Points returned by a filtering step. InvalidNumber counts the points that the step replaced.
    /// </summary>
    public abstract class FilterPointResult
    {
        public int InvalidNumber;
        public IReadOnlyList<Point> Points { get; private set; }

        protected FilterPointResult(IReadOnlyList<Point> points)
        {
            Points = points;
            InvalidNumber = 0;
        }

        /// <summary>
        /// Lets the filter return a rewritten copy while the result was first built from the input
        /// points.
        /// </summary>
        public void ResetPoints(IReadOnlyList<Point> points)
        {
            Points = points;
        }
    }

    public class SmoothResult:FilterPointResult
    {
        public SmoothResult(IReadOnlyList<Point> points):base(points)
        {
        }
    }
    
    public class RemovePitResult : FilterPointResult
    {
        public RemovePitResult(IReadOnlyList<Point> points) : base(points)
        {
        }
    }
    
    /// <summary>
    /// Change state of each image processing operation
    /// </summary>
    public class ImageProcessChangeState
    {
        public bool BrightnessChanged { get; private set; }
        public bool ContrastChanged { get; private set; }
        public bool SharpnessChanged { get; private set; }

        public ImageProcessChangeState(bool brightnessChanged, bool contrastChanged, bool sharpnessChanged)
        {
            BrightnessChanged = brightnessChanged;
            ContrastChanged = contrastChanged;
            SharpnessChanged = sharpnessChanged;
        }

        /// <summary>
        /// Overwrites all three flags together, so the same instance can be reused between
        /// measurements.
        /// </summary>
        public void Reset(bool brightnessChanged, bool contrastChanged, bool sharpnessChanged)
        {
            BrightnessChanged = brightnessChanged;
            ContrastChanged = contrastChanged;
            SharpnessChanged = sharpnessChanged;
        }
    }
    #endregion

    #region 外部接口所需数据模型
    /// <summary>
    /// Single Intima Measure parameter
    /// </summary>
    public class CarotidIntimaMeasureParameter
    {
        public Bitmap Image { get; }
        public IntimaRect SelectRoi { get; }
        public ImageProcessChangeState ImageProcessState { get; }
        /// <summary>
        /// Physical measurement size of each pixel
        /// </summary>
        public float PhysicalPerPixel { get; }

        public CarotidIntimaMeasureParameter(Bitmap image, IntimaRect selectRoi, ImageProcessChangeState imageProcessState, float physicalPerPixel)
        {
            Image = image;
            SelectRoi = selectRoi;
            ImageProcessState = imageProcessState;
            PhysicalPerPixel = physicalPerPixel;
        }
    }
    
    /// <summary>
    /// Single Intima Thickness measurement result
    /// </summary>
    public class CarotidIntimaMeasureResult
    {
        public CarotidIntimaMeasureErrorCode ErrorCode { get; }
        /// <summary>
        /// Point of upper edge which used for showing user
        /// </summary>
        public List<Point> PointUpper { get; }
        /// <summary>
        /// Point of lower edge which used for showing user
        /// </summary>
        public List<Point> PointLower { get; }
        /// <summary>
        /// Max intima thickness
        /// </summary>
        public float MaxThickness { get; }
        /// <summary>
        /// Min intima thickness
        /// </summary>
        public float MinThickness { get; }
        /// <summary>
        /// Average intima thickness
        /// </summary>
        public float AverageThickness { get; }
        /// <summary>
        /// Intima thickness standard deviation
        /// </summary>
        public float SdThickness { get; }
        /// <summary>
        /// Valid points number
        /// </summary>
        public float ValidPointsNum { get; }
        /// <summary>
        /// Sd of all intimal thicknesses
        /// </summary>
        public float ThicknessStd { get; }

        public CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode errorCode, List<Point> pointUpper, List<Point> pointLower, float maxThickness, float minThickness, float averageThickness, float sdThickness, float validPointsNum, float thicknessStd)
        {
            PointUpper = pointUpper;
            PointLower = pointLower;
            MaxThickness = maxThickness;
            MinThickness = minThickness;
            AverageThickness = averageThickness;
            SdThickness = sdThickness;
            ValidPointsNum = validPointsNum;
            ErrorCode = errorCode;
            ThicknessStd = thicknessStd;
        }

        /// <summary>
        ///  Initial with simple information (failed or invalid)
        /// </summary>
        /// <param name="errorCode"></param>
        public CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }
    }
    #endregion
}
