/*
 * View model for one image visual shown in one reference area of a scan-image owner. UpdateVisual
 * is the entry point. It deactivates and drops the adorner view models, disposes the visual-area
 * view models, moves event subscriptions from the old IVisual to the new one, and then rebuilds
 * areas and adorners from the visual's current collections. Event handlers keep Images,
 * VisualAreas, Adorners, patient display, replay image and the active border in step with the
 * visual. Region is the visual's render region times the owner's scale plus a side offset, and
 * most of its change notifications wait until RaiseRegionChanged is called.
 */
#region Using Directive

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Presentation.ViewModels.RenderModule.Containers.Common;
using Alsaren.Services.SystemServices;

#endregion

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public class VisualViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Writable backing list. Adorners wraps it read-only, so only this class adds or removes
        /// items.
        /// </summary>
        private readonly ObservableCollection<IAdornerViewModel> _adorners;

        private readonly ObservableCollection<VisualAreaViewModel> _visualAreas;

        /// <summary>
        /// Supplies Scale, DisplayFormat and CoerciveOffset to UpdateRegion and IsShowActiveBorder.
        /// </summary>
        private readonly IScanImageViewModel _owner;

        /// <summary>
        /// Fixed at construction. UpdateRegion uses it to choose the sign of the horizontal offset.
        /// </summary>
        private readonly ReferenceAreaEnum _area;

        private Rect _region;

        private double _horizontalOffset;

        private double _colorBarOffset;

        /// <summary>
        /// Set by the Region setter and cleared by RaiseRegionChanged, which lets several region
        /// changes share one notification.
        /// </summary>
        private bool _regionChanged;

        private bool _useRenderOrigo;

        private PatientInfo _patient;

        private bool _showPatient;

        private Transform _transform;

        #endregion //Fields


        #region LPProperies

        /// <summary>
        /// The patient of the visual's exam, refreshed by UpdatePatientInfo.
        /// </summary>
        public PatientInfo Patient
        {
            get
            {
                return _patient;
            }
            private set
            {
                if (_patient != value)
                {
                    _patient = value;
                    RaisePropertyChanged(() => Patient);
                }
            }
        }

        /// <summary>
        /// Computed by UpdatePatientVisibility.
        /// </summary>
        public bool ShowPatient
        {
            get
            {
                return _showPatient;
            }

            private set
            {
                if (_showPatient != value)
                {
                    _showPatient = value;
                    RaisePropertyChanged(() => ShowPatient);
                }
            }
        }

        #endregion

        #region Public Properties

        #region Common Properties & Functions

        /// <summary>
        ///     Image to show on top.
        /// </summary>
        public ObservableCollection<IPinnedImage> Images { get; private set; }

        /// <summary>
        /// Set only by UpdateVisual; it is null until a non-null visual is passed there.
        /// </summary>
        public IVisual Visual { get; private set; }

        public ReadOnlyObservableCollection<VisualAreaViewModel> VisualAreas { get; private set; }

        internal ReferenceAreaEnum Area
        {
            get { return _area; }
        }

        /// <summary>
        /// Setting a new rectangle only marks _regionChanged, and listeners hear of it through
        /// RaiseRegionChanged. An ISpecialReplayVisual is the exception and is notified at once.
        /// </summary>
        public Rect Region
        {
            get { return _region; }
            private set
            {
                if (_region != value)
                {
                    _regionChanged = true;
                    _region = value;
                    // Do not remove the if case.
                    // It is to suppress preformance issue for case in PView.
                    if (Visual is ISpecialReplayVisual)
                    {
                        RaisePropertyChanged(() => Region);
                    }
                }
            }
        }

        /// <summary>
        /// UpdateRegion sets this to the same side offset it adds to Region.X. AlmostEquals
        /// suppresses notifications for tiny floating-point differences.
        /// </summary>
        public double ActiveBorderHorizontalOffset
        {
            get { return _horizontalOffset; }
            set
            {
                if (!NumericTools.AlmostEquals(_horizontalOffset, value))
                {
                    _horizontalOffset = value;
                    RaisePropertyChanged(() => ActiveBorderHorizontalOffset);
                }
            }
        }

        /// <summary>
        /// UpdateRegion sets this to the owner's CoerciveOffset whatever the area or display
        /// format.
        /// </summary>
        public double ColorBarOffset
        {
            get { return _colorBarOffset; }
            set
            {
                if (!NumericTools.AlmostEquals(_colorBarOffset, value))
                {
                    _colorBarOffset = value;
                    RaisePropertyChanged(() => ColorBarOffset);
                }
            }
        }

        public ReadOnlyObservableCollection<IAdornerViewModel> Adorners { get; private set; }

        /// <summary>
        /// False whenever the owner's display format is NoDisplay; otherwise it follows
        /// Visual.Active. Changes are announced through RaiseIsShowActiveBorderChange.
        /// </summary>
        public bool IsShowActiveBorder
        {
            get
            {
                if (_owner.DisplayFormat == MultiDisplayFormatEnum.NoDisplay)
                {
                    return false;
                }
                else
                {
                    return Visual != null && Visual.Active;
                }
            }
        }

        /// <summary>
        /// Gets or sets the transform.
        /// </summary>
        /// <value>
        /// The transform.
        /// </value>
        public Transform Transform
        {
            get { return _transform; }
            set
            {
                if (_transform != value)
                {
                    _transform = value;
                    RaisePropertyChanged(() => Transform);
                }
            }
        }

        #endregion

        /// <summary>
        /// Created only when the PViewAdvancedFeatures bool setting is true, and null otherwise;
        /// each use in this class checks for null.
        /// </summary>
        public PViewVisualSpecialOperaitonViewModel PViewVisualSpecialOperaitonViewModel { get; private set; }
        #endregion //Public Properties
        #region Constructor and destructor

        /// <summary>
        /// Only controls the debug log line in RaiseRegionChanged.
        /// </summary>
        private readonly bool _debug = false;
        /// <summary>
        /// Throws ArgumentNullException for a null owner. The read-only wrappers are created once
        /// over the private lists, so bindings to VisualAreas and Adorners stay valid across
        /// UpdateVisual calls.
        /// </summary>
        public VisualViewModel(IScanImageViewModel owner, ReferenceAreaEnum area)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner", "Owner ScanImageViewModel is null.");
            }

            _owner = owner;

            _area = area;

            _visualAreas = new ObservableCollection<VisualAreaViewModel>();
            VisualAreas = new ReadOnlyObservableCollection<VisualAreaViewModel>(_visualAreas);

            _adorners = new ObservableCollection<IAdornerViewModel>();
            Adorners = new ReadOnlyObservableCollection<IAdornerViewModel>(_adorners);

            Images = new ObservableCollection<IPinnedImage>();
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // The "as BoolParameter" cast gives null when the setting is missing or of another
            // type, which leaves the PView view model null.
            var advancedParm = systemSettingManager.Parameters.TryGetItem("PViewAdvancedFeatures") as BoolParameter;
            if (advancedParm != null && advancedParm.Value)
            {
                this.PViewVisualSpecialOperaitonViewModel = new PViewVisualSpecialOperaitonViewModel(this);
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Updates the transform.
        /// </summary>
        internal void UpdateTransform()
        {
            // Raises Transform without changing it, so bindings read the current object again.
            RaisePropertyChanged(() => Transform);
        }

        /// <summary>
        /// Attaches a visual, rebuilds everything for the same visual, or detaches with null. Areas
        /// and adorners are always torn down first. Event handlers move only when the visual
        /// actually changes, and the replay, active-border and visibility updates run in every
        /// case.
        /// </summary>
        public void UpdateVisual(IVisual visual)
        {
            //First, cancels the registered adorners.
            foreach (var adorner in _adorners)
            {
                //disables the active interaction and then clear the adorners.
                adorner.IsActive = false;
            }
            // Cleared only after the loop, so each adorner view model is deactivated before it is
            // dropped.
            _adorners.Clear();

            //Second, remove all existing visual areas. These areas will be update according to the data below.
            foreach (var visualAreaViewModel in _visualAreas)
            {
                // Areas are disposed and rebuilt even when the visual is unchanged.
                visualAreaViewModel.Dispose();
            }
            _visualAreas.Clear();

            //Forth, update with the new visual.
            if (Visual != visual)
            {
                // Drops the old visual's pinned images; the new visual's are added again below.
                Images.Clear();

                //Remove all the listeners registered to the old visual.
                if (Visual != null)
                {
                    Visual.ExamInfoChanged -= OnVisualExamInfoChanged;

                    //Visual areas.
                    Visual.VisualAreasChanged -= OnVisualAreasChanged;

                    //Region.
                    Visual.RegionChanged -= OnVisualRegionChanged;

                    //Adorners.
                    Visual.AdornersChanged -= OnAdornersChanged;

                    Visual.ActiveChanged -= OnVisualActiveChanged;

                    //Tissue area hit test.
                    var manager = ServiceManager.Instance.GetService<ICommentManager>();
                    // This removal must match the subscription made when the old visual was
                    // attached.
                    manager.CommentWindowOpenedChanged -= UpdateVisualAreaHitTestVisible;
                    Visual.ActiveModeChanged -= UpdateVisualAreaHitTestVisible;

                    //Replay image.
                    IReplayImageContainer visualReplay = Visual as IReplayImageContainer;
                    if (visualReplay != null)
                    {
                        visualReplay.ImageChanged -= OnReplayImageChanged;
                    }

                    IRawImageContainer imageContainer = Visual as IRawImageContainer;
                    if (imageContainer != null)
                    {
                        imageContainer.Image.PinnedImagesChanged -= ImageOnPinnedImagesChanged;
                    }

                    if (this.PViewVisualSpecialOperaitonViewModel != null)
                    {
                        this.PViewVisualSpecialOperaitonViewModel.PviewFunction = null;
                    }
                }

                // Assigned after the old handlers are removed and before new ones are added, so
                // the handlers and the direct calls below see the new visual.
                Visual = visual;
                RaisePropertyChanged(() => Visual);

                //Register all the lisetner to the new visual.
                if (Visual != null)
                {
                    //exam info
                    Visual.ExamInfoChanged += OnVisualExamInfoChanged;
                    // Called directly so the new visual's patient info loads without waiting for
                    // an event.
                    OnVisualExamInfoChanged(null,null);

                    //Visual areas.
                    Visual.VisualAreasChanged += OnVisualAreasChanged;

                    //Region.
                    Visual.RegionChanged += OnVisualRegionChanged;

                    //Adorners.
                    Visual.AdornersChanged += OnAdornersChanged;

                    Visual.ActiveChanged += OnVisualActiveChanged;

                    //Tissue area hit test.
                    var manager = ServiceManager.Instance.GetService<ICommentManager>();
                    manager.CommentWindowOpenedChanged += UpdateVisualAreaHitTestVisible;
                    Visual.ActiveModeChanged += UpdateVisualAreaHitTestVisible;

                    //Updates the region.
                    OnVisualRegionChanged(null, null);

                    //Replay image.
                    IReplayImageContainer visualReplay = Visual as IReplayImageContainer;
                    if (visualReplay != null)
                    {
                        visualReplay.ImageChanged += OnReplayImageChanged;
                    }

                    IRawImageContainer imageContainer = Visual as IRawImageContainer;
                    if (imageContainer != null )
                    {
                        imageContainer.Image.PinnedImagesChanged += ImageOnPinnedImagesChanged;
                        // Seeds Images with the visual's current pinned images by passing them as
                        // an all-added change.
                        ImageOnPinnedImagesChanged(null,
                            new CollectionChangedArgs<IPinnedImage>(null,
                                imageContainer.Image.PinnedImages.ToList()));
                    }

                    if (this.PViewVisualSpecialOperaitonViewModel != null)
                    {
                        // Null when the visual lists no PanoramaViewFunction or the item is not an
                        // IPanoramaViewFunction.
                        this.PViewVisualSpecialOperaitonViewModel.PviewFunction = Visual.SupportedFunctions.TryGetItem("PanoramaViewFunction") as IPanoramaViewFunction;
                    }
                }
            }

            //Updates visual areas.
            if (Visual != null)
            {
                // The area list was cleared above, so the removal loop in OnVisualAreasChanged
                // does not run and the null removed list is never read. Areas are rebuilt before
                // adorners.
                OnVisualAreasChanged(null, new CollectionChangedArgs<IVisualArea>(null, Visual.VisualAreas));

                //Updates adorners.
                OnAdornersChanged(null, new CollectionChangedArgs<IAdorner>(null, Visual.Adorners));
            }

            //Updates the replay image.
            OnReplayImageChanged(null, null);

            //Updates the active.
            OnVisualActiveChanged(this, null);

            //Updates the visibility.
            OnIsEnabledChanged();
        }

        /// <summary>
        /// Shows the patient only on an inactive visual, and only when replay images come from
        /// several patients and its exam differs from the active visual's exam, meaning exactly one
        /// of the two exams is null or their ExamIds differ.
        /// </summary>
        internal void UpdatePatientVisibility()
        {
            bool showPatient = false;
            if (Visual != null && !Visual.Active)
            {
                bool enableOverReplay = Visual.Manager.ScanImage.AreReplayImagesFromMultiPatients();
                var activeVisual = Visual.Manager.ScanImage.ActiveVisual;
                // This is a reference comparison first. Two distinct ExamInfo objects with the
                // same ExamId still leave ShowPatient false.
                if (enableOverReplay && Visual.ExamInfo != activeVisual.ExamInfo)
                {
                    if ((Visual.ExamInfo == null && activeVisual.ExamInfo != null || Visual.ExamInfo != null && activeVisual.ExamInfo == null)
                        ||Visual.ExamInfo.ExamId != activeVisual.ExamInfo.ExamId)
                    {
                        showPatient = true;
                    }
                }
            }

            ShowPatient = showPatient;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the exam's patient is not a PatientInfo.
        /// Visibility is recomputed afterwards because it also depends on the exam.
        /// </summary>
        internal void UpdatePatientInfo()
        {
            if (Visual != null && Visual.ExamInfo != null &&  Visual.ExamInfo.Patient != null)
            {
                Patient = (PatientInfo)Visual.ExamInfo.Patient;
            }
            else
            {
                Patient = null;
            }

            UpdatePatientVisibility();
        }

        private void OnVisualExamInfoChanged(object sender, EventArgs e)
        {
            UpdatePatientInfo();
        }

        // Updates Pinned Images.
        void ImageOnPinnedImagesChanged(object sender, CollectionChangedArgs<IPinnedImage> e)
        {
            // Walks backwards, so RemoveAt does not shift indexes still to be visited. Images are
            // matched by reference against the removed items.
            for (int removedIndex = Images.Count - 1; removedIndex >= 0; removedIndex--)
            {
                int index = e.RemovedItems.IndexOf(Images[removedIndex]);
                if (index != -1)
                {
                    Images.RemoveAt(removedIndex);
                }
            }

            foreach (IPinnedImage pinnedImage in e.AddedItems)
            {
                Images.Add(pinnedImage);
            }

            // Sends any pending Region notification, and asks the owner to raise its render-size
            // change when it is a concrete ScanImageViewModel.
            RaiseRegionChanged();
            var ownerEx = _owner as ScanImageViewModel;
            if (ownerEx != null)
            {
                ownerEx.RaiseRenderSizeChanged();
            }
        }

        /// <summary>
        /// Removed areas are matched by reference to their VisualArea, then disposed and removed.
        /// Each added area gets a view model by VisualAreaType: 2D and 3D become tissue, flow and
        /// Doppler become flow, the three time-motion kinds become time-motion, and spectrum
        /// becomes trace. Any other type is skipped.
        /// </summary>
        private void OnVisualAreasChanged(object sender, CollectionChangedArgs<IVisualArea> e)
        {
            //Removes visual areas.
            for (int removedIndex = VisualAreas.Count - 1; removedIndex >= 0; removedIndex--)
            {
                int index = e.RemovedItems.IndexOf(VisualAreas[removedIndex].VisualArea);
                if (index != -1)
                {
                    // Disposed before removal, so the view model is released while it is still
                    // tracked here.
                    _visualAreas[removedIndex].Dispose();
                    _visualAreas.RemoveAt(removedIndex);
                }
            }

            //Updates visual areas.
            foreach (var visualArea in e.AddedItems)
            {
                VisualAreaViewModel visualAreaViewModel = null;

                switch (visualArea.VisualAreaType)
                {
                    case VisualAreaTypeEnum.TwoD:
                    case VisualAreaTypeEnum.ThreeD:
                        visualAreaViewModel = new TissueAreaViewModel(this);
                        break;
                    case VisualAreaTypeEnum.Flow:
                    case VisualAreaTypeEnum.Doppler:
                        visualAreaViewModel = new FlowAreaViewModel(this);
                        break;
                    case VisualAreaTypeEnum.TimeMotionMMode:
                    case VisualAreaTypeEnum.TimeMotionTmaMode:
                    case VisualAreaTypeEnum.TimeMotionAutoMode:
                        visualAreaViewModel = new TimeMotionAreaViewModel(this);
                        break;
                    case VisualAreaTypeEnum.Spectrum:
                        visualAreaViewModel = new TraceAreaViewModel(this);
                        break;
                }

                if (visualAreaViewModel != null)
                {
                    // Bound to its area before it enters the observable list, so handlers of the
                    // add see an initialized view model.
                    visualAreaViewModel.UpdateVisualArea(visualArea);
                    _visualAreas.Add(visualAreaViewModel);
                }
            }

            //After updates.
            UpdateVisualAreaHitTestVisible(Visual, EventArgs.Empty);
        }

        /// <summary>
        /// Decides which areas accept hit testing. With a 3D tissue, the primary tissue area
        /// accepts hits only until its coordinates are ready. Otherwise, when the active mode is a
        /// flow mode and the comment window is closed, flow areas accept hits and tissue areas with
        /// a visible flow area do not. In every other case, tissue areas accept hits and flow areas
        /// do not.
        /// </summary>
        private void UpdateVisualAreaHitTestVisible(object sender, EventArgs eventArgs)
        {
            if (Visual == null)
            {
                Logger.WriteLineWarning("This should not be called while Visual is null.");
                return;
            }

            var threeD = Visual.Tissue as IThreeD;
            // First throws InvalidOperationException if no area view model wraps
            // PrimaryTissueArea.
            if (threeD != null)
            {
                //Handles the tissue area.
                var tissueArea =
                    VisualAreas.First(x => x.VisualArea == Visual.PrimaryTissueArea);
                tissueArea.IsHitTestVisible = !threeD.CoordinateReady;
            }
            else
            {
                var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
                bool enabled = Visual.ActiveMode is IFlow && !commentManager.IsCommentWindowOpened;

                //Tissue area.
                var tissueAreas = VisualAreas.OfType<TissueAreaViewModel>();
                foreach (TissueAreaViewModel tissueAreaViewModel in tissueAreas)
                {
                    TissueArea tissueArea = tissueAreaViewModel.VisualArea as TissueArea;
                    //Since CFM/PDI is performed in a seperated area, when CFM/PDI is singled out in 2D mode, the original flow area will be lost leaving a blank tissue area.
                    if (tissueArea != null && tissueArea.FlowArea != null && tissueArea.FlowArea.IsVisible)
                    {
                        tissueAreaViewModel.IsHitTestVisible = !enabled;
                    }
                    else
                    {
                        tissueAreaViewModel.IsHitTestVisible = true;
                    }
                }

                //Flow Area.
                var flowAreas = VisualAreas.OfType<FlowAreaViewModel>();
                foreach (FlowAreaViewModel flowArea in flowAreas)
                {
                    flowArea.IsHitTestVisible = enabled;
                }
            }
        }

        /// <summary>
        ///     Raised when the <see cref="P:System.Windows.UIElement.IsEnabled" /> property value changes.
        /// </summary>
        protected override void OnIsEnabledChanged()
        {
            // Visibility then follows IsEnabled, which GeIsEnabled makes false whenever Visual is
            // null.
            base.OnIsEnabledChanged();

            //Updates the visibility.
            IsVisible = IsEnabled;
        }

        /// <summary>
        ///     When overridden in a derived class, re-evaluates whether this element is in the enabled state.
        /// </summary>
        /// <returns>
        ///     true if this element is enabled; otherwise, false.
        /// </returns>
        protected override bool GeIsEnabled()
        {
            // Adds the need for an attached visual, so UpdateRegion and OnRegionChanged do nothing
            // without one.
            return base.GeIsEnabled() && Visual != null;
        }

        private void OnVisualRegionChanged(object sender, EventArgs e)
        {
            UpdateRegion();
        }

        /// <summary>
        /// Scales the visual's render region by the owner's scale and adds a side offset. Area A
        /// moves by +CoerciveOffset, areas B and D by -CoerciveOffset, and other areas or NoDisplay
        /// get none. For example, scale 2, render region (10,20,100,50), CoerciveOffset 30 and area
        /// B give Region (-10,40,200,100).
        /// </summary>
        internal void UpdateRegion()
        {
            if (IsEnabled)
            {
                double scale = _owner.Scale;
                // UseRenderOrigo becomes true when the render region differs from the visual's own
                // region.
                var region = Visual.RenderRegion;

                //set UseRenderOrigo flag
                UseRenderOrigo = (Visual.RenderRegion != Visual.Region);

                //If an image is displayed and current SI is left or right side.
                double horizontalOffset = 0.0;
                if (_owner.DisplayFormat != MultiDisplayFormatEnum.NoDisplay)
                {
                    if (Area == ReferenceAreaEnum.A)
                    {
                        horizontalOffset = _owner.CoerciveOffset;
                    }
                    else if (Area == ReferenceAreaEnum.B || Area == ReferenceAreaEnum.D)
                    {
                        horizontalOffset = -_owner.CoerciveOffset;
                    }

                }

                // The color bar gets the unsigned offset in every area, even under NoDisplay.
                ColorBarOffset = _owner.CoerciveOffset;
                ActiveBorderHorizontalOffset = horizontalOffset;

                // Only records the rectangle; most listeners hear of it after the next
                // RaiseRegionChanged.
                Region = new Rect(region.X * scale + horizontalOffset, region.Y * scale, region.Width * scale,
                                    region.Height * scale);
            }
        }

        /// <summary>
        /// Does nothing unless Region changed since the last call. Otherwise it clears the flag,
        /// lets each area view model update its region, and then raises the Region notification.
        /// </summary>
        public void RaiseRegionChanged()
        {
            if (_regionChanged)
            {
                _regionChanged = false;

                OnRegionChanged();
                RaisePropertyChanged(() => Region);
                Logger.WriteLineInfoIf(this._debug, "VisualViewModel Raise Region Changed!!Region:{0} at {1}", Region, this.GetHashCode());
            }
        }

        public bool UseRenderOrigo
        {
            get { return _useRenderOrigo; }
            private set
            {
                if (_useRenderOrigo != value)
                {
                    _useRenderOrigo = value;
                    RaisePropertyChanged(() => UseRenderOrigo);
                }
            }
        }

        /// <summary>
        /// Skipped while disabled, so areas are not updated without a visual.
        /// </summary>
        private void OnRegionChanged()
        {
            if (IsEnabled)
            {
                foreach (VisualAreaViewModel visualAreaViewModel in _visualAreas)
                {
                    visualAreaViewModel.UpdateRegion();
                }
            }
        }

        /// <summary>
        /// Also called directly from UpdateVisual, so the border reflects the newly attached
        /// visual.
        /// </summary>
        private void OnVisualActiveChanged(object sender, EventArgs e)
        {
            RaiseIsShowActiveBorderChange();
        }

        internal void RaiseIsShowActiveBorderChange()
        {
            RaisePropertyChanged(() => IsShowActiveBorder);
        }

        /// <summary>
        /// Removed adorners are found by reference, deactivated and removed. For an added adorner,
        /// an existing view model is deactivated and replaced rather than kept beside a new one.
        /// New view models come from the render service's factory; when none is usable, the adorner
        /// is logged and skipped.
        /// </summary>
        private void OnAdornersChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            //Gets the factory.
            var service = ServiceManager.Instance.GetService<IRenderService>();

            //Removes the old ones.
            foreach (var removedItem in e.RemovedItems)
            {
                IAdornerViewModel viewModel = _adorners.FirstOrDefault(x => x.Adorner == removedItem);
                if (viewModel != null)
                {
                    //Cancels the effect.
                    viewModel.IsActive = false;
                }

                // When nothing matched, viewModel is null and Remove finds nothing to remove.
                _adorners.Remove(viewModel);
            }

            //Adds the new ones.
            foreach (var addedItem in e.AddedItems)
            {
                //Check existing.
                var viewModel = _adorners.FirstOrDefault(x => x.Adorner == addedItem);
                if (viewModel != null)
                {
                    viewModel.IsActive = false;
                    _adorners.Remove(viewModel);
                }

                //Create new.
                var newViewModel = service.AdornerFactory.CreateVisualAdornerViewModel(addedItem, Visual) as IAdornerViewModel;

                // The "as" cast also turns a factory result of another type into null.
                if (newViewModel == null)
                {
                    Logger.WriteLineError("Failed create view model for adoner:{0}", addedItem.GetType());
                    continue;
                }

                //Apply the effect if enabled.
                newViewModel.IsActive = true;

                // Activated before it is added to the collection.
                _adorners.Add(newViewModel);
            }
        }

        /// <summary>
        /// Null when the visual is not a replay container or has no image.
        /// </summary>
        public IReplayImage ReplayImage
        {
            get
            {
                IReplayImageContainer replayContainer = Visual as IReplayImageContainer;
                return replayContainer != null ? replayContainer.Image : null;
            }
        }

        public bool ShowReplayImage
        {
            get
            {
                IReplayImageContainer replayContainer = Visual as IReplayImageContainer;
                return replayContainer != null && replayContainer.Image != null;
            }
        }

        /// <summary>
        /// Raises both properties, since both are derived from the same replay image.
        /// </summary>
        private void OnReplayImageChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ReplayImage);
            RaisePropertyChanged(() => ShowReplayImage);
        }

        #endregion //Methods
    }
}
