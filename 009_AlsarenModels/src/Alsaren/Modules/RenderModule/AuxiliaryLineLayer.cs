/*
 * Keeps cursor and auxiliary-line settings for a scan image and passes them to up to two adorners
 * found on that image: an AuxiliaryLineAdorner and an ExtendedAuxiliaryLineAdorner. Setting
 * ScanImage picks up the adorners. The other setters only store values, and nothing reaches the
 * adorners until UpdateAuxiliaryLine copies every setting across. UpdateVisible and
 * HideAuxiliaryLine drive the adorners' ShowAuxiliaryLine by combining Enabled, IsVisible and, for
 * the extended adorner, state read from the active visual. SuspendShowAuxiliaryLine hands out one
 * shared, counted breaker that hides both lines; while any handle is undisposed, visibility
 * requests go to the breaker's cache instead of the adorners.
 */
using System;
using System.Linq;

using Alsaren.DataManager.Infrastructure;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Modules.RenderModule.Enums;

namespace Alsaren.Modules.RenderModule
{
    public class AuxiliaryLineLayer : CursorLayer
    {
        /// <summary>
        /// Key passed to the CursorLayer base constructor.
        /// </summary>
        public const string Id = "AuxiliaryLineLayer";
        private bool _auxiliaryLineHorizontalMoveable;
        private bool _auxiliaryLineVerticalMoveable;
        private int _cursorSize;
        private bool _isVisible;
        private bool _isShowArrowCursor;
        private bool _isShowIBeamCursor;
        private IScanImage _scanImage;
        private CursorTypeEnum _cursorType;
        private string _cursorColor;
        private DPoint _mouseLocation;
        private DVector _mouseOffsetVector;
        private DVector _auxiliaryLineOffsetVector;
        private AuxiliaryType _auxiliaryType;
        /// <summary>
        /// _auxiliaryLineAdorner and _extendedauxiliaryLineAdorner are assigned only in the
        /// ScanImage setter and stay null until an image with a matching adorner is set, so every
        /// method that touches them checks for null first.
        /// </summary>
        private AuxiliaryLineAdorner _auxiliaryLineAdorner;
        private DRect _extendedRegion;
        private DRect _region;
        private DPoint _probeOriginPoint;
        private bool _isConvexBoundary;
        private DRect _currentVisualAreaRegion;
        private IVisualArea _visualAreaMouseOver;
        private ExtendedAuxiliaryLineAdorner _extendedauxiliaryLineAdorner;
        private bool _isThinLine;

        public IScanImage ScanImage
        {
            get { return _scanImage; }
            // Setting the image does not call UpdateVisible or UpdateAuxiliaryLine, so newly found
            // adorners keep their own state until one of those runs.
            set
            {
                _scanImage = value;
                // Setting null, or an image that lacks a matching adorner, keeps the adorner
                // references taken from the earlier image rather than clearing them.
                if (value != null)
                {
                    // ExtendedAuxiliaryLineAdorner derives from AuxiliaryLineAdorner, so this
                    // first search matches whichever of the two types comes first in Adorners, and
                    // _auxiliaryLineAdorner can end up holding the extended adorner as well.
                    var auxiliaryLineAdorner =
                        ScanImage.Adorners.FirstOrDefault(x => x is AuxiliaryLineAdorner) as AuxiliaryLineAdorner;
                    if (auxiliaryLineAdorner != null)
                    {
                        _auxiliaryLineAdorner = auxiliaryLineAdorner;
                    }

                    var extendedauxiliaryLineAdorner =
                        ScanImage.Adorners.FirstOrDefault(x => x is ExtendedAuxiliaryLineAdorner) as ExtendedAuxiliaryLineAdorner;
                    if (extendedauxiliaryLineAdorner != null)
                    {
                        _extendedauxiliaryLineAdorner = extendedauxiliaryLineAdorner;
                    }
                }
            }
        }

        /// <summary>
        /// Like most settings here, CursorType reaches the adorners only when UpdateAuxiliaryLine
        /// next runs, and the equality check in the setter has no other effect.
        /// </summary>
        public CursorTypeEnum CursorType
        {
            get
            {
                return _cursorType;
            }
            set
            {
                if (_cursorType == value) return;
                _cursorType = value;
            }
        }

        public string CursorColor
        {
            get
            {
                return _cursorColor;
            }
            set
            {
                if (_cursorColor == value) return;
                _cursorColor = value;
            }
        }
        public DPoint MouseLocation
        {
            get
            {
                return _mouseLocation;
            }
            set
            {
                if (_mouseLocation == value)
                {
                    return;
                }
                _mouseLocation = value;
            }
        }

