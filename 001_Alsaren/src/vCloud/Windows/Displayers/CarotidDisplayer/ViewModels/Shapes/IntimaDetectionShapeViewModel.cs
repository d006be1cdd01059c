/*
 * Detects the upper and lower intima automatically as soon as the view model is created, with no
 * user-drawn range. The constructor captures the measure bitmap, scale, region rectangle and image
 * adjustment flags, subscribes to image parameter changes, and then calls ExecuteDetect. If both
 * sides fail, a hint is shown and the feature is removed. Otherwise the feature's result node is
 * registered, and each side adds either boundary point features and thickness nodes or its own
 * failure node. Later image changes only replace the stored bitmap and flags, and DoDispose
 * detaches the handler.
 */
using Alsaren.Infrastructure.DataTypes;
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
    public class IntimaDetectionShapeViewModel : MeasureShapeBaseViewModel
    {
        #region 数据/字段

        private readonly ICarotidModelAdjustManager _imageAdjusterManager;
        private readonly ICarotidMeasureManager _carotidMeasureManager;

        private readonly IntimaDetectionFeature _feature;
        private Bitmap _measureBitmap;
        private readonly float _physicalPerPixel; //处理图像中的物理一个像素等于的米
        private readonly IntRect? _regionRect;
        private readonly ImageProcessChangeState _imageProcessState;

        #endregion

        #region 初始化

        public IntimaDetectionShapeViewModel(IntimaDetectionFeature feature)
            :base(feature)
        {
            _feature = feature;

            var imageManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            _measureBitmap = imageManager.CurrentMeasureBitmap;
            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            _physicalPerPixel = _carotidMeasureManager.MeterPerPixel;
            _regionRect = _carotidMeasureManager.RegionRect;
            
            _imageAdjusterManager =
                AppManager.Instance.GetManager<ICarotidModelAdjustManager>();
            _imageAdjusterManager.ImageParameterChanged += OnImageParameterChanged;
            var parameterWrapper = _imageAdjusterManager.ParameterWrapper;
            _imageProcessState = new ImageProcessChangeState(parameterWrapper.Brightness.Changed,
                parameterWrapper.Contrast.Changed, parameterWrapper.Sharpness.Changed);
            
            // Detection runs last because it reads the bitmap, scale, region and flags set above.
            ExecuteDetect();
        }

        #endregion

        #region 公共方法/属性

        
        #endregion

        #region 受保护的方法

        /// <summary>
        /// Casts the sender to the adjust manager and reads the flags from it, so a sender of any
        /// other type throws at the cast. Only a Carotid3DMeasureImagesArg with a non-null bitmap
        /// changes state.
        /// </summary>
        private void OnImageParameterChanged(object o, Carotid3DImagesArgBase e)
        {
            
            if (e is Carotid3DMeasureImagesArg images)
            {
                var parameterManager =
                     (ICarotidModelAdjustManager) o;
                if (images.MeasureBitmap != null)
                {
                    _measureBitmap = images.MeasureBitmap;
                    _imageProcessState.Reset(
                             parameterManager.ParameterWrapper.Brightness.Changed,
                             parameterManager.ParameterWrapper.Contrast.Changed,
                             parameterManager.ParameterWrapper.Sharpness.Changed
                         );
                }
            }
        }
        
        #endregion

        #region 私有方法

        private void ExecuteDetect()
        {
            // Without a region rectangle, nothing is detected and no result node is added. This
            // early return also ensures _regionRect has a value when AddMeasureResults reads
            // .Value.
            if (!_regionRect.HasValue)
            {
                return;
            }

            var detection = new IntimaAutoDetect();
            // No range is drawn for this feature, so the parameter gets an all-zero rectangle
            // instead of a mapped range.
            var result = detection.DetectIntimaApi(
                new CarotidIntimaMeasureParameter(_measureBitmap, new IntimaRect(0, 0, 0, 0), _imageProcessState,
                    _physicalPerPixel));
            // The feature is removed only when both sides report Failed. If just one side fails,
            // the feature is kept and that side gets a failure node.
            if (result.UpperIntimaResult.ErrorCode == CarotidIntimaMeasureErrorCode.Failed &&
                result.LowerIntimaResult.ErrorCode == CarotidIntimaMeasureErrorCode.Failed)
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("IntimaAutoDetectFail");
                _carotidMeasureManager.RemoveFeatureAction(_feature);
                return;
            }

            // The result node is registered before its result lists are filled.
            _carotidMeasureManager.AddResultNode(_feature);
            AddMeasureResults(result.UpperIntimaResult, "Ant.");
            AddMeasureResults(result.LowerIntimaResult, "Post.");
        }

        /// <summary>
        /// Handles results much like the range measurement, but failure nodes are tagged per side,
        /// e.g. "Post.detect Failed". Points are converted without a region check because
        /// ExecuteDetect has already returned when no region exists. Thickness values print with
        /// two decimals, and SD has no unit argument.
        /// </summary>
        private void AddMeasureResults(CarotidIntimaMeasureResult result, string tag)
        {
            if(result.ErrorCode== CarotidIntimaMeasureErrorCode.Success)
            {
                var lowerPoints = CarotidMeasurePointsConverter.ConvertPointsIntimaToCanvas(
                    result.PointLower,
                    _regionRect.Value, _measureBitmap.Width, _measureBitmap.Height);
                
                var upperPoints = CarotidMeasurePointsConverter.ConvertPointsIntimaToCanvas(
                    result.PointUpper,
                    _regionRect.Value, _measureBitmap.Width, _measureBitmap.Height);
                
                // Only the lower-boundary feature receives the shape's Annotation, with null
                // replaced by an empty string.
                _feature.AutoMeasureResultFeatures.Add(
                    new AutoRangeMeasureResultFeature(lowerPoints,Annotation??""));
                _feature.AutoMeasureResultFeatures.Add(
                    new AutoRangeMeasureResultFeature(upperPoints));
                
                _feature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"Max",
                    $"{result.MaxThickness:F2}","mm"));
                _feature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"Min",
                    $"{result.MinThickness:F2}","mm"));
                _feature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"Average",
                    $"{result.AverageThickness:F2}","mm"));
                _feature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"SD",
                    $"{result.SdThickness:F2}"));
            }
            else
            {
                _feature.AutoMeasureInnerResults.Add(new CarotidInnerNode(tag+"detect Failed",
                    string.Empty, string.Empty));
            }
        }

        protected override void DoDispose()
        {
            _imageAdjusterManager.ImageParameterChanged -= OnImageParameterChanged;
            base.DoDispose();
        }
        
        #endregion

    }
}
