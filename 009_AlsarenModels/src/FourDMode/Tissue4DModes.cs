using System;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Models.SpecificImpl.FourDMode.Vocal;

namespace Alsaren.Models.FourDMode
{
    // Written from their callers (the 4D touch panel pages: the 3D, 4D and STIC mode pages, the render
    // ROI toggles, the STIC image reference, the touch rotation): the tissue 3D/4D modes of a visual. No
    // volume is rendered here; the mode holds the 3D/4D state the pages show and switch, and its parameters
    // (the rotation angles among them).

    /// <summary>
    /// A tissue volume mode: its 3D/4D state (FourDState, raising FourDStateChanging before and
    /// FourDStateChanged after each change) and the render ROI's edit (curve) and fix toggles, which are
    /// the mode's Convex3DeditRoi and Convex3DfixRoi parameters. As IThreeD (what the render module,
    /// clipboard, archive, body marks and 4D pages read a 3D mode as): Pre3D is the 2D acquisition set-up;
    /// out of it and of the volume's acquisition (InProgress3D) the volume is rendered, its coordinates
    /// are ready and it can be measured (Enter4DRender/Exit4DRender and CanMeasureChanged tell when this
    /// turns). Rotation and zoom are the mode's D3_ROTATE_X/Y/Z and D3_ANY_SECTION_ZOOM parameters.
    /// </summary>
    public abstract class Tissue4DModeBase : TissueMode, IThreeD
    {
        protected Tissue4DModeBase(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
            VocalFunction = new VocalFunction(this);
        }

        /// <summary>
        /// The VOCAL volume calculation on this mode's volume.
        /// </summary>
        public VocalFunction VocalFunction { get; private set; }

        private BaseState _fourDState = ThreeDModeStates.Pre3D;

        public event EventHandler FourDStateChanged;

        public event EventHandler<StateChangingEventArgs> FourDStateChanging;

        public event EventHandler Enter4DRender;

        public event EventHandler Exit4DRender;

        public event EventHandler CanMeasureChanged;

        public event EventHandler ZoomStateChanged;

        /// <summary>
        /// Raised by the volume renderer when it has drawn a volume; the renderer is not in the sources.
        /// </summary>
        public event EventHandler VolumeRendered;

        public BaseState FourDState
        {
            get { return _fourDState; }
            protected internal set
            {
                if (_fourDState == value) return;
                var changing = FourDStateChanging;
                if (changing != null) changing(this, new StateChangingEventArgs(_fourDState, value));
                var wasRendered = CoordinateReady;
                _fourDState = value;
                var handler = FourDStateChanged;
                if (handler != null) handler(this, EventArgs.Empty);
                if (wasRendered == CoordinateReady) return;
                Raise(CoordinateReady ? Enter4DRender : Exit4DRender);
                Raise(CanMeasureChanged);
            }
        }

        public bool InPre3D
        {
            get { return FourDState == ThreeDModeStates.Pre3D; }
        }

        public bool CoordinateReady
        {
            get { return !InPre3D && FourDState != ThreeDModeStates.InProgress3D && FourDState != ThreeDModeStates.None; }
        }

        /// <summary>
        /// Measuring on the volume takes its planes, which are there once its coordinates are.
        /// </summary>
        public bool CanMeasure
        {
            get { return CoordinateReady; }
        }

        private bool _isZoom;