        public DVector MouseOffsetVector
        {
            get
            {
                return _mouseOffsetVector;
            }
            set
            {
                if (_mouseOffsetVector == value)
                {
                    return;
                }
                // Setting MouseOffsetVector also overwrites AuxiliaryLineOffsetVector with the
                // same vector, so a separate line offset must be set after it. An equal value
                // returns early and leaves the line offset as it was.
                _mouseOffsetVector = value;
                _auxiliaryLineOffsetVector = _mouseOffsetVector;
            }
        }

        /// <summary>
        /// Neither offset vector is pushed by UpdateAuxiliaryLine; they are only read back through
        /// these properties.
        /// </summary>
        public DVector AuxiliaryLineOffsetVector
        {
            get
            {
                return _auxiliaryLineOffsetVector;
            }
            set
            {
                if (_auxiliaryLineOffsetVector == value)
                {
                    return;
                }
                _auxiliaryLineOffsetVector = value;
            }
        }

        public bool AuxiliaryLineHorizontalMoveable
        {
            get
            {
                return _auxiliaryLineHorizontalMoveable;
            }
            set
            {
                _auxiliaryLineHorizontalMoveable = value;
            }
        }

        public bool AuxiliaryLineVerticalMoveable
        {
            get
            {
                return _auxiliaryLineVerticalMoveable;
            }
            set
            {
                _auxiliaryLineVerticalMoveable = value;
            }
        }

        public int CursorSize
        {
            get
            {
                return _cursorSize;
            }
            set
            {
                _cursorSize = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (_isVisible == value)
                {
                    return;
                }
                // Unlike the other settings, a changed IsVisible is applied at once through
                // UpdateVisible, while assigning the same value does nothing.
                _isVisible = value;
                UpdateVisible();
            }
        }

        public bool IsShowArrowCursor
        {
            get
            {
                return _isShowArrowCursor;
            }
            set
            {
                if (_isShowArrowCursor == value)
                {
                    return;
                }
                _isShowArrowCursor = value;
            }
        }

        public bool IsShowIBeamCursor
        {
            get
            {
                return _isShowIBeamCursor;
            }
            set
            {
                if (_isShowIBeamCursor == value)
                {
                    return;
                }
                _isShowIBeamCursor = value;
            }
        }

        public bool IsThinLine
        {
            get
            {
                return _isThinLine;
            }
            set
            {
                if (_isThinLine == value)
                {
                    return;
                }
                _isThinLine = value;
            }
        }
        public AuxiliaryType AuxiliaryType
        {
            get
            {
                return _auxiliaryType;
            }
            set
            {
                _auxiliaryType = value;
            }
        }
        public DRect ExtendedRegion
        {
            get
            {
                return _extendedRegion;
            }
            set
            {
                _extendedRegion = value;
            }
        }

        public DRect Region
        {
            get
            {
                return _region;
            }
            set
            {
                _region = value;
            }
        }

        public DRect CurrentVisualAreaRegion
        {
            get
            {
                return _currentVisualAreaRegion;
            }
            set
            {
                _currentVisualAreaRegion = value;
            }
        }

        public IVisualArea VisualAreaMouseOver
        {
            get
            {
                return _visualAreaMouseOver;
            }
            set
            {
                _visualAreaMouseOver = value;
            }
        }

        /// <summary>
        /// True only when both coordinates lie strictly between 0.005 and 0.995. For example, (0.5,
        /// 0.5) gives true, while (0.5, 0.003) and (0.995, 0.5) both give false.
        /// </summary>
        public bool IsMouseInScanImage
        {
            get
            {
                return MouseLocation.X > 0.005 && MouseLocation.X < 0.995 &&
                       MouseLocation.Y > 0.005 && MouseLocation.Y < 0.995;
            }
        }

        public AuxiliaryLineLayer()
            : base(AuxiliaryLineLayer.Id, true)
        {
        }

        /// <summary>
        /// Visibility is re-evaluated here because both adorners' ShowAuxiliaryLine depends on
        /// Enabled.
        /// </summary>
        protected override void OnEnableChanged()
        {
            base.OnEnableChanged();
            UpdateVisible();
        }

