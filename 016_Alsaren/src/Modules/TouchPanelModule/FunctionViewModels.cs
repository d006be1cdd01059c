/*
 * Holds the touch-panel function controls (on/off and up/down view models) in one list keyed by
 * name, so each can be looked up by that name. The constructor creates them with their default
 * visibility, and Initialize must run afterwards to attach adapters built from the probe manager's
 * scan image. Initialize also subscribes to scan-image, visual and zoom events. On each of these
 * events, the handlers recompute which controls are visible or enabled: Cine/Single, CenterLine
 * and the two TView entries. Every name used in Initialize and the handlers must match a name
 * given in GenerateFunctionViewModels.
 */
using Alsaren.Models.Zoom;
using Alsaren.Models.AdditionalFeatures.NeedleEnhance;
using Alsaren.Models.SpecificImpl.Probes;
using Alsaren.Models.SpecificImpl.Modes;
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Models.Base;
using Alsaren.Models.SpecificImpl.Functions;

namespace Alsaren.Modules.TouchPanelModule
{   
    public class FunctionViewModels : NotificationObject
    {
        #region Fields
        /// <summary>
        /// Passed to the pView and ECG adapters.
        /// </summary>
        private readonly ModesContainer _container;
        /// <summary>
        /// Filled once by the constructor. Entries are looked up by the name passed to each view
        /// model's constructor.
        /// </summary>
        private NamedList<NamedViewModelBase> Items { get; set; }
        #endregion Fields

        #region Constructors
        public FunctionViewModels(ModesContainer container)
        {
            _container = container;
            GenerateFunctionViewModels();
        }
        #endregion Constructors

       
        #region Properties
        public NamedViewModelBase this[string funtionId]
        {
            get { return Items[funtionId]; }
        }
        #endregion Properties

        /// <summary>
        /// Each call adds another set of event handlers, so calling it again would run every
        /// handler more than once per event.
        /// </summary>
        public void Initialize(IProbeManager manager)
        {
            var liveVisual = manager.ScanImage.LiveVisual;

            // If the function is not a VisualStateFunction, the "as" cast gives null, and null is
            // what the adapter receives.
            DuplexFunctionAdapter duplexViewModels = new DuplexFunctionAdapter(liveVisual.SupportedFunctions["VisualStateFunction"] as VisualStateFunction);

            Items["Duplex"].Adapter = duplexViewModels;
            Items["FullScreen"].Adapter = new FullScreenFunctionAdapter(manager.ScanImage.LayoutSchema);

            CenterLineFunctionAdapter centerLineFunctionAdapter = new CenterLineFunctionAdapter();
            Items["CenterLine"].Adapter = centerLineFunctionAdapter;
            // Calling the handler directly sets CenterLine's IsEnabled from the adapter's current
            // IsAvailable before any change event fires.
            OnCenterLineFunctionAdapterIsAvailableChanged(centerLineFunctionAdapter, EventArgs.Empty);
            centerLineFunctionAdapter.IsAvailableChanged += OnCenterLineFunctionAdapterIsAvailableChanged;

            Items["NeedleEnhance"].Adapter = new NeedleEnhanceAdapter(liveVisual);
            Items["Cine/Single"].Adapter = new CineloopSwitchAdapter(manager);
            // At first, Cine/Single is shown whenever the active visual has a probe. After the
            // first state or application change, OnActiveVisualStateChanged replaces this with the
            // frozen-state rule.
            Items["Cine/Single"].IsVisible = manager.ScanImage.ActiveVisual.Probe != null;

            Items["pView"].Adapter = new PanoramaViewFunctionAdapter(_container);
            Items["ECG"].Adapter = new ECGFunctionAdapter(_container);

            Items["SyncDisplay"].Adapter = new SimultaneousTFViewerAdapter();

            Items["MicroImaging"].Adapter = new MicroImagingFunctionAdapter(liveVisual);

            // Both events share one handler, so a probe application change and a state change
            // update visibility the same way.
            manager.ScanImage.ActiveVisualProbeApplicationChanged += OnActiveVisualStateChanged;
            manager.ScanImage.ActiveVisualStateChanged += OnActiveVisualStateChanged;


            InitializeTView(manager);

            Items["Biopsy"].Adapter = new BiopsyFunctionAdapter(liveVisual);
            
            Items["ElastoSonography"].Adapter = new ElastosonographyFunctionAdapter();


            Items["PWSteer"].Adapter = new PWSteerFunctionAdapter();
            Items["PulseWaveVelocity"].Adapter = new Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.PulseWaveVelocityFunctionAdapter();
            Items["TDI"].Adapter = new TDIModeAdapter();
        }

