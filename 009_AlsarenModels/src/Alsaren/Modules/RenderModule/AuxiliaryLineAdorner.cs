/*
 * Holds the state of an auxiliary-line adorner and tells listeners when any of it changes: cursor
 * look, mouse position, regions, line visibility and movability, and the visual area under the
 * mouse. Every property follows one pattern. The setter compares the new value with the stored
 * field, and only when they differ does it store the value and raise the matching event with
 * EventArgs.Empty. Listeners therefore read the new value from the getter inside their handler,
 * and assigning an unchanged value raises nothing. TriggerMouseLocationChanged is the one way to
 * raise an event without a change.
 */
using System;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.Enums;

namespace Alsaren.Modules.RenderModule
{
    public class AuxiliaryLineAdorner : IAdorner
    {
        /// <summary>
        /// Backing fields start at their C# defaults. The setters raise events only for later
        /// changes, so nothing fires for these start values.
        /// </summary>
        private AuxiliaryType _auxiliaryType;
        private int _cursorSize;
        private CursorTypeEnum _cursorType;
        private string _cursorColor;
        private bool _isShowArrowCursor;
        private bool _isShowIBeamCursor;
        private DRect _extendedRegion;
        private bool _isThinLine;
        private DPoint _mouseLocation;
        private DRect _region;
        private bool _auxiliaryLineHorizontalMoveable;
        private bool _auxiliaryLineVerticalMoveable;
        private DRect _currentVisualAreaRegion;
        private IVisualArea _visualAreaMouseOver;


        public AuxiliaryType AuxiliaryType
        {
            get => _auxiliaryType;
            set
            {
                // The event is raised after the field is stored, so a handler reading
                // AuxiliaryType sees the new value. An exception thrown by a handler escapes the
                // setter with the field already changed.
                if (_auxiliaryType != value)
                {
                    _auxiliaryType = value;

                    OnAuxiliaryTypeChanged();
                }
            }
        }

        /// <summary>
        /// There is no range check: zero or negative sizes are stored and announced like any other
        /// value.
        /// </summary>
        public int CursorSize
        {
            get => _cursorSize;
            set
            {
                if (_cursorSize != value)
                {
                    _cursorSize = value;

                    OnCursorSizeChanged();
                }
            }
        }
        public CursorTypeEnum CursorType
        {
            get => _cursorType;
            set
            {
                if (_cursorType != value)
                {
                    _cursorType = value;

                    OnCursorTypeChanged();
                }
            }
        }

        public string CursorColor
        {
            get => _cursorColor;
            set
            {
                // Strings compare by value here, so assigning an equal but distinct string
                // instance raises nothing.
                if (_cursorColor != value)
                {
                    _cursorColor = value;

                    OnCursorColorChanged();
                }
            }
        }

        public bool IsShowArrowCursor
        {
            get => _isShowArrowCursor;
            set
            {
                if (_isShowArrowCursor != value)
                {
                    _isShowArrowCursor = value;
                    OnIsShowArrowCursorChanged();
                }
            }
        }

        public bool IsShowIBeamCursor
        {
            get => _isShowIBeamCursor;
            set
            {
                if (_isShowIBeamCursor != value)
                {
                    _isShowIBeamCursor = value;
                    OnIsShowIBeamCursorChanged();
                }
            }
        }

        public DRect ExtendedRegion
        {
            get => _extendedRegion;
            set
            {
                // Equality here is whatever the DRect != operator defines, which also decides
                // whether an equal-valued assignment raises ExtendedRegionChanged.
                if (_extendedRegion != value)
                {
                    _extendedRegion = value;
                    OnExtendeRegionChanged();
                }
            }
        }

        public DPoint MouseLocation
        {
            get => _mouseLocation;
            set
            {
                if (_mouseLocation != value)
                {
                    _mouseLocation = value;
                    OnMouseLocationChanged();
                }
            }
        }

        /// <summary>
        /// Raises MouseLocationChanged without touching MouseLocation. It serves callers that need
        /// listeners to re-run even though the position is the same, which the setter alone would
        /// suppress.
        /// </summary>
        public void TriggerMouseLocationChanged()
        {
            OnMouseLocationChanged();
        }
        public DRect Region
        {
            get => _region;
            set
            {
                if (_region != value)
                {
                    _region = value;
                    OnRegionChanged();
                }
            }
        }

        private bool _showAuxiliaryLine = false;

        /// <summary>
        /// ShowAuxiliaryLine raises IsShowAuxiliaryLineChanged; the event name does not match the
        /// property name, so subscribe by the event, not by pattern.
        /// </summary>
        public bool ShowAuxiliaryLine
        {
            get => _showAuxiliaryLine;
            set
            {
                if (_showAuxiliaryLine != value)
                {
                    _showAuxiliaryLine = value;
                    OnIsShowAuxiliaryLineChanged();
                }
            }
        }