        public void UpdateVisible()
        {
            // While a suspension is active, the computed state is only cached in the breaker, and
            // the adorners stay hidden. The breaker writes the cached state back when its last
            // handle is disposed.
            if (this._breaker != null && this._breaker.Counter > 0)
            {
                this._breaker.CachedAuxiliaryLineVisible(this.Enabled && this.IsVisible);
                return;
            }

            if (this._auxiliaryLineAdorner != null)
            {
                this._auxiliaryLineAdorner.ShowAuxiliaryLine = this.Enabled && this.IsVisible;
            }

            // The extended adorner follows Enabled && IsVisible only if the active visual's tissue
            // is an ICBI reporting ICBI_Calibrated as true, or the active mode has a true
            // Curve_Cursor_Auxiliary_Line BoolParameter; otherwise it is forced off. With no
            // ScanImage or no active visual it is left as it was.
            if (this._extendedauxiliaryLineAdorner != null && this.ScanImage != null)
            {
                IVisual activeVisual = this.ScanImage.ActiveVisual;
                if (activeVisual != null)
                {
                    bool tissue = false;
                    if (activeVisual.Tissue is ICBI)
                    {
                        tissue = activeVisual.Tissue.GetParameterValue(RecordParams.ICBI_Calibrated, false);
                    }
                    bool curAux = false;
                    if (activeVisual.ActiveMode != null)
                    {
                        // The result is cast with as, so a missing parameter, or one of another
                        // type, leaves curAux false.
                        var cursorauxiliaryline = activeVisual.ActiveMode.Parameters.TryGetItem(
                                           RecordParams.Curve_Cursor_Auxiliary_Line) as BoolParameter;
                        if (cursorauxiliaryline != null)
                        {
                            curAux = cursorauxiliaryline.Value;
                        }
                    }
                    if (tissue || curAux)
                    {
                        this._extendedauxiliaryLineAdorner.ShowAuxiliaryLine = this.Enabled && this.IsVisible;
                    }
                    else
                    {
                        this._extendedauxiliaryLineAdorner.ShowAuxiliaryLine = false;
                    }
                }
            }
        }

        public void HideAuxiliaryLine()
        {
            // Caching false during a suspension keeps the lines hidden when the suspension ends,
            // instead of restoring whatever visibility was cached earlier.
            if (_breaker != null && _breaker.Counter > 0)
            {
                _breaker.CachedAuxiliaryLineVisible(false);
                return;
            }

            if (_auxiliaryLineAdorner != null)
            {
                _auxiliaryLineAdorner.ShowAuxiliaryLine = false;
            }
            if (_extendedauxiliaryLineAdorner != null)
            {
                _extendedauxiliaryLineAdorner.ShowAuxiliaryLine = false;
            }
        }

        public void UpdateAuxiliaryLine(bool forceUpdateMouseLocation = false)
        {
            // Each adorner that is present gets the same fourteen layer values.
            if (_auxiliaryLineAdorner != null)
            {
                _auxiliaryLineAdorner.AuxiliaryLineHorizontalMoveable = AuxiliaryLineHorizontalMoveable;
                _auxiliaryLineAdorner.AuxiliaryLineVerticalMoveable = AuxiliaryLineVerticalMoveable;
                _auxiliaryLineAdorner.AuxiliaryType = AuxiliaryType;
                _auxiliaryLineAdorner.CurrentVisualAreaRegion = CurrentVisualAreaRegion;
                _auxiliaryLineAdorner.CursorSize = CursorSize;
                _auxiliaryLineAdorner.CursorType = CursorType;
                _auxiliaryLineAdorner.CursorColor = CursorColor;
                _auxiliaryLineAdorner.ExtendedRegion = ExtendedRegion;
                _auxiliaryLineAdorner.Region = Region;
                _auxiliaryLineAdorner.IsShowArrowCursor = IsShowArrowCursor;
                _auxiliaryLineAdorner.IsShowIBeamCursor = IsShowIBeamCursor;
                _auxiliaryLineAdorner.VisualAreaMouseOver = VisualAreaMouseOver;
                _auxiliaryLineAdorner.MouseLocation = MouseLocation;
                _auxiliaryLineAdorner.IsThinLine = IsThinLine;
                // The trigger is called after all values are assigned, so it sees the region,
                // cursor and location just set. Without the flag, no trigger call is made.
                if (forceUpdateMouseLocation)
                {
                    _auxiliaryLineAdorner.TriggerMouseLocationChanged();
                }
            }

            if (_extendedauxiliaryLineAdorner != null)
            {
                _extendedauxiliaryLineAdorner.AuxiliaryLineHorizontalMoveable = AuxiliaryLineHorizontalMoveable;
                _extendedauxiliaryLineAdorner.AuxiliaryLineVerticalMoveable = AuxiliaryLineVerticalMoveable;
                _extendedauxiliaryLineAdorner.AuxiliaryType = AuxiliaryType;
                _extendedauxiliaryLineAdorner.CurrentVisualAreaRegion = CurrentVisualAreaRegion;
                _extendedauxiliaryLineAdorner.CursorSize = CursorSize;
                _extendedauxiliaryLineAdorner.CursorType = CursorType;
                _extendedauxiliaryLineAdorner.CursorColor = CursorColor;
                _extendedauxiliaryLineAdorner.ExtendedRegion = ExtendedRegion;
                _extendedauxiliaryLineAdorner.Region = Region;
                _extendedauxiliaryLineAdorner.IsShowArrowCursor = IsShowArrowCursor;
                _extendedauxiliaryLineAdorner.IsShowIBeamCursor = IsShowIBeamCursor;
                _extendedauxiliaryLineAdorner.VisualAreaMouseOver = VisualAreaMouseOver;
                _extendedauxiliaryLineAdorner.MouseLocation = MouseLocation;
                _extendedauxiliaryLineAdorner.IsThinLine = IsThinLine;
                if (forceUpdateMouseLocation)
                {
                    _extendedauxiliaryLineAdorner.TriggerMouseLocationChanged();
                }
            }
        }

