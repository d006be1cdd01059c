/*
 * Turns touch input on the 4D view into rotation, panning, guided axis rotation and zoom. It
 * listens to render-service position events only while active, and takes WPF manipulation events
 * through four bound commands. A single finger on the 3D area rotates through the parent, using
 * coordinates as fractions of the area's bottom-right pixel. With HQ light on, a single finger
 * pans instead. A tap toggles a guide annulus that rotates about axis C. Moves and pinch deltas
 * are queued at Background priority, and only the newest queued one is processed. Pinch zoom
 * scales the zoom value captured at manipulation start, accepting results from 300 to 1600.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.Infrastructure.Utilities;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Modules.RenderModule.View.Containers.MainMonitor;
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Models.FourDMode;
using Alsaren.Models.FourDMode.Adorners;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base.Parameters;
//using Alsaren.Modules.IO;
using Alsaren.Models.Base.Modes;
//using Alsaren.Modules.RenderModule.View.Containers.FourDMode;
using Alsaren.Modules.CommentModule;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    /// <summary>
    /// no rotatable angle settings of TouchRotateViewModel
    /// </summary>
    public class TouchRotateViewModel : ActivableViewModel
    {
        #region Properties
        /// <summary>
        /// Backs the bindable IsDoingTouchOperation flag. It is set while a touch is down or moving
        /// and cleared on EndTouch.
        /// </summary>
        private bool _isDoingTouchOperation;
        /// <summary>
        /// Removes the guide annulus 2 seconds after it is opened or after the finger lifts in
        /// guide mode. A new touch stops it, so the guide does not vanish while being used.
        /// </summary>
        private readonly DispatcherTimer _guideAdornerDisappearTimer;

        private IVisualArea _currentVisualArea;
        private IVisual _visual;
        private Tissue4DFunction _tissue4DFunction;
        /// <summary>
        /// Newest TouchMove queued to the dispatcher. A queued callback runs only if its point is
        /// still this reference, so older moves are dropped. Setting it to null cancels any pending
        /// move.
        /// </summary>
        private PointInfo _nextPosition;
        /// <summary>
        /// Touch that started the current gesture. It is set on StartTouch, cleared on EndTouch and
        /// when the guide opens, and advanced after each pan so pan deltas are measured between
        /// consecutive moves. Moves are only handled while it is set and in the same visual area.
        /// </summary>
        private PointInfo _lastTouchPointInfo;
        private FlipGuideAnnulus _flipGuideAnnulus;
        /// <summary>
        /// True while the guide annulus is shown. It blocks zoom and turns single-finger moves into
        /// annulus tracking instead of rotation.
        /// </summary>
        private bool _isGuideModeOn = false;
        /// <summary>
        /// True between ManipulationStarted and ManipulationCompleted. While set, single-finger
        /// moves and panning are ignored.
        /// </summary>
        private bool _isZoom = false;
        /// <summary>
        /// Axis C rotate value read at the first angle change of a guide session. Every later delta
        /// in that session is applied relative to it. It is reset when the guide closes.
        /// </summary>
        private int? _firstAngle;
        /// <summary>
        /// Zoom limits in the same units as D3_ANY_SECTION_ZOOM. A pinch result outside them is
        /// ignored rather than clamped.
        /// </summary>
        private const int MaxZoom = 1600;
        private const int MinZoom = 300;
        public  ScanImageViewModel ScanImageViewModel { get; private set; }

        public  Infrastructure.Commands.Command ManipulationDeltaCommand { get; private set; }
        public  Infrastructure.Commands.Command ManipulationStartingCommand { get; private set; }
        public  Infrastructure.Commands.Command ManipulationCompleteCommand { get; private set; }
        public  Infrastructure.Commands.Command ManipulationStartedCommand { get; private set; }
        public  D4ModeVMBase Parent { get; private set; }
        /// <summary>
        /// Newest ManipulationDelta queued for zooming. It plays the same stale-drop role as
        /// _nextPosition.
        /// </summary>
        private ManipulationDeltaEventArgs _nextDeltaEventArgs;

        #endregion

        #region Constructor

        /// <summary>
        /// constructor of TouchRotate mode
        /// </summary>
        public TouchRotateViewModel(D4ModeVMBase parent) 
        {
            Parent = parent;
            ManipulationDeltaCommand = new Infrastructure.Commands.Command("ManipulateDelta", OnManipulateDeltaCommandExecute) { Description = "ManipulateDelta" };
            ManipulationStartingCommand = new Infrastructure.Commands.Command("ManipulateStarting", OnManipulateStartingCommandExecute) { Description = "ManipulateStarting" };
            ManipulationCompleteCommand = new Infrastructure.Commands.Command("ManipulationComplete", OnManipulateCompleteCommandExecute) { Description = "ManipulationComplete" };
            ManipulationStartedCommand = new Infrastructure.Commands.Command("ManipulationStarted", OnManipulateStartedCommandExecute) { Description = "ManipulationStarted" };
            var pm = ServiceManager.Instance.GetService<IProbeManager>();

            if (ScanImageViewModel == null)
            {
                ScanImageViewModel = new ScanImageViewModel(false);
                // The scan image view model is only initialized when both size resources exist.
                // Otherwise it is created and activated without being initialized.
                if (Application.Current.Resources.Contains("D3TouchRotate.ScanImageControl.Height") && Application.Current.Resources.Contains("D3TouchRotate.ScanImageControl.Width"))
                {
                    var height = (double) Application.Current.Resources["D3TouchRotate.ScanImageControl.Height"];
                    var width = (double) Application.Current.Resources["D3TouchRotate.ScanImageControl.Width"];
                    var size = new Size(width, height);
                    ScanImageViewModel.Initialize(pm,size);
                }
                RaisePropertyChanged(() => ScanImageViewModel);
            }
            ScanImageViewModel.IsActive = true;
            // Subscribing and then calling the handler directly picks up the visual that is
            // already active, as well as later changes.
            pm.ScanImage.ActiveVisualChanged += OnActiveVisualChanged;
            OnActiveVisualChanged(null, null);
           
            _guideAdornerDisappearTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2000) };
            _guideAdornerDisappearTimer.Tick += GuideAdornerDisappearTimerTick; 
        }

        private void OnActiveVisualChanged(object sender, EventArgs e)
        {
            var pm = ServiceManager.Instance.GetService<IProbeManager>();
            _visual = pm.ScanImage.ActiveVisual;

            if (_visual != null)
            {
                _visual = pm.ScanImage.ActiveVisual;
                // Looks up the tissue 4D function by name. If the item is not a Tissue4DFunction
                // the result is null, and StartTouch then skips the CaoPan and rotation handling.
                _tissue4DFunction = ((INamedList<string, IFunction>)_visual.SupportedFunctions).TryGetItem("Tissue4DFunction") as Tissue4DFunction;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// False when there is no parent or HQ light view model. When true, single-finger moves on
        /// the 3D area pan the image, and a tap does not open the guide.
        /// </summary>
        public bool IsHQLightOn
        {
            get
            {
                if (Parent != null && Parent.HQLightViewModel != null)
                {
                    return Parent.HQLightViewModel.HQLightOn.IsChecked;
                }
                return false;
            }
        }

        /// <summary>
        /// Whether a touch operation is in progress
        /// </summary>
        public bool IsDoingTouchOperation
        {
            get { return _isDoingTouchOperation; }
            set
            {
                _isDoingTouchOperation = value;
                RaisePropertyChanged(() => IsDoingTouchOperation);
            }
        }
        #endregion

        #region Override for overloading
        /// <summary>
        /// Override for overloading
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            // Render events are handled only while this mode is active. The unsubscribe branch
            // mirrors the subscribe branch, so toggling IsActive does not pile up handlers.
            if (IsActive)
            {                                    
                renderService.PositionChanged   += OnPositionChanged;
                renderService.VisualSelected    += OnVisualSelected;  
            }
            else
            {
                renderService.PositionChanged   -= OnPositionChanged;
                renderService.VisualSelected    -= OnVisualSelected;                  
            }
        }

        private void OnVisualSelected(object sender, VisualSelectedEventArgs e)
        {
            var comment = ServiceManager.Instance.GetService<ICommentManager>();
            // While a comment window is open the selection is left to other handlers. Otherwise it
            // is marked handled, so selecting a visual has no further effect in this mode.
            if (comment != null && comment.IsCommentWindowOpened) return;
            if (!e.Handled)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Maps a point into the pixel space of the area's control. It returns (-1,-1) when the
        /// area has no control. Example: if the bottom-right maps to (800,600), a touch at
        /// (400,150) becomes the fractions (0.5,0.25) used by TouchRotate.
        /// </summary>
        public Point ConvertPointToPixel(PointInfo pointInfo, Point point)
        {
            VisualAreaControlBase visualAreaControl = Modules.RenderModule.View.Containers.MainMonitor.VisualAreaControlManager.GetVisualAreaControl(pointInfo.VisualArea);
            if (visualAreaControl != null)
            {
                return visualAreaControl.ConvertMatrix.Transform(point);
            }
            else
                return new Point(-1,-1);
        }
        #endregion

        /// <summary>
        /// Use for the process of position change
        /// </summary>
        private void OnPositionChanged(object sender, VisualAreaEventArgs e)
        {
            var comment = ServiceManager.Instance.GetService<ICommentManager>();
            // Touches are ignored entirely while a comment window is open.
            if (comment != null && comment.IsCommentWindowOpened) return;
            var pointInfo = e.PointInfo;
            switch (pointInfo.Action)
            {
                case PointAction.StartTouch:
                    _lastTouchPointInfo = pointInfo;

                    IsDoingTouchOperation = true;
                    // Stopping the timer keeps an open guide on screen for the whole touch.
                    // EndTouch restarts the timer.
                    if (_guideAdornerDisappearTimer.IsEnabled)
                    {
                        _guideAdornerDisappearTimer.Stop();
                    }
                    IsDoingTouchOperation = true;
                    var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                    var visual = probeManager.ScanImage.ActiveVisual;
                    var area = pointInfo.VisualArea as Tissue3DArea;
                    if (_tissue4DFunction != null && area != null)
                    {
                        // On the active mode's IThreeD, StartEditCaoPan is issued at the touched
                        // point and then EditRoiMouseUp at (0,0), in that order, on every
                        // touch-down in a Tissue3DArea.
                        var point = _tissue4DFunction.GetMousePointInVisual(e.PointInfo);
                        if (visual != null)
                        {
                            var td = (visual.ActiveMode as IThreeD);
                            td.PerformEditRoiAction(EditRoiOperationEnum.StartEditCaoPan, point);
                            td.PerformEditRoiAction(EditRoiOperationEnum.EditRoiMouseUp, new Point(0, 0));
                        }
                        // Only the ThreeD area starts rotation. Touching any other Tissue3DArea
                        // closes an open guide instead.
                        if (area.Indicator == VisualAreaIndicator.ThreeD)
                        {
                            if (Parent != null)
                            {
                                Point pixelPoint = ConvertPointToPixel(pointInfo, pointInfo.VisualArea.ViewPort.Region.BottomRight);

                                /*according to function "GetMousePointInVisual(RenderModule.PointInfo point) in file Tissue4DFunction.cs",mousePointInVisual doesn't relative to VA bottom right point 
                                 * so only the press point's coordinate ratio of total VA is recorded for TouchRotate calculating in order to layout
                                */
                                Parent.TouchRotate(TouchState.TouchDown, pointInfo.PhyPoint.X / pixelPoint.X, pointInfo.PhyPoint.Y / pixelPoint.Y);
                                // The angle handler is attached only for this touch and detached
                                // on EndTouch, so the annulus rotates the volume only while a
                                // finger is down.
                                if (_isGuideModeOn && _flipGuideAnnulus != null)
                                {
                                    _flipGuideAnnulus.AngleDeltaChanged += OnAngleDeltaChanged;
                                    _flipGuideAnnulus.IsRotateAxisStart = true;
                                }
                            }
                        }
                        else
                        {
                            if (_isGuideModeOn )
                            {
                                CloseGuideRotateMode();
                            }
                        }
                    }    
                    break;

                    
                // A tap on the ThreeD area toggles the guide. It closes the guide if it is open,
                // or opens it when neither zoom nor HQ light is active.
                case PointAction.Tap:
                    var tissue3DArea = pointInfo.VisualArea as Tissue3DArea;
                    if (tissue3DArea != null && tissue3DArea.Indicator == VisualAreaIndicator.ThreeD)
                    {
                        //avoid popup gud adorner in PANO mode
                        if (_visual != null && _visual.ActiveMode is TissueSTICMode)
                        {
                            var TSTICMode = _visual.ActiveMode as TissueSTICMode;
                            // In the MprStic state of a STIC mode the tap is ignored, so no guide
                            // appears.
                            if (((Tissue4DModeBase)TSTICMode).FourDState == SticModeStates.MprStic)
                                return;
                        }

                        if (_isGuideModeOn)
                        {
                            CloseGuideRotateMode();
                        }
                        //rotate mode and boot mode cannot be responsible simultaneously
                        else if (!_isGuideModeOn && !_isZoom && !IsHQLightOn)  // guide mode does not support pano gestures
                        {
                            _isGuideModeOn = true;
                            // The annulus is centred from the area's bottom-right and the tap
                            // position, then added to the area as an adorner. The area is kept so
                            // CloseGuideRotateMode can remove it.
                            _flipGuideAnnulus = new FlipGuideAnnulus { AreaBottomRight = pointInfo.VisualArea.ViewPort.Region.BottomRight, TouchTrackPosition = pointInfo.PhyPoint };
                            pointInfo.VisualArea.Adorners.Add(_flipGuideAnnulus);
                            if (_isGuideModeOn)
                            {
                                // Clearing the last touch stops stray moves after the tap from
                                // being handled until a new StartTouch.
                                _lastTouchPointInfo = null;
                                _currentVisualArea = pointInfo.VisualArea;
                                _guideAdornerDisappearTimer.Start();
                            }
                        }
                    }
                    break;

                // A move is queued only when not zooming and when it stays in the area where the
                // touch began. _nextPosition is set first, so earlier queued moves find they are
                // stale.
                case PointAction.TouchMove:
                    IsDoingTouchOperation = true;
                    if (!_isZoom && _lastTouchPointInfo != null && pointInfo.VisualArea.Equals(_lastTouchPointInfo.VisualArea))
                    {
                        _nextPosition = pointInfo;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => AsynTouchEventsHandle(pointInfo)), DispatcherPriority.Background);
                    }
                    break;

                case PointAction.EndTouch:
                    IsDoingTouchOperation = false;
                    _lastTouchPointInfo = null;

                    // In guide mode, lifting the finger starts the 2-second countdown that removes
                    // the annulus.
                    if (_isGuideModeOn)
                    {
                        _currentVisualArea = pointInfo.VisualArea;
                        _guideAdornerDisappearTimer.Start();
                    }

                    if (_flipGuideAnnulus != null)
                    {
                        _flipGuideAnnulus.AngleDeltaChanged -= OnAngleDeltaChanged;
                    }
                    break;

                // Zoom state comes from the manipulation commands, not from these actions.
                case PointAction.BeginZoom:
                    break;

                case PointAction.EndZoom:
                    break;
            }
        }

        /// <summary>
        /// Applies the annulus rotation to axis C. AngleDelta is floored, so 12.7 becomes 12 and
        /// -0.4 becomes -1. The C value is captured before the zero check, so even a first zero
        /// delta fixes the base angle for the session.
        /// </summary>
        private void OnAngleDeltaChanged(object sender, EventArgs e)
        {
            if (_flipGuideAnnulus != null)
            {
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                var visual = probeManager.ScanImage.ActiveVisual;
                if (visual != null)
                {
                    var tissue = visual.ActiveMode as Tissue4DModeBase;
                    if (tissue != null)
                    {
                        var angle = (int)Math.Floor(_flipGuideAnnulus.AngleDelta);
                        var c = (int)(tissue.GetRotateParameter(tissue.ConverterRotateAxis(AxisEnum.C)).Value);
                        if (!_firstAngle.HasValue)
                        {
                            _firstAngle = c;
                        }
                        if (angle == 0) return;
                        if (_firstAngle.HasValue)
                        {
                            tissue.TouchRotateWithAxis(AxisEnum.C, angle, _firstAngle.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pans by the movement since the last touch, rounded to whole units and negated on an axis
        /// whose reverse parameter is nonzero. Example: from (100,50) to (103.6,48.2) gives 4 and
        /// -2, or -4 and -2 when the exhale reverse is set.
        /// </summary>
        private void ImageMove(PointInfo pointinfo) 
        {    
            if(_lastTouchPointInfo != null && (!_isZoom))
            {
                double deltaX = pointinfo.PhyPoint.X - _lastTouchPointInfo.PhyPoint.X;
                double deltaY = pointinfo.PhyPoint.Y - _lastTouchPointInfo.PhyPoint.Y;
                
                int dirChangeX = (int)Math.Round(deltaX);
                int dirChangeY = (int)Math.Round(deltaY);

                int changeMultipleX = _visual.Tissue.Parameters.GetItem<FloatParameter>(RecordParams.TISSUE_3D_EXHALE_PANO_REVERSE).Value == 0 ? 1 : -1;
                int changeMultipleY = _visual.Tissue.Parameters.GetItem<FloatParameter>(RecordParams.TISSUE_3D_SAGITAL_PANO_REVERSE).Value == 0 ? 1 : -1;

                dirChangeX *= changeMultipleX;
                dirChangeY *= changeMultipleY;

                var tissue = _visual.ActiveMode as Tissue4DModeBase;

                if (tissue != null)
                {
                    tissue.Tissue3DRenderTouchMove(dirChangeX, dirChangeY);
                }
            } 
        }

        //Asynchronic for Touch move
        private void AsynTouchEventsHandle(PointInfo pointInfo)
        {
            // Runs only for the newest queued move. Older callbacks, or all callbacks after the
            // guide closed, do nothing.
            if (ReferenceEquals(_nextPosition, pointInfo))
            {   
                var area = pointInfo.VisualArea as Tissue3DArea;
                if (area != null && area.Indicator == VisualAreaIndicator.ThreeD)
                {
                    // In guide mode the finger only moves the annulus track point. The rotation
                    // itself comes through AngleDeltaChanged.
                    if (_isGuideModeOn)
                    {
                        if (_flipGuideAnnulus != null)
                        {
                            _flipGuideAnnulus.TouchTrackPosition = pointInfo.PhyPoint;
                        }
                    }
                    else
                    {
                        if (!_isZoom && Parent != null)
                        {
                            // With HQ light on the image pans, and the last point advances so the
                            // next delta is incremental. Without it the parent rotates, using the
                            // finger position as fractions of the area size.
                            if (IsHQLightOn)
                            {
                                ImageMove(pointInfo);
                                _lastTouchPointInfo = pointInfo;
                            }
                            else
                            {
                                var pixelPoint = ConvertPointToPixel(pointInfo, pointInfo.VisualArea.ViewPort.Region.BottomRight);
                                Parent.TouchRotate(TouchState.TouchUpdate, pointInfo.PhyPoint.X / pixelPoint.X, pointInfo.PhyPoint.Y / pixelPoint.Y);
                            }
                        }
                    }
                }
                else
                {
                    // Outside the ThreeD area the move pans the image only when HQ light is off.
                    if (!IsHQLightOn)
                    {
                        ImageMove(pointInfo);
                        _lastTouchPointInfo = pointInfo;
                    }

                }
   
            }
        }

        /// <summary>
        /// The timer is always stopped. The adorner, handler and session state are reset only when
        /// both the area and the annulus are known.
        /// </summary>
        private void CloseGuideRotateMode()
        {
            _guideAdornerDisappearTimer.Stop();
            if (_currentVisualArea != null && _flipGuideAnnulus != null)
            {
                _currentVisualArea.Adorners.Remove(_flipGuideAnnulus);
                _flipGuideAnnulus.AngleDeltaChanged -= OnAngleDeltaChanged;
                _flipGuideAnnulus = null;
                _isGuideModeOn = false;
                _nextPosition = null; // To cancel the Asynhandle event when close the guide in the rotate mode
                _firstAngle =null;
            }
        }

        private void GuideAdornerDisappearTimerTick(object sender, EventArgs e)
        {
            CloseGuideRotateMode();
        }

        /// <summary>
        /// Must be paired with Uninitialize so the display-format handler is not attached twice or
        /// left attached.
        /// </summary>
        public void Initialize()
        {
            if (Parent != null)
            {
                Parent.DisplayFormat.SelectItemChanged += DisplayFormatChanged;
            }
        }

        public void Uninitialize()
        {
            if (Parent != null)
            {
                Parent.DisplayFormat.SelectItemChanged -= DisplayFormatChanged;
            }
        }

        /// <summary>
        /// Closes the guide rotate mode when the display format changes
        /// </summary>
        public void DisplayFormatChanged(object obj, EventArgs args)
        {
            CloseGuideRotateMode();
        }

        /// <summary>
        /// Turning off single-contact manipulation leaves one-finger gestures to the position
        /// events, so manipulation commands come from multi-finger gestures.
        /// </summary>
        private void OnManipulateStartingCommandExecute(object obj)
        {
            ManipulationStartingEventArgs args = (ManipulationStartingEventArgs)obj;
            if (args != null)
            {
                if (args.IsSingleTouchEnabled)
                {
                    args.IsSingleTouchEnabled = false;
                }
            }
        }

        /// <summary>
        /// Marks the start of a pinch and stores the current zoom of the first IThreeD working
        /// mode. If there is none, the start value stays -1.
        /// </summary>
        private void OnManipulateStartedCommandExecute(object obj)
        {
            var args = (ManipulationStartedEventArgs)obj;
            if (args != null)
            {
                _isZoom = true;
                var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                var d3 = probeManager.ScanImage.ActiveVisual.WorkingModes.FirstOrDefault(x => x is IThreeD) as IThreeD;
                if (d3 != null)
                {
                    var zoomParameter = ((IMode)d3).Parameters.GetItem<FloatParameter>(RecordParams.D3_ANY_SECTION_ZOOM);
                    _zoomStartValue = zoomParameter.Value;
                }
            }
        }
        
        private void OnManipulateCompleteCommandExecute(object obj)
        {
            var args = (ManipulationCompletedEventArgs)obj;
            if (args != null)
            {
                // Resets the pinch state. A start value of -1 makes any later delta compute a
                // negative zoom, which is rejected.
                _isZoom = false;
                _zoomStartValue = -1;
            }
        }

        private float _zoomStartValue=-1;
        /// <summary>
        /// Keeps only a reference to the newest delta and queues it at Background priority, so a
        /// burst of deltas results in one zoom update.
        /// </summary>
        private void OnManipulateDeltaCommandExecute(object obj)
        {
            ManipulationDeltaEventArgs manipulationDeltaEventArgs = obj as ManipulationDeltaEventArgs;
            if (manipulationDeltaEventArgs != null)
            {
                _nextDeltaEventArgs = manipulationDeltaEventArgs;
                Application.Current.Dispatcher.BeginInvoke(new Action(() => AsynZoomHandle(manipulationDeltaEventArgs)), DispatcherPriority.Background);
            }
        }

        //Asynchronic for Zoom manipulate event
        private void AsynZoomHandle(ManipulationDeltaEventArgs manipulationDeltaEventArgs)
        {
            // Older queued deltas are skipped when a newer one has arrived.
            if (ReferenceEquals(_nextDeltaEventArgs, manipulationDeltaEventArgs))
            {
                    if (manipulationDeltaEventArgs != null && !manipulationDeltaEventArgs.IsInertial)
                    {
                        // The cumulative X scale since the pinch began multiplies the start value.
                        // Example: start 800 and scale 1.5 give 1200, which is applied. A scale of
                        // 2.5 gives 2000, above 1600, so it is skipped.
                        var s2 = manipulationDeltaEventArgs.CumulativeManipulation.Scale.X;
                        var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                        var d3 = probeManager.ScanImage.ActiveVisual.WorkingModes.FirstOrDefault(x => x is IThreeD) as IThreeD;
                        // Zoom is disabled while the guide annulus is shown.
                        if (d3 != null && !_isGuideModeOn)
                        {
                            var zoom = _zoomStartValue * s2;
                            if ((zoom > MaxZoom) || (zoom < MinZoom) || zoom < 0)
                            {
                                return;
                            }

                            if (_isZoom)
                            {
                                d3.TouchZoom((float)s2 * _zoomStartValue);
                            }
                        }
                    }
            }
        }
    }
}
