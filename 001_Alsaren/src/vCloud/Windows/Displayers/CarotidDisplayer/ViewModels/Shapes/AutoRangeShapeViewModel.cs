/*
 * Runs an automatic intima thickness measurement over a range the user has drawn on the carotid
 * measure image, and stores the outcome on the feature. The constructor captures the current
 * measure bitmap, the meters-per-pixel scale, the region rectangle and the brightness, contrast
 * and sharpness change flags, and subscribes to two events. When the feature raises
 * MeasureFinished, the drawn start and end points are mapped into bitmap pixels. The search type
 * then picks the upper, lower or combined measurement. A successful result adds boundary point
 * features and Max, Min, Average and SD text nodes, while a failure adds a single "Measure Failed"
 * node. An image parameter change swaps in the new bitmap and flags for later measurements, and
 * DoDispose removes both handlers.
 */
using Alsaren.Infrastructure.DataTypes;
using System;
using System.Drawing;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features.ResultNode;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class AutoRangeShapeViewModel : MeasureShapeBaseViewModel
    {
        #region 数据/字段

        private readonly ICarotidModelAdjustManager _imageAdjusterManager;
        private readonly float _physicalPerPixel; //处理图像中的物理一个像素等于的米
        private readonly AutoRangeFeature _autoRangeFeature;
        /// <summary>
        /// Not readonly because OnImageParameterChanged replaces it; both the measurement input and
        /// the point conversion read its width and height.
        /// </summary>
        private Bitmap _measureBitmap;
        /// <summary>
        /// Records which of brightness, contrast and sharpness have been changed; it is passed into
        /// every measurement parameter and is reset in place when the image changes.
        /// </summary>
        private readonly ImageProcessChangeState _imageProcessState;

        /// <summary>
        /// Captured once at construction and used to map result points back to canvas coordinates,
        /// whereas GetImageRangeRect reads the manager's current value each time.
        /// </summary>
        private readonly IntRect? _regionRect;

        #endregion

        #region 初始化
            
        public AutoRangeShapeViewModel(AutoRangeFeature feature)
            :base(feature)
        {
            _autoRangeFeature = feature;
            _autoRangeFeature.MeasureFinished += OnFeatureMeasureFinished;
            _imageAdjusterManager =
                AppManager.Instance.GetManager<ICarotidModelAdjustManager>();
            _imageAdjusterManager.ImageParameterChanged += OnImageParameterChanged;
            var parameterWrapper = _imageAdjusterManager.ParameterWrapper;
            // Snapshot of the adjustment flags at creation, so a measurement taken before any
            // image change still reflects adjustments already applied.
            _imageProcessState = new ImageProcessChangeState(parameterWrapper.Brightness.Changed,
                parameterWrapper.Contrast.Changed, parameterWrapper.Sharpness.Changed);
   
            var imageManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            _measureBitmap = imageManager.CurrentMeasureBitmap;
            var measureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            _physicalPerPixel = measureManager.MeterPerPixel;
            _regionRect = measureManager.RegionRect;

        }
        
        #endregion

        #region 公共方法/属性
        #endregion

        #region 受保护的方法
        
        /// <summary>
        /// Only a Carotid3DMeasureImagesArg that carries a non-null bitmap updates state; any other
        /// args, or a null bitmap, leave the previous bitmap and flags untouched. The bitmap and
        /// flags are replaced together so that they stay in step.
        /// </summary>
        private void OnImageParameterChanged(object sender, Carotid3DImagesArgBase e)
        {
            
            if (e is Carotid3DMeasureImagesArg images)
            {
                
                if (images.MeasureBitmap != null)
                {
                    _measureBitmap = images.MeasureBitmap;
                    var adjusterManager = _imageAdjusterManager;
                    _imageProcessState.Reset(
                        adjusterManager.ParameterWrapper.Brightness.Changed,
                        adjusterManager.ParameterWrapper.Contrast.Changed,
                        adjusterManager.ParameterWrapper.Sharpness.Changed
                    );
                }
            }
        }
        private void OnFeatureMeasureFinished(object sender, EventArgs e)
        {
            StartCalculateAutoRange();
        }

        /// <summary>
        /// Detaches both handlers, so the feature and the shared adjust manager no longer call into
        /// this view model after disposal.
        /// </summary>
        protected override void DoDispose()
        {
            _autoRangeFeature.MeasureFinished -= OnFeatureMeasureFinished;
            _imageAdjusterManager.ImageParameterChanged -= OnImageParameterChanged;
            base.DoDispose();
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Builds one parameter from the current bitmap, pixel range, adjustment flags and scale,
        /// then dispatches on the feature's search type. A search type outside the three handled
        /// cases adds no results.
        /// </summary>
        private void StartCalculateAutoRange()
        {
            var rect = GetImageRangeRect();
            var parameter = new CarotidIntimaMeasureParameter(_measureBitmap, rect, _imageProcessState,
                _physicalPerPixel);
            switch (_autoRangeFeature.SearchHeightType)
            {
                case IMTType.IMTSelectTypeAnt:
                {
                    CalculateAntType(parameter);
                    break;
                }
                case IMTType.IMTSelectTypePost:
                {
                    CalculatePostType(parameter);
                    break;
                }
                case IMTType.IMTSelectTypeBoth:
                {
                    CalculateBothType(parameter);
                    break;
                }
            }
        }

        private void CalculateAntType(CarotidIntimaMeasureParameter carotidIntimaMeasureParameter)
        {
            var measurement = new CarotidUpperIntimaMeasurement();
            var result = measurement.MeasureApi(carotidIntimaMeasureParameter);
            // A null tag leaves the node names unprefixed, so the first node is "Max" rather than
            // "Ant.Max".
            AddMeasureResults(result, null);
        }

        private void CalculatePostType(CarotidIntimaMeasureParameter carotidIntimaMeasureParameter)
        {
            var measurement = new CarotidLowerIntimaMeasurement();
            var result = measurement.MeasureApi(carotidIntimaMeasureParameter);
            AddMeasureResults(result, null);
        }

        /// <summary>
        /// The combined call returns both sides at once, and the results are tagged "Ant." and
        /// "Post." so their nodes stay distinct. If the call reports anything other than Success,
        /// neither side is added and one failure node is written instead.
        /// </summary>
        private void CalculateBothType(CarotidIntimaMeasureParameter carotidIntimaMeasureParameter)
        {
            var measurement = new CarotidIntimaMeasurementBoth();
            var result = measurement.AutoMeasure(carotidIntimaMeasureParameter);
            if (result.ErrorCode == CarotidIntimaMeasureErrorCode.Success)
            {
                AddMeasureResults(result.UpperMeasureResult, "Ant.");
                AddMeasureResults(result.LowerMeasureResult, "Post.");
            }
            else
            {
                AddMeasureResults(new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed), null);
            }

        }

        /// <summary>
        /// On success, boundary points are converted to canvas coordinates only when a region
        /// rectangle was captured, but the thickness nodes are added either way. The tag is
        /// prepended to each node name, and values print with two decimals, so 0.6542 becomes
        /// "0.65"; SD gets no unit argument.
        /// </summary>
        private void AddMeasureResults(CarotidIntimaMeasureResult result, string tag)
        {
            if(result.ErrorCode== CarotidIntimaMeasureErrorCode.Success)
            {
                if (_regionRect.HasValue)
                {
                    var lowerCanvasPoint = CarotidMeasurePointsConverter.ConvertPointsIntimaToCanvas(
                        result.PointLower,
                        _regionRect.Value, _measureBitmap.Width, _measureBitmap.Height);
                
                    var upperCanvasPoint = CarotidMeasurePointsConverter.ConvertPointsIntimaToCanvas(
                        result.PointUpper,
                        _regionRect.Value, _measureBitmap.Width, _measureBitmap.Height);
                
                    // The lower boundary feature is added before the upper one, so each result
                    // appends lower then upper to the list.
                    _autoRangeFeature.AutoMeasureResultFeatures.Add(new AutoRangeMeasureResultFeature(lowerCanvasPoint));
                    _autoRangeFeature.AutoMeasureResultFeatures.Add(new AutoRangeMeasureResultFeature(upperCanvasPoint));

                }
              
                _autoRangeFeature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"Max",
                    $"{result.MaxThickness:F2}","mm"));
                _autoRangeFeature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"Min",
                    $"{result.MinThickness:F2}","mm"));
                _autoRangeFeature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"Average",
                    $"{result.AverageThickness:F2}","mm"));
                _autoRangeFeature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"SD",
                    $"{result.SdThickness:F2}"));
            }
            else
            {
                _autoRangeFeature.AutoMeasureInnerResults.Add(new CarotidInnerNode("Measure Failed",
                    string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Maps the drawn range from canvas coordinates into measure bitmap pixels. It turns the
        /// two corner points into a top-left corner plus a positive size, subtracts the region
        /// origin, then scales by bitmap size over region size. Example: a bitmap of 800x600 and a
        /// region at (100,50) sized 400x300, with start (300,200) and end (150,120), gives left
        /// 150, top 120 and size 150x80. The scale is 2, so the result is (100,140,300,160). With
        /// no region, an all-zero rectangle is returned.
        /// </summary>
        private IntimaRect GetImageRangeRect()
        {
            var regionRect =
                AppManager.Instance.GetManager<ICarotidMeasureManager>().RegionRect;
            if (regionRect.HasValue)
            {
                // Bitmap width is an int, so multiplying by 1.0f makes the division fractional:
                // 800 over 300 gives 2.67 rather than 2.
                float scaleX = _measureBitmap.Width * 1.0f / regionRect.Value.Width;
                float scaleY = _measureBitmap.Height * 1.0f / regionRect.Value.Height;

                //获得出左上角的点
                var left = _autoRangeFeature.StartPoint.X > _autoRangeFeature.EndPoint.X
                    ? _autoRangeFeature.EndPoint.X
                    : _autoRangeFeature.StartPoint.X;
                var top = _autoRangeFeature.StartPoint.Y > _autoRangeFeature.EndPoint.Y
                    ? _autoRangeFeature.EndPoint.Y
                    : _autoRangeFeature.StartPoint.Y;

                var width = Math.Abs(_autoRangeFeature.EndPoint.X - _autoRangeFeature.StartPoint.X);
                var height = Math.Abs(_autoRangeFeature.EndPoint.Y - _autoRangeFeature.StartPoint.Y);

                // Convert.ToInt32 rounds a float to the nearest integer, sending halves to the
                // even neighbour, rather than truncating.
                var calculatedLeft = Convert.ToInt32((left - regionRect.Value.Left) * scaleX);
                var calculatedTop = Convert.ToInt32((top - regionRect.Value.Top) * scaleY);
                var calculatedWidth = Convert.ToInt32(width * scaleX);
                var calculatedHeight = Convert.ToInt32(height * scaleY);

                return new IntimaRect(calculatedLeft, calculatedTop, calculatedWidth, calculatedHeight);
            }

            return new IntimaRect(0,0,0,0);
        }
        
        #endregion

    }
}