        /// <summary>
        /// Gets the probe manager from ServiceManager rather than using the one given to
        /// Initialize. Cine/Single stays hidden unless there is a manager, an active visual and a
        /// probe, and the active visual is frozen.
        /// </summary>
        private void OnActiveVisualStateChanged(object sender, EventArgs e)
        {
            bool isFreezed = false;

            IProbeManager pm = ServiceManager.Instance.GetService<IProbeManager>();

            if (pm != null && pm.ScanImage.ActiveVisual != null && pm.ScanImage.ActiveVisual.Probe != null)
            {
                isFreezed = pm.ScanImage.ActiveVisual.IsFreezed;
            }

            Items["Cine/Single"].IsVisible = isFreezed;
        }

        private void OnCenterLineFunctionAdapterIsAvailableChanged(object sender, EventArgs e)
        {
            // This handler is only subscribed to the CenterLine adapter and called with it, so the
            // cast always finds a CenterLineFunctionAdapter.
            Items["CenterLine"].IsEnabled = ((CenterLineFunctionAdapter)sender).IsAvailable;
        }


        #region TView
        /// <summary>
        /// Checks the conditions in order and returns false at the first one that fails. The Flow
        /// case reuses every Tissue check, then adds its own conditions.
        /// </summary>
        private bool IsTViewVisible(IProbe probe, ModeTypeEnum modeType)
        {
            if (probe == null)
                return false;
            // The setting defaults to 0, so if it is missing, TView stays hidden.
            if (ResourceManager.GetValue<int>("Product-OptionalFeatures", "TView",0) != 1)
                return false;

            var probesNotSupportTView = ResourceManager.AppSettings("Functions", "ProbesNotSupportTView", string.Empty);

            if (!String.IsNullOrEmpty(probesNotSupportTView))
            {
                // The list is split on commas without trimming, so each entry must match
                // probe.Name exactly. With "A, B", the second entry is " B" and does not match a
                // probe named "B".
                var names = probesNotSupportTView.Split(',');

                if (names.Contains(probe.Name))
                {
                    return false;
                }
            }

            var visual = probe.Manager.ScanImage.LiveVisual;
            var zoomFunction = visual.SupportedFunctions.TryGetItem("ZoomFunction") as ZoomFunction;
            // While zoom is running, both TView entries are hidden. If there is no zoom function,
            // this check does not hide them.
            bool ZoomIsRunning = zoomFunction != null && zoomFunction.Running;
            if (ZoomIsRunning)
                return false;


            var visualStateFunction = (VisualStateFunction)visual.SupportedFunctions["VisualStateFunction"];
            if (modeType == ModeTypeEnum.Tissue)
            {
                bool visible = false;

                // The && binds tighter than ||. A linear or convex probe with working modes and a
                // Flow that is not IFlowM is visible if either all working modes are Tissue or
                // Flow and B is paused, or DuplexOrTriplex is true. Example: one working mode
                // other than Tissue or Flow, IsBPaused true, DuplexOrTriplex false gives false.
                if((probe is LinearProbe || probe is ConvexProbe )
                    && visual.WorkingModes.Count > 0 && (!(visual.Flow is IFlowM))
                    && 
                    (
                       !visual.WorkingModes.Any(x => x.ModeType != ModeTypeEnum.Tissue && x.ModeType != ModeTypeEnum.Flow) &&
                       visualStateFunction.IsBPaused 
                       ||
                       visualStateFunction.DuplexOrTriplex  
                    )
                  )
                    visible = true;

                return visible;
            }
            else if (modeType == ModeTypeEnum.Flow)
            {
                // Flow TView needs all the Tissue conditions, plus a Flow active mode, a
                // TissueTView Index above zero and an active mode that is not EIMode.
                return IsTViewVisible(probe, ModeTypeEnum.Tissue) && visual.ActiveMode.ModeType == ModeTypeEnum.Flow &&
                    Items["TissueTView"].Index > 0 && !(visual.ActiveMode is EIMode);
            }

            return false;
        }