        public bool IsZoom
        {
            get { return _isZoom; }
            set
            {
                if (_isZoom == value) return;
                _isZoom = value;
                Raise(ZoomStateChanged);
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turns the render ROI's curve edit on or off.
        /// </summary>
        public void ExecuteCurve(bool on)
        {
            SetBoolParameter(RecordParams.Convex3DeditRoi, on);
        }

        /// <summary>
        /// Fixes or frees the render ROI.
        /// </summary>
        public void ExecuteRoiFix(bool on)
        {
            SetBoolParameter(RecordParams.Convex3DfixRoi, on);
        }

        /// <summary>
        /// Back to the volume's acquisition set-up (Pre3D), as a live 3D/4D page does when it becomes active;
        /// the set-up is taken on one image, so the display goes to a single image (this visual's).
        /// </summary>
        public void GoToPre3D(bool switchToSingleDisplay = true)
        {
            FourDState = ThreeDModeStates.Pre3D;
            var scanImage = Visual.Manager.ScanImage;
            if (switchToSingleDisplay && scanImage.DisplayFormat != MultiDisplayFormatEnum.Single)
            {
                scanImage.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Single, Visual.AreaIndicator);
            }
        }

        /// <summary>
        /// Back to Pre3D; forceToLive also unfreezes a live visual.
        /// </summary>
        public void BackToPre3D(bool forceToLive)
        {
            FourDState = ThreeDModeStates.Pre3D;
            var liveVisual = Visual as ILiveVisual;
            if (forceToLive && liveVisual != null && liveVisual.Freezed)
            {
                liveVisual.Freezed = false;
            }
        }

        /// <summary>
        /// Sends the acquisition parameters (those of the Acq scope) again.
        /// </summary>
        public void UploadAcqParams()
        {
            foreach (var parameter in Parameters.Where(x => x.Scope == ParameterScopeEnum.Acq).ToList())
            {
                UploadValue(parameter);
            }
        }

        /// <summary>
        /// In Pre3D, switches the control of the active pre-3D ROI tool (the visual's tissue 4D function's).
        /// </summary>
        public void SwitchRoiControlUnderPre3D()
        {
            var function = Visual.SupportedFunctions.TryGetItem(FunctionIds.Tissue4DFunction) as ITissue4DFunction;
            var roi = function != null ? function.GetActivePre3DRoiFunction() : null;
            if (InPre3D && roi != null)
            {
                roi.SwitchRoiControl();
            }
        }

        // The ROI edit/fix presses, the view mouse actions, the active area, the replay's set-up, clearing and
        // the render dispatcher are the volume renderer's, which is not in the sources: the mode keeps nothing
        // of them, clears nothing and has no dispatcher to wait on.
        public void PerformEditRoiAction(EditRoiOperationEnum action, DPoint posOnArea)
        {
        }

        public void PerformFixRoiAction(EditRoiOperationEnum action, DPoint posOnArea)
        {
        }

        public void PerformOmniViewMouseAction(OmniViewMouseOperationEnum action, DPoint posOnArea)
        {
        }

        public void PerformNicheViewMouseAction(NicheViewMouseOperationEnum action, DPoint posOnArea)
        {
        }

        public void PerformFollicleViewMouseAction(FollicleViewMouseOperationEnum action, DPoint posOnArea)
        {
        }

        public void SetActiveVisualArea(IVisualArea area)
        {
        }

        [Obsolete("Refactor this API")]
        public void InitReplay()
        {
        }

        public bool Clear(bool clearAl)
        {
            return false;
        }

        public IRenderDispatcherWait CreateRenderDispatcherWait(IMode mode)
        {
            return null;
        }

        private static readonly RecordParams[] RotateParams = { RecordParams.D3_ROTATE_X, RecordParams.D3_ROTATE_Y, RecordParams.D3_ROTATE_Z };
        private double _touchStartX, _touchStartY;
        private float _touchStartAngleX, _touchStartAngleY;

        /// <summary>
        /// The volume's rotation about an axis (degrees), null when the mode has no such parameter.
        /// </summary>
        public FloatParameter GetRotateParameter(AxisEnum axis)
        {
            return Parameters.TryGetItem(RotateParams[(int)axis]) as FloatParameter;
        }

        /// <summary>
        /// The volume axis a screen axis turns: the render here is not reoriented, so each is its own.
        /// </summary>
        public AxisEnum ConverterRotateAxis(AxisEnum axis)
        {
            return axis;
        }

        /// <summary>
        /// Turns the volume about one axis to the angle it had when the turn began plus the finger's angle.
        /// </summary>
        public void TouchRotateWithAxis(AxisEnum axis, int angle, int firstAngle)
        {
            SetRotateAngle(GetRotateParameter(axis), firstAngle + angle);
        }

        /// <summary>
        /// One finger turns the volume: x and y are the finger's place as parts of the area's width and height.
        /// On TouchDown the place and the angles are kept; each TouchUpdate turns the volume about Y by the move
        /// across the area and about X by the move down it, 180° for the whole area.
        /// </summary>
        public void TouchRotate(TouchState touchState, double x, double y)
        {
            var angleX = GetRotateParameter(AxisEnum.X);
            var angleY = GetRotateParameter(AxisEnum.Y);
            if (angleX == null || angleY == null) return;
            if (touchState == TouchState.TouchDown)
            {
                _touchStartX = x;
                _touchStartY = y;
                _touchStartAngleX = angleX.Value;
                _touchStartAngleY = angleY.Value;
                return;
            }
            SetRotateAngle(angleY, _touchStartAngleY + (float)((x - _touchStartX) * 180.0));
            SetRotateAngle(angleX, _touchStartAngleX + (float)((y - _touchStartY) * 180.0));
        }

        /// <summary>
        /// Turns the volume by delta degrees about its vertical axis (Y); true when it turned.
        /// </summary>
        public bool Rotate(int delta)
        {
            return RotateEx(AxisEnum.Y, delta);
        }

        /// <summary>
        /// Turns the volume by delta degrees about an axis (a screen axis when isNeedConvertAxis); true when it turned.
        /// </summary>
        public bool RotateEx(AxisEnum axis, int delta, bool isNeedConvertAxis = false)
        {
            var parameter = GetRotateParameter(isNeedConvertAxis ? ConverterRotateAxis(axis) : axis);
            return parameter != null && SetRotateAngle(parameter, parameter.Value + delta);
        }

        /// <summary>
        /// Zooms the volume by delta steps of its zoom parameter.
        /// </summary>
        public void Zoom(int delta)
        {
            var zoom = Parameters.TryGetItem(RecordParams.D3_ANY_SECTION_ZOOM) as FloatParameter;
            if (zoom == null) return;
            zoom.Index += delta;
            UploadValue(zoom);
        }

        /// <summary>
        /// Sets the volume's zoom to the value a pinch gives.
        /// </summary>
        public void TouchZoom(float zoomToValue)
        {
            var zoom = Parameters.TryGetItem(RecordParams.D3_ANY_SECTION_ZOOM) as FloatParameter;
            if (zoom == null || zoom.Value == zoomToValue) return;
            zoom.Value = zoomToValue;
            UploadValue(zoom);
        }

        /// <summary>
        /// Turns the volume back to no rotation about any axis.
        /// </summary>
        public void ResetRotate()
        {
            foreach (var axis in new[] { AxisEnum.X, AxisEnum.Y, AxisEnum.Z })
            {
                SetRotateAngle(GetRotateParameter(axis), 0);
            }
        }

        private bool SetRotateAngle(FloatParameter parameter, float angle)
        {
            if (parameter == null) return false;
            angle %= 360;
            if (parameter.Value == angle) return false;
            parameter.Value = angle;
            UploadValue(parameter);
            return true;
        }

        /// <summary>
        /// How far a drag has moved the rendered image (pixels).
        /// </summary>
        public System.Windows.Vector RenderPan { get; private set; }

        /// <summary>
        /// A drag on the render with the HQ light on moves the image instead of turning it.
        /// </summary>
        public void Tissue3DRenderTouchMove(int dx, int dy)
        {
            RenderPan += new System.Windows.Vector(dx, dy);
        }

        protected void SetBoolParameter(RecordParams id, bool on)
        {
            var parameter = Parameters.TryGetItem(id) as BoolParameter;
            if (parameter == null || parameter.Value == on) return;
            parameter.Value = on;
            UploadValue(parameter);
        }
    }

