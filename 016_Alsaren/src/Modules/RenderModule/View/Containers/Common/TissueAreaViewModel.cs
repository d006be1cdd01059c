/*
 * Drives the tissue image area of a visual view. It mirrors the view port's image outline and
 * region rectangle as geometries mapped by the coordinate matrix, and it tracks whether the
 * outline is convex and where its probe origin lies. In detail view it hides Roi, CenterLine and
 * TgcBar adorners. Cursor size and type come from system setting parameters; they are read once at
 * construction and again on each ValueChanged until Dispose detaches the handlers.
 */
namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Models.Adorners.Rois;
    using Alsaren.Models.Adorners.CenterLines;
    using Alsaren.Models.Adorners.TgcBars;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Modules.RenderModule.Enums;
    using Alsaren.Modules.RenderModule.View.Adorners;
    using Alsaren.Services.SystemServices;

    using Alsaren.Models.Base.ViewPorts;

    /// <summary> TissueAreaViewModel </summary>
    public class TissueAreaViewModel : VisualAreaViewModel
    {
        /// <summary>
        /// Setting parameters subscribed to in UploadCursorParameters, kept so that Dispose can
        /// detach the handlers.
        /// </summary>
        private ParameterBase _paramCursorSize;
        private ParameterBase _paramCursorType;

        /// <summary>
        /// Backing fields for the properties below, which hide base members of the same names with
        /// new, so code holding the base type sees the base values.
        /// </summary>
        private Geometry _imageBoundary;
        private RectangleGeometry _viewPortBoundary;
        private Point _probeOriginPoint;
        private bool _isConvexBoundary;


        #region Public Properties

        /// <summary> ImageBoundary </summary>
        public new Geometry ImageBoundary
        {
            get
            {
                return _imageBoundary;
            }

            private set
            {
                // Geometry is compared by reference, and each UpdateBoundaries pass builds new
                // objects, so every pass raises a change.
                if (_imageBoundary != value)
                {
                    _imageBoundary = value;

                    this.RaisePropertyChanged(() => this.ImageBoundary);
                }
            }
        }

        /// <summary> ViewPortBoundary </summary>
        public RectangleGeometry ViewPortBoundary
        {
            get
            {
                return _viewPortBoundary;
            }

            private set
            {
                if (_viewPortBoundary != value)
                {
                    _viewPortBoundary = value;

                    this.RaisePropertyChanged(() => this.ViewPortBoundary);
                }
            }
        }

        /// <summary> ProbeOriginPoint </summary>
        public new Point ProbeOriginPoint
        {
            get
            {
                return _probeOriginPoint;
            }

            private set
            {
                if (_probeOriginPoint != value)
                {
                    _probeOriginPoint = value;

                    this.RaisePropertyChanged(() => this.ProbeOriginPoint);
                }
            }
        }

        /// <summary>Is convex boundary</summary>
        public new bool IsConvexBoundary
        {
            get
            {
                return _isConvexBoundary;
            }

            private set
            {
                if (IsConvexBoundary != value)
                {
                    _isConvexBoundary = value;

                    this.RaisePropertyChanged(() => this.IsConvexBoundary);
                }
            }
        }

        #region

        /// <summary>
        /// Raised at the end of a successful UpdateBoundaries, after all boundary properties hold
        /// their new values.
        /// </summary>
        public event EventHandler ImageBoundaryChanged;

        protected void OnImageBoundaryChanged()
        {
            EventHandler eh = this.ImageBoundaryChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        #endregion

        #endregion

        #region Constructor

        public TissueAreaViewModel(VisualViewModel owner)
            : base(owner)
        {
            // Starting size used until OnCursorSizeChanged finds a setting value it can parse.
            CursorSize = 8;
            UploadCursorParameters();
        }

        #endregion //end of constructor

        #region

        protected override void UpdateBoundaries()
        {
            // All three checks must pass; otherwise every boundary property keeps its previous
            // value and no event is raised.
            if (VisualArea.ViewPort != null
                && VisualArea.ViewPort.ImageBoundary != null
                && VisualArea.ViewPort.CheckBoundary() == true)
            {
                IViewPort viewPort = VisualArea.ViewPort;

                // Update ImageBoundary
                ImageBoundary = viewPort.ImageBoundary.ToGeometry();
                ViewPortBoundary = new RectangleGeometry(new Rect(viewPort.Region.Left, viewPort.Region.Top, viewPort.Region.Width, viewPort.Region.Height));

                // The transforms are set after assignment, so the property change notifications
                // fire before these objects carry their mapping.
                ImageBoundary.Transform = new MatrixTransform(Coordinate.ConvertMatrix);
                ViewPortBoundary.Transform = new MatrixTransform(Coordinate.ConvertMatrix);

                // Update IsConvexBoundary
                IsConvexBoundary = viewPort.ImageBoundary as ConvexBoundary != null ? true : false;
                // For a non-convex outline ProbeOriginPoint is not reset and keeps the last convex
                // vertex.
                if (IsConvexBoundary == true)
                {
                    // Update ProbeOriginPoint
                    ProbeOriginPoint = ((ConvexBoundary)viewPort.ImageBoundary).Vertex;
                }

                OnImageBoundaryChanged();
            }
        }

        /// <summary>
        /// Refresh reruns OnViewSourceFilter over every item, so a switch into or out of detail
        /// view shows or hides adorners at once.
        /// </summary>
        protected override void OnVisualAreaViewModeChanged(object sender, EventArgs e)
        {
            CollectionView.Refresh();
        }

        protected override void OnViewSourceFilter(object sender, FilterEventArgs e)
        {
            if (VisualArea != null && VisualArea.DetailView == true)
            {
                base.OnViewSourceFilter(sender, e);
                if (e.Accepted == true)
                {
                    IAdornerViewModel vm = e.Item as IAdornerViewModel;
                    if (vm != null)
                    {
                        // In detail view, an item the base filter accepted is dropped when its
                        // adorner is a Roi, CenterLine or TgcBar; items that are not
                        // IAdornerViewModel pass unchanged.
                        e.Accepted = !(vm.Adorner is Roi)
                            && !(vm.Adorner is CenterLine)
                            && !(vm.Adorner is TgcBar);
                    }
                }
            }
            else
            {
                base.OnViewSourceFilter(sender, e);
            }
        }

        /// <summary>Dispose</summary>
        public override void Dispose()
        {
            // Detaching the handlers stops the shared setting parameters from holding this view
            // model alive or calling into it.
            base.Dispose();
            if (_paramCursorSize != null)
            {
                _paramCursorSize.ValueChanged -= OnCursorSizeChanged;
                _paramCursorSize = null;
            }

            if (_paramCursorType != null)
            {
                _paramCursorType.ValueChanged -= OnCursorTypeChanged;
                _paramCursorType = null;
            }
        }

        #endregion

        #region

        ///<summary> UploadCursorParameters </summary>
        private void UploadCursorParameters()
        {
            // When a parameter is not found, no handler is attached and the matching cursor
            // property keeps its current value.
            ISystemSettingManager systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _paramCursorSize = systemSetting.Parameters.GetItem("CursorSize");
            if (_paramCursorSize != null)
            {
                _paramCursorSize.ValueChanged += OnCursorSizeChanged;
            }

            _paramCursorType = systemSetting.Parameters.GetItem("CursorType");
            if (_paramCursorType != null)
            {
                _paramCursorType.ValueChanged += OnCursorTypeChanged;
            }

            // Calling the handlers directly applies the current settings without waiting for a
            // change.
            this.OnCursorSizeChanged(null, null);
            this.OnCursorTypeChanged(null, null);
        }

        ///<summary> OnCursorSizeChanged </summary>
        private void OnCursorSizeChanged(object sender, EventArgs eventArgs)
        {
            if (_paramCursorSize != null)
            {
                string size = _paramCursorSize.GetAsString();

                // With Index -1 the parameter's default value is used instead, and for an EnumMeta
                // the parameter's Index is set to that value's position in the meta.
                if (_paramCursorSize.Index == -1)
                {
                    size = _paramCursorSize.Default.DefaultValue.ToString();
                    EnumMeta meta = _paramCursorSize.Meta as EnumMeta;
                    if (meta != null)
                    {
                        _paramCursorSize.Index = meta.IndexOf(size);
                    }
                }

                // Only the text after the first x is parsed and halved: "24x24" gives 12, and
                // "15x15" gives 7 by integer division. Without an x nothing changes, and
                // non-numeric text after the x makes int.Parse throw.
                int index = size.IndexOf("x");
                if (index != -1)
                {
                    int cursorSize = int.Parse(size.Substring(index + 1)) / 2;
                    if (CursorSize != cursorSize)
                    {
                        CursorSize = cursorSize;
                    }
                }
            }
        }

        ///<summary> OnCursorTypeChanged </summary>
        private void OnCursorTypeChanged(object sender, EventArgs eventArgs)
        {
            if (_paramCursorType != null)
            {
                // Enum.Parse is case-sensitive here and throws if the setting string is not an
                // IconEnum name.
                IconEnum cursorType = (IconEnum)Enum.Parse(typeof(IconEnum), _paramCursorType.GetAsString());

                if (CursorType != cursorType)
                {
                    CursorType = cursorType;
                }
            }
        }

        protected override void OnMouseEnterCommandExecute(object e)
        {
            // AuxiliaryType is cleared before the base handler runs, so the base sees None.
            AuxiliaryType = AuxiliaryType.None;
            base.OnMouseEnterCommandExecute(e);
        }

        #endregion
    }
}