        /// <summary>
        /// Creates one adapter for Tissue and one for Flow, with both wired to the same IsOnChanged
        /// handler. It sets both visibilities now and again after zoom, probe, active-mode,
        /// working-mode and visual state changes. The lambdas read visual.Probe each time they run,
        /// so a new probe is taken into account.
        /// </summary>
        private void InitializeTView(IProbeManager manager)
        {
            var visual = manager.ScanImage.LiveVisual;
            var zoomFunction = visual.SupportedFunctions.TryGetItem("ZoomFunction") as ZoomFunction;
            TViewFunctionAdapter tmViewModels = new TViewFunctionAdapter(visual, ModeTypeEnum.Tissue);
            TViewFunctionAdapter flowTViewModels = new TViewFunctionAdapter(visual, ModeTypeEnum.Flow);
            tmViewModels.IsOnChanged += TViewIsOnChanged;
            flowTViewModels.IsOnChanged += TViewIsOnChanged;

            Items["TissueTView"].Adapter = tmViewModels;
            Items["TissueTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Tissue);

            Items["FlowTView"].Adapter = flowTViewModels;
            Items["FlowTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Flow);

            // The zoom handler is attached only if a zoom function exists when this runs.
            if(zoomFunction != null)
            {
                zoomFunction.StateChanged += (sender, e) =>
                {
                    Items["TissueTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Tissue);
                    Items["FlowTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Flow);
                };
            }

            visual.ProbeChanged += (sender, e) =>
            {
                Items["TissueTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Tissue);
                Items["FlowTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Flow);
            };

            visual.ActiveModeChanged += (sender, e) =>
            {
                Items["TissueTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Tissue);
                Items["FlowTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Flow);
            };

            visual.WorkingModesChanged += (sender, e) =>
            {
                Items["TissueTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Tissue);
                Items["FlowTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Flow);
            };

            visual.StateChanged += (sender, e) =>
            {
                Items["TissueTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Tissue);
                Items["FlowTView"].IsVisible = IsTViewVisible(visual.Probe, ModeTypeEnum.Flow);
            };
        }
        #endregion


        #region MyRegion

        public NamedViewModelBase TryGetFuntions(string funtionId)
        {
            return Items.TryGetItem(funtionId);
        }
        #endregion

        #region methods

        /// <summary>
        /// Each name given here is the key used by the indexer, Initialize and the handlers.
        /// Entries created with IsVisible false stay hidden until something sets them visible. In
        /// this class, only TissueTView, FlowTView and Cine/Single have their visibility changed
        /// later.
        /// </summary>
        private void GenerateFunctionViewModels()
        {
            BoolViewModel duplexViewModels =
                new BoolViewModel("Duplex") { Description = "Duplex", Icon = IconEnum.Duplex };


            BoolViewModel centerLineViewModels =
                new BoolViewModel("CenterLine") { Description = "CenterLine", Icon = IconEnum.CenterLine };
            BoolViewModel needleEnhanceModels =
                new BoolViewModel("NeedleEnhance") { Description = "NeedleEnhance", Icon = IconEnum.NeedleEnhance };
            BoolViewModel fullScreenViewModels =
                new BoolViewModel("FullScreen") { Description = "FullScreen", Icon = IconEnum.FullScreen};
            UpDownViewModel biopsyViewModels =
                new UpDownViewModel("Biopsy") { Description = "Biopsy", IsVisible = false};
            BoolViewModel pViewViewModels =
                new BoolViewModel("pView") { Description = "pView", Icon = IconEnum.pView, IsVisible = true };
            BoolViewModel tViewTissueViewModels =
                new BoolViewModel("TissueTView") { Description = "TView", Icon = IconEnum.tView, IsVisible = false };
            // FlowTView has the same Description and Icon as TissueTView, so only the name tells
            // the two apart.
            BoolViewModel tViewFlowViewModels =
                new BoolViewModel("FlowTView") { Description = "TView", Icon = IconEnum.tView, IsVisible = false };
            BoolViewModel syncDisplayViewModels =
                new BoolViewModel("SyncDisplay") { Description = "SyncDisplay", Icon = IconEnum.SyncDisplay };
            BoolViewModel microImagingViewModels =
                new BoolViewModel("MicroImaging") { Description = "MicroImaging", Icon = IconEnum.MicroImaging };
            UpDownViewModel bSteerViewModels =
                new UpDownViewModel("B Steer") { Description = "B Steer", IsVisible = false};
            BoolViewModel ecgViewModels =
               new BoolViewModel("ECG") { Description = "ECG", Icon = IconEnum.ECG, IsVisible = true };
            BoolViewModel cineViewModels =
                new BoolViewModel("Cine/Single") { Description = "Cine/Single", Icon = IconEnum.CineSingle };
            BoolViewModel elastoSonographyViewModels =
                new BoolViewModel("ElastoSonography") { Description = "ElastoSonography", Icon = IconEnum.ElasticImage, IsVisible = false };
            BoolViewModel TDIViewModels =
                new BoolViewModel("TDI") { Description = "TDI", IsVisible = false, Icon = IconEnum.PanelTDI};
            UpDownViewModel pwSteerViewModels =
                new UpDownViewModel("PWSteer") { Description = "Steer", IsVisible = false };
            BoolViewModel pulseWaveVelocityViewModels =
                 new BoolViewModel("PulseWaveVelocity") { Description = "PulseWaveVelocity", Icon = IconEnum.PulseWaveVelocity, IsVisible = false };

            // The list order differs from the creation order above, and lookups are by name.
            Items = new NamedList<NamedViewModelBase>(new List<NamedViewModelBase>
            {
                duplexViewModels, fullScreenViewModels, pViewViewModels, bSteerViewModels, 
                centerLineViewModels, biopsyViewModels, tViewTissueViewModels,tViewFlowViewModels,cineViewModels, ecgViewModels, 
                syncDisplayViewModels,elastoSonographyViewModels, TDIViewModels, microImagingViewModels, pwSteerViewModels, needleEnhanceModels, pulseWaveVelocityViewModels
            }, null);
        }
        #endregion methods
		
		

        private void TViewIsOnChanged(object sender, EventArgs eventArgs) {
        }
    }

}