        /// <summary>
        /// The horizontal and vertical movability flags are independent; each has its own event, so
        /// a listener watching both must subscribe twice.
        /// </summary>
        public bool AuxiliaryLineHorizontalMoveable
        {
            get => _auxiliaryLineHorizontalMoveable;
            set
            {
                if (_auxiliaryLineHorizontalMoveable != value)
                {
                    _auxiliaryLineHorizontalMoveable = value;

                    OnAuxiliaryLineHorizontalMoveableChanged();
                }
            }
        }

        public bool AuxiliaryLineVerticalMoveable
        {
            get => _auxiliaryLineVerticalMoveable;
            set
            {
                if (_auxiliaryLineVerticalMoveable != value)
                {
                    _auxiliaryLineVerticalMoveable = value;

                    OnAuxiliaryLineVerticalMoveableChanged();
                }
            }
        }

        /// <summary>
        /// CurrentVisualAreaRegion and VisualAreaMouseOver are stored separately; setting one never
        /// updates or announces the other.
        /// </summary>
        public DRect CurrentVisualAreaRegion
        {
            get => _currentVisualAreaRegion;
            set
            {
                if (_currentVisualAreaRegion != value)
                {
                    _currentVisualAreaRegion = value;

                    OnCurrentVisualAreaRegionChanged();
                }
            }
        }

        public IVisualArea VisualAreaMouseOver
        {
            get => _visualAreaMouseOver;
            set
            {
                // IVisualArea is an interface, so != compares references. Replacing the area with
                // a different object raises the event even if both describe the same area, and
                // setting null when one was set raises it too.
                if (_visualAreaMouseOver != value)
                {
                    _visualAreaMouseOver = value;
                    OnVisualAreaMouseOverChanged();
                }
            }
        }

        ///<summary>
        ///标尺是否是细线
        ///</summary>
        public bool IsThinLine
        {
            get => _isThinLine;
            set
            {
                if (_isThinLine != value)
                {
                    _isThinLine = value;

                    OnIsThinLineChanged();
                }
            }
        }
        /// <summary>
        /// These are plain field-like events. Each On method below invokes them synchronously on
        /// the thread that ran the setter, and does nothing when no handler is attached.
        /// </summary>
        public event EventHandler CursorSizeChanged;
        public event EventHandler CursorTypeChanged;
        public event EventHandler CursorColorChanged;
        public event EventHandler IsShowArrowCursorChanged;
        public event EventHandler IsShowIBeamCursorChanged;
        public event EventHandler AuxiliaryLineHorizontalMoveableChanged;
        public event EventHandler AuxiliaryLineVerticalMoveableChanged;

        public event EventHandler IsShowAuxiliaryLineChanged;

        public event EventHandler MouseLocationChanged;

        public event EventHandler ExtendedRegionChanged;

        public event EventHandler RegionChanged;

        public event EventHandler AuxiliaryTypeChanged;

        public event EventHandler CurrentVisualAreaRegionChanged;

        public event EventHandler VisualAreaMouseOverChanged;

        /// <summary>
        /// These private raisers are called only from their property setters, apart from
        /// OnMouseLocationChanged, which TriggerMouseLocationChanged also calls.
        /// </summary>
        private void OnVisualAreaMouseOverChanged()
        {
            VisualAreaMouseOverChanged?.Invoke(this, EventArgs.Empty);
        }
        private void OnExtendeRegionChanged()
        {
            ExtendedRegionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnRegionChanged()
        {
            RegionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnCursorTypeChanged()
        {
            CursorTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnCursorColorChanged()
        {
            CursorColorChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnAuxiliaryLineHorizontalMoveableChanged()
        {
            AuxiliaryLineHorizontalMoveableChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnAuxiliaryLineVerticalMoveableChanged()
        {
            AuxiliaryLineVerticalMoveableChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnCursorSizeChanged()
        {
            CursorSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnIsShowArrowCursorChanged()
        {
            IsShowArrowCursorChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnIsShowIBeamCursorChanged()
        {
            IsShowIBeamCursorChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnMouseLocationChanged()
        {
            MouseLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnIsShowAuxiliaryLineChanged()
        {
            IsShowAuxiliaryLineChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnAuxiliaryTypeChanged()
        {
            AuxiliaryTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnCurrentVisualAreaRegionChanged()
        {
            CurrentVisualAreaRegionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnIsThinLineChanged()
        {
            IsThinLineChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// IsThinLineChanged is declared after its raiser, at the end of the class, but works like
        /// the other events.
        /// </summary>
        public event EventHandler IsThinLineChanged;
    }
}
