using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.Enums;
using Alsaren.Modules.RenderModule.View.Adorners;

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    /// <summary>
    /// View model base class for <see cref="IVisualArea"/>.
    /// </summary>
    public partial class VisualAreaViewModel : ViewModel, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The internal field to hold the point information conversion.
        /// </summary>
        private CoordinateTransform _coordinate;

		/// <summary>
		/// The internal field to hold the auxiliary type.
		/// </summary>
		private AuxiliaryType _auxiliaryType;

        /// <summary>
        /// The internal backing field to hold whether it is hit test visible.
        /// </summary>
        private bool _isHitTestVisible;

        /// <summary>
        /// The internal backing field to hold the extended region of this view.
        /// </summary>
        private Rect _extendedRegion;

        /// <summary>
        /// The internal backing field to hold the region of this view.
        /// </summary>
        private Rect _region;

        /// <summary>
        /// The internal backing field to hold the name of mode.
        /// </summary>
        private string _modeName;

        /// <summary>
        /// Holds render service instance.
        /// </summary>
        private readonly IRenderService _renderService;

        /// <summary>
        /// The internal backing field to hold the layer to show mouse location.
        /// </summary>
        protected readonly AuxiliaryLineLayer AuxiliaryLineLayer;

        /// <summary>
        /// The underlying backing field to hold 3D mode information.
        /// </summary>
        private IThreeD _threeD;

        /// <summary>
        /// The internal backing field to hold the view source.
        /// </summary>
        private readonly CollectionViewSource _collectionViewSource;

        /// <summary>
        /// The internal backing field to hold the scan image on which this visual area is.
        /// </summary>
        private readonly IScanImage _scanImage;

        /// <summary>
        /// The internal backing field to hold the size of cursor.
        /// </summary>
        private int _cursorSize;

		/// <summary>
		/// The internal backing field to hold the type of cursor.
		/// </summary>
		private IconEnum _cursorType;

		/// <summary>
		/// The internal backing field to hold the location of mouse on the scan image.
		/// </summary>
		private Point _mouseLocationOnScanImage;

        /// <summary>
        /// The internal field to hold the visual area the mouse is on, null if not on any visual area.
        /// </summary>
        private IVisualArea _visualAreaMouseOn;

        /// <summary>
        /// The internal field to hold the region of the underlying visual area.
        /// </summary>
        private Rect _currentVisualAreaRegion;

        /// <summary>
        /// For debug print
        /// </summary>
        private static bool _debugMouseDown = ModuleHelper.GetEnvVar("DebugVisualArea", false); 

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the VisualViewModel who owns this visual area.
        /// </summary>
        protected VisualViewModel Owner { get; private set; }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs whenever the value of <see cref="VisualArea"/> is about to change.
        /// </summary>
        public event EventHandler<NotifyEventArgs<IVisualArea>> VisualAreaChanging;

        /// <summary>
        /// Occurs whenever the value of <see cref="ShowAuxiliaryLineChanged"/> is changed.
        /// </summary>
        public event EventHandler ShowAuxiliaryLineChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the view source of the intrinsic adorner collection.
        /// </summary>
        public ICollectionView CollectionView { get { return _collectionViewSource.View; } }

        /// <summary>
        /// Gets the converter from physical to logical.
        /// </summary>
        public CoordinateTransform Coordinate { get { return _coordinate; } }

        /// <summary>
        /// Gets the view models of adorners.
        /// </summary>
        public IEnumerable<IAdornerViewModel> Adorners
        {
            get { return _adorners; }
        }

        /// <summary>
        /// Gets the visual area the underlying view model shows.
        /// </summary>
        public IVisualArea VisualArea { get; private set; }

        /// <summary>
        /// Gets the size of cursor.
        /// </summary>
        public int CursorSize
        {
            get { return _cursorSize; }
            protected set
            {
                if (_cursorSize != value)
                    _cursorSize = value;
            }
        }

        /// <summary>
        /// Gets the type of cursor.
        /// </summary>
        public IconEnum CursorType
        {
            get { return _cursorType; }
            protected set
            {
                if (_cursorType != value)
                    _cursorType = value;
            }
        }

		/// <summary>
		/// Gets or sets the location of mouse on the scan image.
		/// </summary>
		public Point MouseLocationOnScanImage
		{
			get { return _mouseLocationOnScanImage; }
			set
			{
				if (_mouseLocationOnScanImage != value)
				{
					_mouseLocationOnScanImage = value;
					RaisePropertyChanged(() => MouseLocationOnScanImage);
				}
			}
		}

        /// <summary>
        /// Gets or sets the mouse location.
        /// </summary>
        /// <value>
        /// The mouse location.
        /// </value>
        public Point MouseLocation { get; protected set; }
        
        /// <summary>
		/// Gets or sets the type of auxiliary.
		/// </summary>
		public AuxiliaryType AuxiliaryType
		{
			get
			{
				return _auxiliaryType;
			}
			set
			{
				if (_auxiliaryType != value)
					_auxiliaryType = value;
			}
		}

        /// <summary>
        /// Gets the extended region.
        /// </summary>
        public Rect ExtendedRegion
        {
            get { return _extendedRegion; }
            private set
            {
                if (_extendedRegion != value)
                {
                    _extendedRegion = value;
                    RaisePropertyChanged(() => ExtendedRegion);
                }
            }
        }



        /// <summary>
        /// Gets the visible region of the underlying visual area on logic coordinate.
        /// </summary>
        public Rect Region
        {
            get { return _region; }
            private set
            {
                if (_region != value)
                {
                    _region = value;
                    RaisePropertyChanged(() => Region);
                }
            }
        }

        /// <summary>
        /// Gets or sets the region of the underlying visual area on the scan image.
        /// </summary>
        public Rect CurrentVisualAreaRegion
        {
            get { return _currentVisualAreaRegion; }
            set
            {
                if (_currentVisualAreaRegion != value)
                {
                    _currentVisualAreaRegion = value;
                }
            }
        }

        /// <summary>
        /// Gets the visual area the mouse is on, null if not on any visual area.
        /// </summary>
        public IVisualArea VisualAreaMouseOn
        {
            get { return _visualAreaMouseOn; }
            set
            {
                if (_visualAreaMouseOn != value)
                {
                    _visualAreaMouseOn = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the content is hit test visible.
        /// </summary>
        public bool IsHitTestVisible
        {
            get { return _isHitTestVisible; }
            set
            {
                _isHitTestVisible = value;
                RaisePropertyChanged(() => IsHitTestVisible);
            }
        }

        /// <summary>
        /// Gets the name of mode.
        /// </summary>
        public string ModeName
        {
            get { return _modeName; }
            private set
            {
                if (_modeName != value)
                {
                    _modeName = value;
                    RaisePropertyChanged(() => ModeName);
                }
            }
        }

        /// <summary>
        /// Gets or Sets whether the manipulation on the visual area is enable.
        /// <see langword="true"/> if the manipulation on the visual area is enable, otherwise; <see langword="false"/>.
        /// </summary>
        public bool IsManipulationEnable
        {
            get
            {
                return _isManipulationEnable;
            }
            set
            {
                _isManipulationEnable = value;
                this.RaisePropertyChanged(() => IsManipulationEnable);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the underlying visual area has adorner which implements <see cref="IDopplerTraceGeometry"/>.
        /// Return <see langword="true"/> if the underlying visual area contains a adorner which implements <see cref="IDopplerTraceGeometry"/>, otherwise; <see langword="false"/>.
        /// </summary>
        public bool HasSemiAutoTrace
        {
            get
            {
                return VisualArea != null && VisualArea.Adorners.Any(x => x is IDopplerTraceGeometry);
            }
        }

        #endregion

        #region Internal Fields

        /// <summary>
        /// The custom data format of the adorners dragged onto the visual area.
        /// </summary>
        private readonly DataFormat _format = DataFormats.GetDataFormat("DragDropAdorners");

        /// <summary>
        /// The underlying backing field to hold the outside adorners.
        /// </summary>
        private readonly ObservableCollection<IAdornerViewModel> _adorners = new ObservableCollection<IAdornerViewModel>();

        /// <summary>
        /// The underlying backing field to hold the intrinsic adorners.
        /// </summary>
        private readonly ObservableCollection<IAdornerViewModel> _intrinsicAdorners = new ObservableCollection<IAdornerViewModel>();

        /// <summary>
        /// The underlying backing field to hold whether the manipulation on the visual area is enable.
        /// <see langword="true"/> if the manipulation on the visual area is enable, otherwise; <see langword="false"/>.
        /// </summary>
        private bool _isManipulationEnable = true;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VisualAreaViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owner <see cref="VisualViewModel"/> of this visual area.</param>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> is <see langword="null"/>.</exception>
        protected VisualAreaViewModel(VisualViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner", string.Format("Owner VisualViewModel is null."));
            }

            this.Owner = owner;
            this._isHitTestVisible = true;
            _collectionViewSource = new CollectionViewSource { Source = _intrinsicAdorners };
            _collectionViewSource.Filter += OnViewSourceFilter;

            MouseEnterCommand = new Command("MouseEnter", OnMouseEnterCommandExecute) { Description = "MouseEnter" };
            MouseLeaveCommand = new Command("MouseLeave", OnMouseLeaveCommandExecute) { Description = "MouseLeave" };
            MouseDownCommand = new Command("MouseDown", OnMouseDownCommandExecute) { Description = "MouseDown" };
            MouseMoveCommand = new Command("MouseMove", OnMouseMoveCommandExecute) { Description = "MouseMove" };
            MouseUpCommand = new Command("MouseUp", OnMouseUpCommandExecute) { Description = "MouseUp" };
            PreviewMouseDownCommand = new Command("PreviewMouseDown", OnPreviewMouseDownCommandExecute) { Description = "PreviewMouseDown" };
            DropCommand = new Command("Drop", OnDropCommandExecute) { Description = "Drop" };
            PreviewTouchUpCommand = new Command("PreviewTouchUp", OnPreviewTouchUpCommandExecute) { Description = "PreviewTouchUp" };
            TapCommand = new Command("Tap", OnTapCommandExecute) { Description = "Tap" };
            TouchMoveCommand = new Command("TouchMove", OnTouchMoveCommandExecute) { Description = "TouchMove" };
            HoldGestureCommand = new Command("HoldGesture", OnHoldGestureCommandExecute) { Description = "HoldGesture" };
            PreviewTouchDownCommand = new Command("PreviewTouchDown", OnPreviewTouchDownCommandExecute) { Description = "PreviewTouchDown" };
            TouchLeaveCommand = new Command("TouchLeave", OnTouchLeaveCommandExecute) { Description = "TouchLeave" };
            // (-1, -1) marks that no pointer position has been recorded yet.
            MouseLocation = new Point(-1, -1);
            var probe = ServiceManager.Instance.GetService<IProbeManager>();
            _scanImage = probe.ScanImage;
            _renderService = ServiceManager.Instance.GetService<IRenderService>();
            AuxiliaryLineLayer = _renderService.AuxiliaryLineLayer;

            // Only one AuxiliaryLineAdorner is added to the shared scan image, however many view
            // models are created.
            if(_scanImage != null && 
                !_scanImage.Adorners.Exists(x=>x is AuxiliaryLineAdorner))
            {
                 _scanImage.Adorners.Add(new AuxiliaryLineAdorner
                    {
                        CursorSize = 8,
                        AuxiliaryLineVerticalMoveable = true,
                        AuxiliaryLineHorizontalMoveable = true
                    });
            }

            AuxiliaryLineLayer.ScanImage = _scanImage;
        }

        #endregion

        #region IDisposable Methods

        /// <summary>
        /// Called when this object needs to remove referenced objects.
        /// </summary>
        public virtual void Dispose()
        {
            // Passing null unhooks all area and comment manager events and deactivates the adorner
            // view models.
            UpdateVisualArea(null);
        }

        #endregion

        #region Event Handling Methods

        /// <summary>
        /// Called when the value of <see cref="ShowAuxiliaryLineChanged"/> is changed.
        /// </summary>
        protected virtual void OnShowAuxiliaryLineChanged()
        {
            ShowAuxiliaryLineChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when this instance prepares filtering.
        /// </summary>
        /// <param name="sender">The object from which the event comes.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnViewSourceFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;
        }

        #endregion

        /// <summary>
        /// Called when the value of <see cref="VisualArea"/> is going to be changed.
        /// </summary>
        /// <param name="newArea">The new area.</param>
        public void OnVisualAreaChanging(IVisualArea newArea)
        {
            VisualAreaChanging?.Invoke(this, new NotifyEventArgs<IVisualArea>(newArea));
        }

        /// <summary>
        /// Called when the value of <see cref="VisualArea"/> is changed.
        /// </summary>
        /// <param name="area">The area.</param>
        internal void UpdateVisualArea(IVisualArea area)
        {
            // The rest of the work below runs only when the area actually changes. The mode,
            // region, crossing ray and enabled state are refreshed on every call, including a
            // repeated call with the same area.
            if (VisualArea != area)
            {
                // Adorner view models are deactivated before they are cleared, so none stay active
                // for the old area.
                foreach (var viewModel in _adorners)
                {
                    viewModel.IsActive = false;
                }

                foreach (var viewModel in _intrinsicAdorners)
                {
                    viewModel.IsActive = false;
                }

                _adorners.Clear();
                _intrinsicAdorners.Clear();

                // Handlers are detached from the old area before the swap, so events from it no
                // longer reach this view model.
                if (VisualArea != null)
                {
                    VisualArea.AdornerCollectionChanged -= OnAdornerCollectionChanged;
                    VisualArea.AccessoryCollectionChanged -= OnIntrinsicAdornerCollectionChanged;
                    VisualArea.IsVisibleChanged -= OnVisualAreaVisibleChanged;
                    VisualArea.ViewPort.Updated -= OnViewPortChanged;
                    VisualArea.ModeChanged -= OnModeChanged;
                    VisualArea.ViewModeChanged -= OnVisualAreaViewModeChanged;

                    var commentManager = ServiceManager.Instance.GetService<Modules.CommentModule.ICommentManager>();
                    commentManager.CommentWindowOpenedChanged -= commentManager_CommentWindowOpenedChanged;
                }

                // VisualAreaChanging fires while VisualArea still holds the old value, and the new
                // area travels in the event args.
                OnVisualAreaChanging(area);
                VisualArea = area;
                RaisePropertyChanged(() => VisualArea);

                if (VisualArea != null)
                {
                    VisualArea.AdornerCollectionChanged += OnAdornerCollectionChanged;
                    // The current adorners and accessories are replayed as additions, which fills
                    // the view model collections for the new area.
                    OnAdornerCollectionChanged(VisualArea, new CollectionChangedArgs<IAdorner>(new IAdorner[0], VisualArea.Adorners));

                    VisualArea.AccessoryCollectionChanged += OnIntrinsicAdornerCollectionChanged;
                    OnIntrinsicAdornerCollectionChanged(VisualArea, new CollectionChangedArgs<IAdorner>(new IAdorner[0], VisualArea.Accessories.ToList()));

                    VisualArea.IsVisibleChanged += OnVisualAreaVisibleChanged;
                    VisualArea.ViewPort.Updated += OnViewPortChanged;
                    VisualArea.ModeChanged += OnModeChanged;
                    VisualArea.ViewModeChanged += OnVisualAreaViewModeChanged;

                    var commentManager = ServiceManager.Instance.GetService<Modules.CommentModule.ICommentManager>();
                    commentManager.CommentWindowOpenedChanged += commentManager_CommentWindowOpenedChanged;

                    // The view-mode hook is invoked directly, so derived classes see the initial
                    // mode of the new area.
                    OnVisualAreaViewModeChanged(null, null);
                }
            }

            // OnModeChanged also handles the null area by dropping the IThreeD subscription.
            OnModeChanged(null, null);

            UpdateRegion();
            UpdateProbeOriginCrossRay();
            OnIsEnabledChanged();
            RaisePropertyChanged(() => HasSemiAutoTrace);
        }

        private void commentManager_CommentWindowOpenedChanged(object sender, EventArgs e)
        {
            var comment = ServiceManager.Instance.GetService<Modules.CommentModule.ICommentManager>();
            if (comment != null)
            {
                // Manipulation stays disabled while the comment window is open.
                IsManipulationEnable = !comment.IsCommentWindowOpened;
            }
        }

        /// <summary>
        /// Called when the mode of visual area changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnVisualAreaViewModeChanged(object sender, EventArgs e)
        {
        }

        private void OnModeChanged(object sender, EventArgs e)
        {
            // The handler is detached from the previous mode before re-subscribing, so it is never
            // attached twice.
            if (_threeD != null)
            {
                _threeD.FourDStateChanged -= OnThreeDFourDStateChanged;
            }

            if (VisualArea != null)
            {
                _threeD = VisualArea.Mode as IThreeD;
                if (_threeD != null)
                {
                    _threeD.FourDStateChanged += OnThreeDFourDStateChanged;
                }
            }
            else
            {
                _threeD = null;
            }

            OnThreeDFourDStateChanged(_threeD, EventArgs.Empty);

            ModeName = GetModeName();
        }

        private void OnThreeDFourDStateChanged(object sender, EventArgs eventArgs)
        {
            // Hit testing is turned off once the 3D coordinate is ready, but only for the owner's
            // primary tissue area.
            if (Owner.Visual != null && Owner.Visual.PrimaryTissueArea == VisualArea && _threeD != null)
            {
                IsHitTestVisible = !_threeD.CoordinateReady;
            }

            // The filter is re-run because intrinsic adorner visibility may depend on the 3D state
            // in derived filters.
            CollectionView.Refresh();
        }

        protected virtual string GetModeName()
        {
            var result = string.Empty;
            if (IsEnabled)
            {
                if (VisualArea != null)
                {
                    result = VisualArea.Mode.GetType().Name;
                }
            }

            return result;
        }

        protected override bool GeIsEnabled()
        {
            return VisualArea != null && VisualArea.IsVisible;
        }

        protected override void OnIsEnabledChanged()
        {
            base.OnIsEnabledChanged();
            IsVisible = IsEnabled;
        }

        /// <summary>
        /// Updates the probe origin cross ray.
        /// </summary>
        protected virtual void UpdateProbeOriginCrossRay()
        {
        }

        /// <summary>
        /// Updates the boundaries.
        /// </summary>
        protected virtual void UpdateBoundaries()
        {
        }

        #region Private Methods

        private void OnViewPortChanged(object sender, EventArgs e)
        {
            UpdateRegion();
        }

        private void OnVisualAreaVisibleChanged(object sender, EventArgs e)
        {
            UpdateRegion();
            UpdateProbeOriginCrossRay();
            OnIsEnabledChanged();
        }

        internal void UpdateRegion()
        {
            // IsEnabled requires a visible, non-null VisualArea, which guards the dereferences
            // below.
            if (IsEnabled)
            {
                var width = Owner.Region.Width;
                var height = Owner.Region.Height;
                var viewPortBoundary = VisualArea.ViewPort.Normalization.Region;
                var extendedBoundary = VisualArea.ViewPort.Normalization.ExtendedRegion;
                // Normalized viewport rectangles (0..1) are scaled by the owner's pixel size. For
                // example, a normalized X of 0.25 with an owner width of 800 gives 200.
                var visualRectRegion = new Rect(viewPortBoundary.X * width, viewPortBoundary.Y * height, viewPortBoundary.Width * width, viewPortBoundary.Height * height);
                var extenedRegion = new Rect(extendedBoundary.X * width, extendedBoundary.Y * height, extendedBoundary.Width * width, extendedBoundary.Height * height);

                // Region is stored relative to the extended region's top-left, not the owner's
                // origin. For example, a visual X of 200 with an extended X of 150 gives a Region
                // X of 50, while the width and height are kept as they are.
                Region = new Rect(visualRectRegion.X - extenedRegion.X,
                                   visualRectRegion.Y - extenedRegion.Y,
                                   visualRectRegion.Width,
                                   visualRectRegion.Height);
                ExtendedRegion = extenedRegion;
                Logger.WriteLineVerbose("Morgan: ExtendedRegion:{0}", ExtendedRegion);
                UpdateCoordinate();
                UpdateBoundaries();
            }
        }

        private void UpdateCoordinate()
        {
            if (_coordinate == null)
            {
                _coordinate = new CoordinateTransform();
            }

            var viewPort = VisualArea.ViewPort;

            // Convert logic coordinate to normalized coordinate.
            var matric = new Matrix(); matric.Scale(1 / ExtendedRegion.Width, 1 / ExtendedRegion.Height);
            matric.Append(viewPort.Normalization.GetExtendedRegionToRegionConvertMatrix());
            matric.Append(viewPort.GetConvertMatrix());

            var convertMatrix = matric;
            // A singular matrix is left un-inverted, so in that case ConvertMatrix equals
            // ReverseMatrix rather than being its inverse.
            if (convertMatrix.HasInverse)
            {
                convertMatrix.Invert();
            }

            _coordinate.ConvertMatrix = convertMatrix;
            _coordinate.ReverseMatrix = matric;

            // VisualArea has already been dereferenced above, so the Unknown branch is not reached
            // from this method's callers.
            _coordinate.XUnit = VisualArea != null
                                    ? viewPort.XUnit
                                    : Unit.None;
            _coordinate.YUnit = VisualArea != null
                                    ? viewPort.YUnit
                                    : Unit.None;
            RaisePropertyChanged(() => Coordinate);
        }

        private void OnAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                var viewModel = _adorners.FirstOrDefault(x => x.Adorner == removedItem);
                if (viewModel != null)
                {
                    viewModel.IsActive = false;
                }

                // Remove(null) is a no-op when no view model matches.
                _adorners.Remove(viewModel);
            }

            foreach (var addedItem in e.AddedItems)
            {
                // An adorner that is re-added replaces its old view model instead of getting a
                // duplicate.
                var oldViewModel = _adorners.FirstOrDefault(x => x.Adorner == addedItem);
                if (oldViewModel != null)
                {
                    oldViewModel.IsActive = false;
                }
                _adorners.Remove(oldViewModel);


                var viewModel = _renderService.AdornerFactory.CreateVisualAreaAdornerViewModel(addedItem, Owner.Visual, VisualArea.ViewPort) as IAdornerViewModel;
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

            RaisePropertyChanged(() => HasSemiAutoTrace);
        }

        private void OnIntrinsicAdornerCollectionChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            foreach (var removedItem in e.RemovedItems)
            {
                if (removedItem != null)
                {
                    var viewModel = _intrinsicAdorners.FirstOrDefault(x => x.Adorner == removedItem);
                    if (viewModel != null)
                    {
                        viewModel.IsActive = false;
                    }

                    _intrinsicAdorners.Remove(viewModel);
                }
            }

            foreach (var addedItem in e.AddedItems)
            {
                if (addedItem != null)
                {
                    var viewModel = _renderService.AdornerFactory.CreateVisualAreaAdornerViewModel(addedItem, Owner.Visual, VisualArea.ViewPort) as IAdornerViewModel;
                    if (viewModel == null)
                    {
                        Logger.WriteLineError("Failed create view model for adoner:{0}", addedItem.GetType());
                    }
                    else if (viewModel == DummyAdornerViewModel.Instance)
                    {
                        Logger.WriteLineInfo("Adorner:{0} is ignored on UI.", addedItem.GetType());
                    }
                    else
                    {
                        viewModel.IsActive = true;
                        _intrinsicAdorners.Add(viewModel);
                    }
                }
            }
        }

        private PointInfo CreatePointInfo(Point logicPoint, Point phyPoint, PointAction pointAction, object originalSource = null, object dragItem = null)
        {
            return new PointInfo(VisualArea, pointAction, Mouse.LeftButton == MouseButtonState.Pressed,
                logicPoint, phyPoint,
                GetAreaBound(), Coordinate.XUnit, Coordinate.YUnit, originalSource, dragItem);
        }

        private Rect TransalteRect(FrameworkElement frameworkElement)
        {
            var visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(frameworkElement);
            var scanImageControlBase = Utility.GetParentObject<ScanImageControlBase>(frameworkElement);

            if (visualAreaControlBase != null && scanImageControlBase != null)
            {
                var test = visualAreaControlBase.TranslatePoint(Region.TopLeft, scanImageControlBase);
                var test2 = visualAreaControlBase.TranslatePoint(Region.BottomRight, scanImageControlBase);
                // The rect spans the two corners, normalized to the scan image. For example, corners
                // (100, 50) and (300, 250) on a 400x500 control give Rect(0.25, 0.1, 0.5, 0.4).
                var visualAreaRectOnScanImage = new Rect(new Point(test.X / scanImageControlBase.ActualWidth, test.Y / scanImageControlBase.ActualHeight), new Point(test2.X / scanImageControlBase.ActualWidth, test2.Y / scanImageControlBase.ActualHeight));
                return visualAreaRectOnScanImage;
            }

            // Rect.Empty is returned when either ancestor control is not found, for example when
            // the element is not hosted inside a scan image.
            return Rect.Empty;
        }

        /// <summary>
        /// Try to parse the point information from event
        /// </summary>
        /// <param name="e"></param>
        /// <param name="mousePoint"></param>
        /// <returns>parse success</returns>
        protected virtual bool ParseMousePoint(object e, ref Point mousePoint)
        {
            try
            {
                var args = e as MouseEventArgs;

                if (args != null)
                {
                    VisualAreaControlBase visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(args.Source as FrameworkElement);
                    MouseLocation = args.GetPosition(visualAreaControlBase);
                    // ReverseMatrix turns the control-pixel location into logical image
                    // coordinates. Every input branch below relies on UpdateCoordinate having run
                    // first; when Coordinate is still null, the exception is caught and the method
                    // returns false.
                    mousePoint = Coordinate.ReverseMatrix.Transform(MouseLocation);
                    var scanImageControlBase = Utility.GetParentObject<ScanImageControlBase>(args.Source as FrameworkElement);
                    var mousePointOnScanImage = args.GetPosition(scanImageControlBase);
                    // The scan-image location is stored as a fraction of the scan image control's
                    // size. For example, (300, 150) on a 600x300 control gives (0.5, 0.5). Only
                    // mouse input updates this value and the auxiliary line; drag, touch and
                    // gesture input do not.
                    MouseLocationOnScanImage = new Point(mousePointOnScanImage.X / scanImageControlBase.ActualWidth, mousePointOnScanImage.Y/scanImageControlBase.ActualHeight);
                    var visualAreaRectOnScanImage = TransalteRect(args.Source as FrameworkElement);
                    CurrentVisualAreaRegion = visualAreaRectOnScanImage;
                    UpdateAuxiliaryLine();
                    return true;
                }

                var dragArgs = e as DragEventArgs;
                if (dragArgs != null)
                {
                    VisualAreaControlBase visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(dragArgs.Source as FrameworkElement);
                    // For a drop, only the logical point is produced. MouseLocation is left at its
                    // previous value, and the caller passes that value on as the physical point.
                    mousePoint = Coordinate.ReverseMatrix.Transform(dragArgs.GetPosition(visualAreaControlBase));
                    return true;
                }

                var touchArgs = e as TouchEventArgs;
                if (touchArgs != null)
                {
                    VisualAreaControlBase visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(touchArgs.Source as FrameworkElement);
                    MouseLocation = touchArgs.GetTouchPoint(visualAreaControlBase).Position;
                    mousePoint = Coordinate.ReverseMatrix.Transform(touchArgs.GetTouchPoint(visualAreaControlBase).Position);
                    return true;
                }

                var gestureEventArgs = e as Alsaren.Controls.Gestures.GestureEventArgs;
                if (gestureEventArgs != null)
                {
                    VisualAreaControlBase visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(gestureEventArgs.Source as FrameworkElement);
                    MouseLocation = gestureEventArgs.TouchDevice.GetTouchPoint(visualAreaControlBase).Position;
                    mousePoint = Coordinate.ReverseMatrix.Transform(gestureEventArgs.TouchDevice.GetTouchPoint(visualAreaControlBase).Position);
                    return true;
                }

                // Any other event argument type yields no point, and callers then skip
                // SetPosition.
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ParseMousePoint {0}", ex.Message);
                return false;
            }
        }

        private Rect GetAreaBound()
        {
            var logicalExtendedLeftTop = new Point(0, 0);
            // The bound covers the whole extended region in pixels, from (0, 0) to its width and
            // height, and is mapped into logical coordinates.
            var logicalExtendedBottomRight = new Point(ExtendedRegion.Width, ExtendedRegion.Height);
            return new Rect(Coordinate.ReverseMatrix.Transform(logicalExtendedLeftTop), Coordinate.ReverseMatrix.Transform(logicalExtendedBottomRight));
        }

        private void OnDropCommandExecute(object obj)
        {
            var e = (DragEventArgs)obj;
            // The data is looked up under the custom "DragDropAdorners" format, and drags carrying
            // any other data are ignored.
            var dragItem = e.Data.GetData(_format.Name);

            if (dragItem != null)
            {
                var point = new Point();
                if (ParseMousePoint(e, ref point))
                {
                    _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.Drop, dragItem: dragItem));
                }
            }
        }

        private void OnTouchMoveCommandExecute(object obj)
        {
            var point = new Point();
            if (ParseMousePoint(obj, ref point))
            {
                _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.TouchMove, obj));
            }
        }

        private void OnPreviewTouchUpCommandExecute(object obj)
        {
            var point = new Point();
            if (ParseMousePoint(obj, ref point))
            {
                _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.PreviewTouchUp));
            }
        }

        /// <summary>
        /// Called when mouse enter the visual area.
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnMouseEnterCommandExecute(object e)
        {
            var point = new Point();
            this.VisualAreaMouseOn = VisualArea;
            if (ParseMousePoint(e, ref point))
            {
                AuxiliaryLineLayer.UpdateVisible();
                _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.MouseEnter));
            }
        }

        private void OnMouseLeaveCommandExecute(object e)
        {
            var point = new Point();
            if (ParseMousePoint(e, ref point))
            {
                // The line is hidden first, and then the layer receives the final leave position.
                AuxiliaryLineLayer.HideAuxiliaryLine();
                UpdateAuxiliaryLine();
                _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.MouseLeave));
            }
        }

        protected virtual void OnMouseMoveCommandExecute(object e)
        {
            var oldLocation = MouseLocation;
            var point = new Point();
            if (ParseMousePoint(e, ref point))
            {
                // MouseLocation is read before parsing, so an unchanged pixel position suppresses
                // the repeated auxiliary line update and SetPosition. ParseMousePoint has still
                // refreshed the scan-image fields by this point.
                if (oldLocation == MouseLocation)
                {
                    return;
                }

                UpdateAuxiliaryLine();
                _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.MouseMove));
            }
        }

        private void HandleMouseDown(object args, PointAction pointAction, Action<PointInfo> action)
        {
            var mouseButtonArgs = args as MouseButtonEventArgs;
            if (mouseButtonArgs != null)
            {
                var point = new Point();
                if (ParseMousePoint(mouseButtonArgs, ref point))
                {
                    VisualAreaControlBase visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(mouseButtonArgs.Source as FrameworkElement);
                    var pt = mouseButtonArgs.GetPosition(visualAreaControlBase);
                    Logger.WriteLineInfoIf(_debugMouseDown, "HandleMouseDown:action={2}  pixel={0}  logical={1} ", pt, point, pointAction);

                    if (mouseButtonArgs.ChangedButton == MouseButton.Left)
                    {
                        // Only left-button presses are forwarded. A second click becomes a double
                        // click only for MouseLeftDown; other actions drop it, and third or later
                        // clicks are ignored.
                        if (mouseButtonArgs.ClickCount == 1)
                        {
                            action(CreatePointInfo(point, MouseLocation, pointAction, mouseButtonArgs.OriginalSource));
                        }
                        else if (mouseButtonArgs.ClickCount == 2 && pointAction == PointAction.MouseLeftDown)
                        {
                            action(CreatePointInfo(point, MouseLocation, PointAction.MouseDoubleClick, mouseButtonArgs.OriginalSource));
                        }
                    }
                }
            }

            // These are separate checks, not else-if. Each one tests a different argument type, so
            // at most one of them matches a given event.
            var touchArgs = args as TouchEventArgs;
            if (touchArgs != null)
            {
                var point = new Point();
                if (ParseMousePoint(touchArgs, ref point))
                {
                    VisualAreaControlBase visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(touchArgs.Source as FrameworkElement);
                    var pt = touchArgs.GetTouchPoint(visualAreaControlBase).Position;
                    Logger.WriteLineInfoIf(_debugMouseDown, "HandleTouchDown:action={2}  pixel={0}  logical={1} ", pt, point, pointAction);
                    action(CreatePointInfo(point, MouseLocation, pointAction, touchArgs.OriginalSource));
                }
            }
            var gestureArgs = args as Alsaren.Controls.Gestures.GestureEventArgs;
            if (gestureArgs != null)
            {
                var point = new Point();
                if (ParseMousePoint(gestureArgs, ref point))
                {
                    VisualAreaControlBase visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(gestureArgs.Source as FrameworkElement);
                    var pt = gestureArgs.TouchDevice.GetTouchPoint(visualAreaControlBase).Position;
                    Logger.WriteLineInfoIf(_debugMouseDown, "HandleDoubleTap:action={2}  pixel={0}  logical={1} ", pt, point, pointAction);
                    action(CreatePointInfo(point, MouseLocation, pointAction, gestureArgs.OriginalSource));
                }
            }
        }

        private void OnMouseUpCommandExecute(object e)
        {
            var point = new Point();
            if (ParseMousePoint(e, ref point))
            {
                _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.MouseLeftUp));
            }
        }


        /// <summary>
        /// Update positional information of auxiliary line.
        /// </summary>
        protected void UpdateAuxiliaryLine()
        {
            if (AuxiliaryLineLayer != null)
			{
				AuxiliaryLineLayer.CursorSize = CursorSize;
				AuxiliaryLineLayer.CursorType = (CursorTypeEnum)(CursorType - IconEnum.CursorType1Icon);
                AuxiliaryLineLayer.MouseLocation = MouseLocationOnScanImage;
				AuxiliaryLineLayer.AuxiliaryType = AuxiliaryType;
                AuxiliaryLineLayer.ExtendedRegion = ExtendedRegion;
                AuxiliaryLineLayer.Region = Region;
                AuxiliaryLineLayer.CurrentVisualAreaRegion = CurrentVisualAreaRegion;
                AuxiliaryLineLayer.VisualAreaMouseOver = VisualAreaMouseOn;
                // All values are pushed to the layer before its redraw, so the update uses a
                // consistent set.
                AuxiliaryLineLayer.UpdateAuxiliaryLine();
            }
        }

        /// <summary>
        /// Convert the point on visual area to the point on scan image.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="frameworkElement">The framework element.</param>
        /// <returns>The corresponding point on scan image.</returns>
        protected Point NormalizationPointOnScanImage(Point point, FrameworkElement frameworkElement)
        {
            var visualAreaControlBase = Utility.GetParentObject<VisualAreaControlBase>(frameworkElement);
            var scanImageControlBase = Utility.GetParentObject<ScanImageControlBase>(frameworkElement);

            if (visualAreaControlBase != null && scanImageControlBase != null)
            {
                var pointOnScanImage = visualAreaControlBase.TranslatePoint(point, scanImageControlBase);
                return new Point(pointOnScanImage.X / scanImageControlBase.ActualWidth, pointOnScanImage.Y / scanImageControlBase.ActualHeight);
            }

            // (-1, -1) is returned when either ancestor control is missing.
            return new Point(-1d, -1d);
        }

        #endregion

        #region Commands
        /// <summary>
        /// Gets the MouseEnterCommand command.
        /// </summary>
        public Command MouseEnterCommand { get; private set; }

        /// <summary>
        /// Gets the MouseLeaveCommand command.
        /// </summary>
        public Command MouseLeaveCommand { get; private set; }

        /// <summary>
        /// Gets the MouseMoveCommand command.
        /// </summary>
        public Command MouseMoveCommand { get; private set; }

        /// <summary>
        /// Gets the MouseDownCommand command.
        /// </summary>
        public Command MouseDownCommand { get; private set; }

        /// <summary>
        /// Gets the PreviewMouseDownCommand command.
        /// </summary>
        public Command PreviewMouseDownCommand { get; private set; }

        /// <summary>
        /// Gets the MouseUpCommand command.
        /// </summary>
        public Command MouseUpCommand { get; private set; }

        /// <summary>
        /// Gets the MouseLeftButtonUpCommand command.
        /// </summary>
        public Command MouseLeftButtonUpCommand { get; private set; }

        /// <summary>
        /// Gets the DropCommand command.
        /// </summary>
        public Command DropCommand { get; private set; }

        /// <summary>
        /// Gets the PreviewTouchUpCommand command.
        /// </summary>
        public Command PreviewTouchUpCommand { get; private set; }

        /// <summary>
        /// Gets the TouchMoveCommand command.
        /// </summary>
        public Command TouchMoveCommand { get; private set; }

        /// <summary>
        /// Gets the PreviewTouchDownCommand command.
        /// </summary>
        public Command PreviewTouchDownCommand { get; private set; }
        /// <summary>
        /// Gets the TouchEnterCommand command.
        /// </summary>
        public Command TouchEnterCommand { get; private set; }

        /// <summary>
        /// Gets the TouchLeaveCommand command.
        /// </summary>
        public Command TouchLeaveCommand { get; private set; }

        /// <summary>
        /// Gets the DoubleTapCmmand command.
        /// </summary>
        public Command DoubleTapCmmand { get; private set; }

        /// <summary>
        /// Gets the TapCommand command.
        /// </summary>
        public Command TapCommand { get; private set; }

        /// <summary>
        /// Gets the HoldGestureCommand command.
        /// </summary>
        public Command HoldGestureCommand { get; private set; }


        #endregion

    }

}