        #region Break Auxiliary Line Feature
        /// <summary>
        /// Null when no suspension is active; otherwise this is the single breaker shared by all
        /// nested SuspendShowAuxiliaryLine handles, and its Dispose sets it back to null when the
        /// count reaches zero.
        /// </summary>
        private AuxiliaryLineVisibleBreaker _breaker;

        /// <summary>
        /// Each call must be matched by one Dispose of the returned handle, and every handle is the
        /// same object. The first call creates the breaker, which hides the lines and sets Counter
        /// to 1. Later calls only add one, so two nested calls give 2 and the lines return only
        /// after both handles are disposed.
        /// </summary>
        public IDisposable SuspendShowAuxiliaryLine()
        {
            if (_breaker == null)
                _breaker = new AuxiliaryLineVisibleBreaker(this);
            else
                _breaker.Counter++;
            return _breaker;
        }

        private class AuxiliaryLineVisibleBreaker : IDisposable
        {
            private AuxiliaryLineLayer _owner;

            /// <summary>
            /// The constructor snapshots only the plain adorner's ShowAuxiliaryLine, and on restore
            /// that one value is written to both adorners. The extended adorner therefore comes
            /// back with the plain adorner's state, or with false when there is no plain adorner.
            /// </summary>
            private bool _auxiliaryLineVisible;

            public AuxiliaryLineVisibleBreaker(AuxiliaryLineLayer owner)
            {
                this._owner = owner;
                if (owner._auxiliaryLineAdorner != null)
                {
                    this._auxiliaryLineVisible = owner._auxiliaryLineAdorner.ShowAuxiliaryLine;
                    owner._auxiliaryLineAdorner.ShowAuxiliaryLine = false;
                }
                if (_owner._extendedauxiliaryLineAdorner != null)
                {
                    _owner._extendedauxiliaryLineAdorner.ShowAuxiliaryLine = false;
                }
                // Counter starts at 0, so a new breaker holds one handle.
                Counter++;
            }

            /// <summary>
            /// UpdateVisible and HideAuxiliaryLine call this during a suspension, so the value
            /// restored on Dispose reflects the latest request.
            /// </summary>
            internal void CachedAuxiliaryLineVisible(bool visible)
            {
                this._auxiliaryLineVisible = visible;
            }

            public int Counter { get; set; }

            public void Dispose()
            {
                Counter--;
                // At zero, the cached value is written back and both links are cut, so the next
                // SuspendShowAuxiliaryLine makes a fresh breaker. Clearing _owner also makes any
                // later Dispose on this object skip the restore.
                if (Counter == 0 && _owner != null)
                {
                    if (_owner._auxiliaryLineAdorner != null)
                    {
                        _owner._auxiliaryLineAdorner.ShowAuxiliaryLine = this._auxiliaryLineVisible;
                    }
                    if (_owner._extendedauxiliaryLineAdorner != null)
                    {
                        _owner._extendedauxiliaryLineAdorner.ShowAuxiliaryLine = this._auxiliaryLineVisible;
                    }
                    _owner._breaker = null;
                    _owner = null;
                }
            }
        }
        #endregion
    }
}
