/*
 * Presents one scan image to the view. It keeps a fixed VisualViewModel per reference area,
 * mirrors the scan image's adorners as adorner view models, and computes the scale, margin, offset
 * and clip rectangle that fit the image into MaxSize. Everything is wired in OnIsActiveChanged:
 * when the model is enabled and becomes active, it subscribes to the scan image, layout schema and
 * UI service events and replays their current state. When it goes inactive, it unsubscribes and
 * clears the visuals and adorners. Size-related events lead to OnScanImageSizeChanged, which
 * recomputes scale, then relayout values, then visual regions, and finally raises the geometry
 * notifications once through the _renderSizeChanged flag. Initialize must run before activation,
 * since GeIsEnabled stays false until a scan image is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Zoom;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public class ScanImageViewModel : ActivableViewModel, IScanImageViewModel
    {
        /// <summary>
        /// Adorner view models shown over the image, kept in step with the scan image's adorner
        /// collection by OnAdornerCollectionChanged.
        /// </summary>
        private readonly ObservableCollection<IAdornerViewModel> _adorners =
            new ObservableCollection<IAdornerViewModel>();

        /// <summary>
        /// Holds one entry per ReferenceAreaEnum value, created in the constructor and reused; only
        /// the IVisual each entry holds changes.
        /// </summary>
        private readonly NotificationList<VisualViewModel> _visuals;
        private Size? _maxSize;
        private double _rotation = 0;
        private double _scale;
        private IScanImage _scanImage;
        private double _coerciveOffset;
        private IRenderService _renderService;
        private Thickness _scanImageMargin;
        /// <summary>
        /// When true, size changes mark the geometry as changed but skip recomputing scale and
        /// layout here.
        /// </summary>
        private readonly bool _isMainWindowOwner;
        /// <summary>
        /// Fraction used to enlarge a width-limited image so its sides are cropped; clamped to the
        /// range 0.5 to 1 in the constructor.
        /// </summary>
        private readonly double _minCutProportion;
        private IVisual _activeVisual;

        public IReadableList<VisualViewModel> Visuals
        {
            get { return _visuals; }
        }

        public MultiDisplayFormatEnum DisplayFormat
        {
            get { return _scanImage == null ? MultiDisplayFormatEnum.Single : _scanImage.DisplayFormat; }
        }

        public MultiDisplayFormatEnum LayoutSchemaFormat
        {
            get { return _scanImage == null ? MultiDisplayFormatEnum.Single : _scanImage.LayoutSchema.Layout; }
        }

        public double Width
        {
            get
            {
                if (_scanImage != null)
                {
                    return _scanImage.Size.Width * Scale;
                }

                return 0;
            }
        }

        public Thickness ScanImageMargin
        {
            get { return _scanImageMargin; }

            private set
            {
                if (_scanImageMargin != value)
                {
                    _scanImageMargin = value;
                }
            }
        }

        /// <summary>
        /// True when the scan image's display format and the layout schema's layout differ;
        /// UpdateScale then fits without cropping.
        /// </summary>
        private bool IsDiffLayoutSchema
        {
            get { return DisplayFormat != LayoutSchemaFormat; }
        }

        /// <summary>
        /// True if any shown visual has a running ZoomFunction among its supported functions.
        /// </summary>
        private bool ZoomFunctionRunning
        {
            get
            {
                foreach (var visualViewModel in Visuals)
                {
                    if (visualViewModel.Visual != null)
                    {
                        var func = visualViewModel.Visual.SupportedFunctions.TryGetItem("ZoomFunction") as ZoomFunction;
                        if (func != null)
                            if (func.Running)
                                return true;       
                    }
                }
                return false;
            }

        }

        private bool HasTimeMotion
        {
            get
            {
                foreach (var visualViewModel in Visuals)
                {
                    if (visualViewModel.Visual != null)
                    {
                        if (visualViewModel.Visual.TimeMotion != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        private bool IsThreeD
        {
            get
            {
                foreach (var visualViewModel in Visuals)
                {
                    if (visualViewModel.Visual != null)
                    {
                        var d = visualViewModel.Visual.ActiveMode as IThreeD;
                        if (d != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        private bool HasSpecialReplayVisual
        {
            get
            {
                return _visuals != null && _visuals.Any(x => x.Visual is ISpecialReplayVisual);
            }
        }

        /// <summary>
        /// True when the scaled width exceeds the available width, which happens after UpdateScale
        /// chose a cropping scale, e.g. width 1000 against a MaxSize width of 800.
        /// </summary>
        public bool ImageRelayout
        {
            get
            {
                if (MaxSize.HasValue && Width > MaxSize.Value.Width)
                {
                    return true;
                }

                return false;
            }
        }

        public Rect ClipRect { get; private set; }

        public bool NeedClip { get; private set; }

        public double Height
        {
            get
            {
                if (_scanImage != null)
                {
                    return _scanImage.Size.Height * Scale;
                }

                return 0;
            }
        }

        /// <summary>
        /// These geometry setters raise no notifications themselves; RaiseRenderSizeChanged raises
        /// them all together.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            private set
            {
                if (!NumericTools.AlmostEquals(_scale, value))
                {
                    _scale = value;
                }
            }
        }

        public Size? MaxSize
        {
            get { return _maxSize; }
            set
            {
                if (_maxSize != value)
                {
                    _maxSize = value;

                    // Recomputes the layout immediately; Initialize writes _maxSize directly
                    // instead and leaves the recomputation to activation.
                    OnScanImageSizeChanged(null, null);
                }
            }
        }

        public double CoerciveOffset
        {
            get { return _coerciveOffset; }
            private set
            {
                if (!NumericTools.AlmostEquals(_coerciveOffset, value))
                {
                    _coerciveOffset = value;
                }
            }
        }

        public IEnumerable<IAdornerViewModel> Adorners
        {
            get { return _adorners; }
        }

        public bool AllowTransform
        {
            get { return _scanImage != null && _scanImage.LayoutSchema.ScanImageRotationEnabled; }
        }

        public double Rotation
        {
            get
            {
                return _scanImage != null ? _scanImage.LayoutSchema.Rotation : 0;
            }
        }

        public Command PreviewMouseMoveCommand
        {
            get; 
            private set;
        }

        /// <summary>
        /// Creates a VisualViewModel for every reference area, so later lookups by area, such as
        /// the First call in OnScanImageDisplayImageChanged, always find one.
        /// </summary>
        public ScanImageViewModel(bool isMainWindowOwner = false)
        {
            // 0.8 is passed as the fallback; a value of 0.3 would be raised to 0.5 and 1.2 lowered
            // to 1.
            _minCutProportion = ResourceManager.GetValue("VideoOutput", "MinCutProportion", 0.8d);
            if (_minCutProportion < 0.5)
                _minCutProportion = 0.5;
            else if (_minCutProportion > 1)
                _minCutProportion = 1;

            _scale = 1;
            _isMainWindowOwner = isMainWindowOwner;
            _visuals = new NotificationList<VisualViewModel>();

            foreach (ReferenceAreaEnum referenceArea in Enum.GetValues(typeof (ReferenceAreaEnum)))
            {
                var visualViewModel = new VisualViewModel(this, referenceArea);
                _visuals.Add(visualViewModel);
            }
        }

        /// <summary>
        /// Binds the scan image and render service; probeManager must not be null. IsVisible is
        /// recomputed because enablement depends on the scan image now being set.
        /// </summary>
        public void Initialize(IProbeManager probeManager, Size? maxSize = null)
        {
            probeManager.CheckArgumentNotNull("probeManager");

            _scanImage = probeManager.ScanImage;

            _renderService = ServiceManager.Instance.GetService<IRenderService>();

            _maxSize = maxSize;

            IsVisible = IsEnabled && IsActive;

            OnTopUiChanged(null, null);

            RaisePropertyChanged(() => AllowTransform);
        }

        /// <summary>
        /// Removed adorners have their view model deactivated and dropped. Added ones first have
        /// any stale view model for the same adorner deactivated and dropped, then get a fresh view
        /// model from the render service's factory, which is activated and appended. A factory
        /// result that is not an IAdornerViewModel is logged and skipped.
        /// </summary>
        private void OnAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                var adorner = _adorners.FirstOrDefault(x => x.Adorner == removedItem);
                if (adorner != null)
                {
                    adorner.IsActive = false;
                }

                _adorners.Remove(adorner);
            }

            foreach (var addedItem in e.AddedItems)
            {
                var adorner = _adorners.FirstOrDefault(x => x.Adorner == addedItem);
                if (adorner != null)
                {
                    adorner.IsActive = false;
                }

                _adorners.Remove(adorner);

                var viewModel = _renderService.AdornerFactory.CreatScanImageAdornerViewModel(addedItem, _scanImage) as IAdornerViewModel;
                if (viewModel == null)
                {
                    Logger.WriteLineError("Failed create view model for adoner:{0}", addedItem.GetType());
                }
                else
                {
                    viewModel.IsActive = true;

                    _adorners.Add(viewModel);
                }
            }
        }

        protected override bool GeIsEnabled()
        {
            return _scanImage != null && base.GeIsEnabled();
        }

        /// <summary>
        /// Subscribing and unsubscribing happen only while enabled; IsVisible is refreshed in every
        /// case at the end.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsEnabled)
            {
                if (IsActive)
                {
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    uiService.TopUiChanged += OnTopUiChanged;
                    OnTopUiChanged(null, null);

                    _scanImage.ImageAreaContentChanged += OnScanImageDisplayImageChanged;
                    _scanImage.SizeChanged += OnScanImageSizeChanged;
                    _scanImage.ActiveVisualWorkingModesChanged += OnScanImageSizeChanged;
                    _scanImage.LayoutSchema.RotationChanged += OnRotationChanged;
                    _scanImage.LayoutSchema.ScanImageRotationEnableChanged += OnScanImageRotationEnableChanged;
                    _scanImage.LayoutSchema.LayoutChanged += OnScanImageSizeChanged;
                    _scanImage.DisplayFormatChanged += OnMultiDisplayFormatChanged;
                    _scanImage.AdornerCollectionChanged += OnAdornerCollectionChanged;

                    // Visuals are loaded before the size pass because UpdateScale inspects their
                    // zoom, 3D, time-motion and replay state.
                    UpdateVisuals(true);

                    // Replays every current adorner as an addition so the view model list starts
                    // in step with the scan image.
                    OnAdornerCollectionChanged(_scanImage,
                        new CollectionChangedArgs<IAdorner>(new IAdorner[0], _scanImage.Adorners));

                    OnScanImageSizeChanged(null, null);

                    OnMultiDisplayFormatChanged(null, null);

                    OnScanImageRotationEnableChanged(_scanImage.LayoutSchema, EventArgs.Empty);

                    OnRotationChanged(_scanImage.LayoutSchema, null);

                    // Subscribed last and fired at once to pick up the current active visual and
                    // its exam info.
                    _scanImage.ActiveVisualChanged += OnActiveVisualChanged;
                    OnActiveVisualChanged(null, null);
                }
                else
                {
                    _scanImage.ActiveVisualChanged -= OnActiveVisualChanged;

                    _scanImage.AdornerCollectionChanged -= OnAdornerCollectionChanged;
                    _scanImage.DisplayFormatChanged -= OnMultiDisplayFormatChanged;
                    _scanImage.ImageAreaContentChanged -= OnScanImageDisplayImageChanged;
                    _scanImage.SizeChanged -= OnScanImageSizeChanged;
                    _scanImage.ActiveVisualWorkingModesChanged -= OnScanImageSizeChanged;
                    _scanImage.LayoutSchema.ScanImageRotationEnableChanged -= OnScanImageRotationEnableChanged;
                    _scanImage.LayoutSchema.RotationChanged -= OnRotationChanged;
                    _scanImage.LayoutSchema.LayoutChanged -= OnScanImageSizeChanged;

                    // Reports all adorners as removed, which deactivates and drops their view
                    // models.
                    OnAdornerCollectionChanged(_scanImage,
                        new CollectionChangedArgs<IAdorner>(_scanImage.Adorners, new IAdorner[0]));

                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    uiService.TopUiChanged -= OnTopUiChanged;

                    // Clears the IVisual held by every area view model.
                    UpdateVisuals(false);
                }
            }

            IsVisible = IsEnabled && IsActive;
        }

        private IVisual ActiveVisual
        {
            get { return _activeVisual; }
            // Moves the ExamInfoChanged subscription from the old visual to the new one and runs
            // the handler once, so patient visibility matches the new visual at once.
            set
            {
                if (_activeVisual != value)
                {
                    if (_activeVisual != null)
                    {
                        _activeVisual.ExamInfoChanged -= ActiveVisualOnExamInfoChanged;
                    }

                    _activeVisual = value;

                    if (_activeVisual != null)
                    {
                        _activeVisual.ExamInfoChanged += ActiveVisualOnExamInfoChanged;
                        ActiveVisualOnExamInfoChanged(null, null);
                    }
                }
            }
        }

        private void ActiveVisualOnExamInfoChanged(object sender, EventArgs e)
        {
            foreach (var visualViewModel in Visuals)
            {
                visualViewModel.UpdatePatientVisibility();
            }
        }

        /// <summary>
        /// Tracks the new active visual. When the PViewAdvancedFeatures system parameter is a true
        /// BoolParameter, it exposes the preview mouse-move command of the active visual's view
        /// model; if several visuals report Active, the last in area order wins.
        /// </summary>
        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            ActiveVisual = _scanImage.ActiveVisual;

            foreach (var visualViewModel in Visuals)
            {
                if (visualViewModel.Visual != null && visualViewModel.Visual.Active)
                {
                    var sysmanager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                    var parameter = sysmanager.Parameters.TryGetItem("PViewAdvancedFeatures") as BoolParameter;
                    if (parameter != null && parameter.Value)
                    {
                        PreviewMouseMoveCommand = visualViewModel.PViewVisualSpecialOperaitonViewModel.PreviewMouseMoveCommand;
                        RaisePropertyChanged(() => PreviewMouseMoveCommand);
                    }
                }
            }
        }

        private void OnScanImageRotationEnableChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => AllowTransform);
        }

        private void OnRotationChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Rotation);
        }

        /// <summary>
        /// An area that is both added and removed is handled once. Each affected area gets the
        /// visual now stored for it, or null if there is none; then patient info is refreshed on
        /// all areas and the layout is recomputed.
        /// </summary>
        private void OnScanImageDisplayImageChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
        {
            var addAndRemoved = new List<ReferenceAreaEnum>(e.AddedItems);
            addAndRemoved.AddRange(e.RemovedItems);

            foreach (var area in addAndRemoved.Distinct())
            {
                var viewModel = _visuals.First(x => x.Area == area);

                IVisual visual = GetVisual(area);

                viewModel.UpdateVisual(visual);
            }

            foreach (var visualViewModel in Visuals)
            {
                visualViewModel.UpdatePatientInfo();
            }

            OnScanImageSizeChanged(null, null);
        }
      
        /// <summary>
        /// Returns null when the scan image has no visual for the area.
        /// </summary>
        private IVisual GetVisual(ReferenceAreaEnum area)
        {
            IVisual visual;
            _scanImage.CurrentVisuals.TryGetValue(area, out visual);
            return visual;
        }

        protected override void OnIsEnabledChanged()
        {
            base.OnIsEnabledChanged();

            IsVisible = IsEnabled && IsActive;
        }

        private void OnScanImageSizeChanged(object sender, EventArgs e)
        {
            _renderSizeChanged = true;

            if (!_isMainWindowOwner)
            {
                UpdateScale();
                UpdateRelayoutProperty();
                UpdateVisualsRegion();
                RaiseChanged();
            }

            // With a special replay visual present, notifications are raised here even for a
            // main-window owner, which otherwise leaves the flag set for a later
            // RaiseRenderSizeChanged call.
            var replayVisual = _visuals.Any(x => x.Visual is ISpecialReplayVisual);
            if (replayVisual)
            {
                RaiseRenderSizeChanged();
            }
        }

        private bool _renderSizeChanged;
        /// <summary>
        /// Raises the geometry notifications only once per pending change, clearing the flag first.
        /// </summary>
        internal void RaiseRenderSizeChanged()
        {
            if (_renderSizeChanged)
            {
                _renderSizeChanged = false;
                RaisePropertyChanged(() => CoerciveOffset);
                RaisePropertyChanged(() => ScanImageMargin);
                RaisePropertyChanged(() => ClipRect);
                RaisePropertyChanged(() => NeedClip);
                RaisePropertyChanged(() => Width);
                RaisePropertyChanged(() => Height);
                RaisePropertyChanged(() => Scale);
            }
        }

        private void UpdateVisualsRegion()
        {
            foreach (VisualViewModel visual in Visuals)
            {
                visual.UpdateRegion();
            }
        }

        private void RaiseChanged()
        {
            foreach (VisualViewModel visual in Visuals)
            {
                visual.RaiseRegionChanged();
            }

            RaiseRenderSizeChanged();
        }

        /// <summary>
        /// Fits the image into MaxSize using the width ratio and the height ratio. In special modes
        /// the smaller ratio is used, so the whole image fits. Otherwise, when width is the
        /// limiting side, the width ratio is divided by _minCutProportion to enlarge the image and
        /// crop its sides, capped by the height ratio. Example: image 1000x500, MaxSize 800x600 and
        /// proportion 0.8 give ratios 0.8 and 1.2; 0.8/0.8 = 1.0, and min(1.0, 1.2) sets Scale to
        /// 1.0. Without MaxSize or a scan image, Scale is 1.
        /// </summary>
        private void UpdateScale()
        {
            if (_scanImage != null && MaxSize.HasValue)
            {
                double scale = MaxSize.Value.Width/_scanImage.Size.Width;

                double visualHeighScale = MaxSize.Value.Height/_scanImage.Size.Height;

                //特殊模式下恢复比例不变
                if (ZoomFunctionRunning || IsDiffLayoutSchema || IsThreeD || HasSpecialReplayVisual || HasTimeMotion)

                {
                    //缩放特殊模式下高度不超出区域
                    Scale = Math.Min(scale, visualHeighScale);
                }
                else
                {
                    //是否需要剪裁
                    if (scale < visualHeighScale) 
                    {
                        scale = scale / _minCutProportion; //剪裁
                        Scale = Math.Min(scale, visualHeighScale);
                    }
                    else
                    {
                        // Height is the limiting side, so the image fits by height with no
                        // cropping.
                        Scale = visualHeighScale;
                    }
                }
            }
            else
            {
                Scale = 1;
            }
        }

        /// <summary>
        /// Derives centering and clipping from the scaled width and must run after UpdateScale.
        /// Continuing the 1000-wide image in an 800-wide area: the left margin is (800 - 1000) / 2
        /// = -100, which centers the overflow. A single display gets CoerciveOffset 100, and a
        /// multi display gets 50 and needs a clip.
        /// </summary>
        private void UpdateRelayoutProperty()
        {
            double offset = 0;
            NeedClip = false;

            if (ImageRelayout)
            {
                if (DisplayFormat != MultiDisplayFormatEnum.Single)
                {
                    CoerciveOffset = (Width - MaxSize.Value.Width)/4;
                    NeedClip = true;
                }
                else
                {
                    CoerciveOffset = (Width - MaxSize.Value.Width)/2;
                }

                offset = (MaxSize.Value.Width - Width)/2;
            }
            else
            {
                CoerciveOffset = 0;
            }

            ScanImageMargin = new Thickness(offset, 0, 0, 0);

            if (NeedClip)
            {
                // For the multi display example this gives x = 50 + 2.5 = 52.5 and width 800/2 - 5
                // = 395 at full height, inset 2.5 on each side of half the area.
                ClipRect = new Rect(CoerciveOffset + 2.5, 0, MaxSize.Value.Width/2 - 5, Height);
            }
            else
            {
                ClipRect = Rect.Empty;
            }
        }

        /// <summary>
        /// When active, each area view model receives the scan image's current visual for its area,
        /// possibly null; when inactive, all are cleared.
        /// </summary>
        private void UpdateVisuals(bool isActive)
        {
            foreach (VisualViewModel visual in _visuals)
            {
                if (isActive)
                {
                    var v = GetVisual(visual.Area);

                    visual.UpdateVisual(v);
                }
                else
                {
                    visual.UpdateVisual(null);
                }
            }
        }

        /// <summary>
        /// Only visible area view models are told to refresh their active-border state.
        /// </summary>
        private void OnMultiDisplayFormatChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => DisplayFormat);

            foreach (var visual in Visuals)
            {
                if (visual.IsVisible)
                {
                    visual.RaiseIsShowActiveBorderChange();
                }
            }
        }

        public ModalUiViewModel TopTouchWindowViewModel { get; private set; }

        /// <summary>
        /// Acts only on the main dispatcher's thread, and calls from other threads are ignored. It
        /// takes the view model of the top window, or null if there is none, and notifies only on
        /// change.
        /// </summary>
        private void OnTopUiChanged(object sender, EventArgs e)
        {
            if (Dispatcher.FromThread(Thread.CurrentThread) == ServiceManager.MainDispatcher)
            {
                var window = ServiceManager.Instance.GetService<IUiService>().Top;
                ModalUiViewModel top = null;
                if (window != null)
                {
                    top = window.ViewModel;
                }

                if (TopTouchWindowViewModel != top)
                {
                    TopTouchWindowViewModel = top;
                    RaisePropertyChanged(() => TopTouchWindowViewModel);
                }
            }
        }
    }
}
