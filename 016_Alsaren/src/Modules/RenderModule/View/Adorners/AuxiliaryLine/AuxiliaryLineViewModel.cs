/*
 * Mirrors the state of one AuxiliaryLineAdorner into bindable properties for the auxiliary line
 * overlay. The constructor copies the type and both line-moveable flags, sets the cursor size to
 * 8, starts hidden and reads the ShowArrowCursor setting. While IsActive is true, twelve adorner
 * events are subscribed, and each handler copies the matching adorner property into its view-model
 * property. Setting IsActive to false removes the same twelve handlers. Visibility is not pushed
 * directly but taken from the adorner's ShowAuxiliaryLine whenever OnIsVisibleChanged runs.
 */
using System;
using System.Windows;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.Enums;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.RenderModule.View.Adorners.AuxiliaryLine
{
    public class AuxiliaryLineViewModel : ViewModel, IAdornerViewModel, IActiveAware
    {
        private AuxiliaryType _auxiliaryType;

        /// <summary>
        /// Like the other properties here, the setter raises PropertyChanged on every assignment,
        /// even when the value is unchanged, so each adorner event that fires refreshes its
        /// bindings.
        /// </summary>
        public AuxiliaryType AuxiliaryType
        {
            get { return _auxiliaryType; }
            set
            {
                _auxiliaryType = value;
                RaisePropertyChanged(() => AuxiliaryType);
            }
        }

        private int _cursorSize;

        public int CursorSize
        {
            get { return _cursorSize; }
            set
            {
                _cursorSize = value;
                RaisePropertyChanged(() => CursorSize);
            }
        }

        private IconEnum _cursorType;

        public IconEnum CursorType
        {
            get { return _cursorType; }
            set
            {
                _cursorType = value;
                RaisePropertyChanged(() => CursorType);
            }
        }

        private bool _isShowArrowCursor;

        public bool IsShowArrowCursor
        {
            get { return _isShowArrowCursor; }
            set
            {
                _isShowArrowCursor = value;
                RaisePropertyChanged(() => IsShowArrowCursor);
            }
        }

        private Rect _extendedRegion;

        public Rect ExtendedRegion
        {
            get { return _extendedRegion; }
            set
            {
                _extendedRegion = value;
                RaisePropertyChanged(() => ExtendedRegion);
            }
        }

        private bool _horizontalMoveable;

        public bool HorizontalMoveable
        {
            get { return _horizontalMoveable; }
            set
            {
                _horizontalMoveable = value;
                RaisePropertyChanged(() => HorizontalMoveable);
            }
        }

        private bool _verticalMoveable;

        public bool VerticalMoveable
        {
            get { return _verticalMoveable; }
            set
            {
                _verticalMoveable = value;
                RaisePropertyChanged(() => VerticalMoveable);
            }
        }

        /// <summary>
        /// Typed view of the stored adorner; it is null only if the adorner is not an
        /// AuxiliaryLineAdorner, which the constructor's parameter type rules out except for null.
        /// All event handlers read their values through it.
        /// </summary>
        public AuxiliaryLineAdorner AuxiliaryLineAdorner
        {
            get { return _adorner as AuxiliaryLineAdorner; }
        }

        private Point _mouseLocation;

        public Point MouseLocation
        {
            get { return _mouseLocation; }
            set
            {
                _mouseLocation = value;
                RaisePropertyChanged(() => MouseLocation);
            }
        }

        private Rect _region;

        public Rect Region
        {
            get { return _region; }
            set
            {
                _region = value;
                RaisePropertyChanged(() => Region);
            }
        }

        private bool _auxiliaryLineHorizontalMoveable;

        public bool AuxiliaryLineHorizontalMoveable
        {
            get { return _auxiliaryLineHorizontalMoveable; }
            set
            {
                _auxiliaryLineHorizontalMoveable = value;
                RaisePropertyChanged(() => AuxiliaryLineHorizontalMoveable);
            }
        }

        private bool _auxiliaryLineVerticalMoveable;

        public bool AuxiliaryLineVerticalMoveable
        {
            get { return _auxiliaryLineVerticalMoveable; }
            set
            {
                _auxiliaryLineVerticalMoveable = value;
                RaisePropertyChanged(() => AuxiliaryLineVerticalMoveable);
            }
        }

        private bool _isShowCalliper;

        public Rect CurrentVisualAreaRegion
        {
            get { return _currentVisualAreaRegion; }
            set
            {
                _currentVisualAreaRegion = value;
                RaisePropertyChanged(() => CurrentVisualAreaRegion);
            }
        }

        public IVisualArea VisualAreaMouseOver
        {
            get { return _visualAreaMouseOver; }
            set
            {
                _visualAreaMouseOver = value;
                RaisePropertyChanged(() => VisualAreaMouseOver);
            }
        }

        private Rect _currentVisualAreaRegion;
        private IVisualArea _visualAreaMouseOver;
        private readonly Models.Base.Visuals.IAdorner _adorner;

        public Models.Base.Visuals.IAdorner Adorner
        {
            get { return _adorner; }
        }

        /// <summary>
        /// Only the values copied here are current before activation. Region, MouseLocation,
        /// CursorType and the others keep their default values until their adorner event fires
        /// after IsActive becomes true, because Initialize subscribes without copying.
        /// </summary>
        public AuxiliaryLineViewModel(AuxiliaryLineAdorner adorner)
        {
            _adorner = adorner;

            AuxiliaryType = adorner.AuxiliaryType;

            // Starting size only; the adorner's CursorSize replaces it on its next
            // CursorSizeChanged event.
            CursorSize = 8;

            AuxiliaryLineHorizontalMoveable = adorner.AuxiliaryLineHorizontalMoveable;
            AuxiliaryLineVerticalMoveable = adorner.AuxiliaryLineVerticalMoveable;

            IsVisible = false;

            var settingsManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // A missing ShowArrowCursor entry, or one that is not a BoolParameter, counts as true,
            // so only a stored false hides the arrow cursor. The adorner's
            // IsShowArrowCursorChanged event later overrides this value.
            var value = settingsManager.Parameters.TryGetItem("ShowArrowCursor") as BoolParameter;
            IsShowArrowCursor = value == null || value.Value;
        }

        /// <summary>
        /// Attaches one handler per adorner property event; the IsActive setter calls this only on
        /// a false-to-true change, so the handlers are never attached twice.
        /// </summary>
        private void Initialize()
        {
            AuxiliaryLineAdorner auxAdorner = _adorner as AuxiliaryLineAdorner;
            if (auxAdorner != null)
            {
                auxAdorner.CursorSizeChanged += OnCursorSizeChanged;
                auxAdorner.CursorTypeChanged += OnCursorTypeChanged;
                auxAdorner.IsShowArrowCursorChanged += OnIsShwoArrowCursorChanged;
                auxAdorner.AuxiliaryLineHorizontalMoveableChanged += OnAuxiliaryLineHorizontalMoveableChanged;
                auxAdorner.AuxiliaryLineVerticalMoveableChanged += OnAuxiliaryLineVerticalMoveableChanged;
                auxAdorner.MouseLocationChanged += OnMouseLocationChanged;
                auxAdorner.IsShowAuxiliaryLineChanged += OnIsVisibleChange;
                auxAdorner.RegionChanged += OnRegionChanged;
                auxAdorner.ExtendedRegionChanged += OnExtendedRegionChanged;
                auxAdorner.AuxiliaryTypeChanged += OnAuxiliaryTypeChanged;
                auxAdorner.CurrentVisualAreaRegionChanged += OnCurrentVisualAreaRegionChanged;
                auxAdorner.VisualAreaMouseOverChanged += OnVisualAreaMouseOverChanged;
            }
        }

        /// <summary>
        /// Each handler ignores sender and args and reads the current value from
        /// AuxiliaryLineAdorner, so an event raised without a real change simply recopies the
        /// adorner's state.
        /// </summary>
        private void OnVisualAreaMouseOverChanged(object sender, EventArgs args)
        {
            VisualAreaMouseOver = AuxiliaryLineAdorner.VisualAreaMouseOver;
        }

        private void OnCurrentVisualAreaRegionChanged(object sender, EventArgs args)
        {
            CurrentVisualAreaRegion = AuxiliaryLineAdorner.CurrentVisualAreaRegion;
        }

        private void OnAuxiliaryTypeChanged(object sender, EventArgs args)
        {
            AuxiliaryType = AuxiliaryLineAdorner.AuxiliaryType;
        }

        private void OnExtendedRegionChanged(object sender, EventArgs e)
        {
            ExtendedRegion = AuxiliaryLineAdorner.ExtendedRegion;
        }

        private void OnRegionChanged(object sender, EventArgs e)
        {
            Region = AuxiliaryLineAdorner.Region;
        }

        private void OnCursorTypeChanged(object sender, EventArgs e)
        {
            // Maps the adorner's cursor type onto consecutive IconEnum members by offset: a
            // CursorType whose underlying value is 2 yields the member two places after
            // CursorType1Icon. The IconEnum cursor icons therefore have to stay in the same order
            // as the adorner's cursor types.
            CursorType = IconEnum.CursorType1Icon + (int)AuxiliaryLineAdorner.CursorType;
        }

        /// <summary>
        /// Removes exactly the handlers that Initialize added, so after deactivation the adorner
        /// holds no reference to this view model through these twelve events, and the properties
        /// freeze at their last values.
        /// </summary>
        private void UnInitialize()
        {
            AuxiliaryLineAdorner auxAdorner = _adorner as AuxiliaryLineAdorner;
            if (auxAdorner != null)
            {
                auxAdorner.CursorSizeChanged -= OnCursorSizeChanged;
                auxAdorner.CursorTypeChanged -= OnCursorTypeChanged;
                auxAdorner.IsShowArrowCursorChanged -= OnIsShwoArrowCursorChanged;
                auxAdorner.AuxiliaryLineHorizontalMoveableChanged -= OnAuxiliaryLineHorizontalMoveableChanged;
                auxAdorner.AuxiliaryLineVerticalMoveableChanged -= OnAuxiliaryLineVerticalMoveableChanged;
                auxAdorner.MouseLocationChanged -= OnMouseLocationChanged;
                auxAdorner.IsShowAuxiliaryLineChanged -= OnIsVisibleChange;
                auxAdorner.RegionChanged -= OnRegionChanged;
                auxAdorner.ExtendedRegionChanged -= OnExtendedRegionChanged;
                auxAdorner.AuxiliaryTypeChanged -= OnAuxiliaryTypeChanged;
                auxAdorner.CurrentVisualAreaRegionChanged -= OnCurrentVisualAreaRegionChanged;
                auxAdorner.VisualAreaMouseOverChanged -= OnVisualAreaMouseOverChanged;
            }
        }

        private void OnCursorSizeChanged(object sender, EventArgs args)
        {
            CursorSize = AuxiliaryLineAdorner.CursorSize;
        }

        private void OnMouseLocationChanged(object sender, EventArgs args)
        {
            MouseLocation = AuxiliaryLineAdorner.MouseLocation;
        }

        private void OnAuxiliaryLineHorizontalMoveableChanged(object sender, EventArgs args)
        {
            AuxiliaryLineHorizontalMoveable = AuxiliaryLineAdorner.AuxiliaryLineHorizontalMoveable;
        }

        private void OnIsShwoArrowCursorChanged(object sender, EventArgs args)
        {
            IsShowArrowCursor = AuxiliaryLineAdorner.IsShowArrowCursor;
        }

        private void OnAuxiliaryLineVerticalMoveableChanged(object sender, EventArgs args)
        {
            AuxiliaryLineVerticalMoveable = AuxiliaryLineAdorner.AuxiliaryLineVerticalMoveable;
        }

        /// <summary>
        /// Adorner visibility events are routed through the OnIsVisibleChanged override instead of
        /// setting IsVisible directly, so both paths end with the same read of the adorner.
        /// </summary>
        private void OnIsVisibleChange(object sender, EventArgs args)
        {
            OnIsVisibleChanged();
        }

        /// <summary>
        /// Whatever triggered this, IsVisible is overwritten with the adorner's ShowAuxiliaryLine
        /// before the base handler runs, so the adorner's flag, not an earlier assignment, decides
        /// the visible state.
        /// </summary>
        protected override void OnIsVisibleChanged()
        {
            IsVisible = AuxiliaryLineAdorner.ShowAuxiliaryLine;
            base.OnIsVisibleChanged();
        }

        public event EventHandler IsActiveChanged;
        private bool _isActive;

        /// <summary>
        /// Only a real change of value acts: true runs Initialize, false runs UnInitialize, and
        /// repeating the current value does nothing, which keeps subscriptions balanced. The view
        /// model starts inactive, so a caller must set this to true before any adorner change is
        /// mirrored.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    if (value)
                    {
                        Initialize();
                    }
                    else
                    {
                        UnInitialize();
                    }
                }
            }
        }
    }
}