    /// <summary>
    /// The tissue 3D mode: Start3DBuildRequest builds the volume (Render3D), End3DBuildRequest leaves it
    /// (Pre3D); MultiCut3D, Srv3D, FreeView and MagicCut enter their view from the rendered volume and
    /// leave it back to Render3D.
    /// </summary>
    public class Tissue3DModeImpl : Tissue4DModeBase
    {
        public Tissue3DModeImpl(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        public void Start3DBuildRequest()
        {
            FourDState = ThreeDModeStates.Render3D;
        }

        public void End3DBuildRequest()
        {
            FourDState = ThreeDModeStates.Pre3D;
        }

        public bool MultiCut3D
        {
            get { return FourDState == ThreeDModeStates.Multicut3D; }
            set { SwitchView(ThreeDModeStates.Multicut3D, value); }
        }

        public bool Srv3D
        {
            get { return FourDState == ThreeDModeStates.Srv3D; }
            set { SwitchView(ThreeDModeStates.Srv3D, value); }
        }

        public bool FreeView
        {
            get { return FourDState == ThreeDModeStates.FreeView; }
            set { SwitchView(ThreeDModeStates.FreeView, value); }
        }

        public bool MagicCut
        {
            get { return FourDState == ThreeDModeStates.MagicCut; }
            set { SwitchView(ThreeDModeStates.MagicCut, value); }
        }

        private void SwitchView(BaseState view, bool on)
        {
            if (on)
            {
                FourDState = view;
            }
            else if (FourDState == view)
            {
                FourDState = ThreeDModeStates.Render3D;
            }
        }
    }

    /// <summary>
    /// The tissue 4D mode: Start4D starts live 4D (Live4D) or stops it to the rendered volume (Render4D);
    /// MultiCut4D enters the 4D multi-cut view and leaves it back to the rendered volume.
    /// </summary>
    public class Tissue4DModeImpl : Tissue4DModeBase, I4D
    {
        public Tissue4DModeImpl(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        public bool Auto4DVolume { get; set; }

        public bool Start4D
        {
            get { return FourDState == FourDModeStates.Live4D; }
            set
            {
                if (value)
                {
                    FourDState = FourDModeStates.Live4D;
                }
                else if (FourDState == FourDModeStates.Live4D)
                {
                    FourDState = FourDModeStates.Render4D;
                }
            }
        }

        public bool MultiCut4D
        {
            get { return FourDState == FourDModeStates.Multicut4D; }
            set
            {
                if (value)
                {
                    FourDState = FourDModeStates.Multicut4D;
                }
                else if (FourDState == FourDModeStates.Multicut4D)
                {
                    FourDState = FourDModeStates.Render4D;
                }
            }
        }
    }

    /// <summary>
    /// The tissue STIC mode: the STIC page hands it the state the user selects (render or MPR).
    /// </summary>
    public class TissueSTICMode : Tissue4DModeBase
    {
        public TissueSTICMode(string name, IVisual visual, IModeMeta meta)
            : base(name, visual, meta)
        {
        }

        public void UpdateSelectedSticState(BaseState state)
        {
            FourDState = state;
        }
    }

    /// <summary>
    /// The step of a one-finger touch rotation of the volume: the finger goes down, then moves.
    /// </summary>
    public enum TouchState
    {
        TouchDown,
        TouchUpdate
    }
}
