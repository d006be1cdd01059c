/*
 * Manages the 3D/4D sub-panels, which are appended after the base container's mode view models
 * starting at _3DModeStartIndex. When the active visual or probe application changes,
 * Initialize4DModes binds each panel to the first matching mode of the active visual, and
 * UpdatePanelsState then decides which panels are visible and which one is active.
 * Optional-feature flags read in the constructor gate the STIC, RT3D, MCut and SRV panels. The
 * Tissue4DFunction found in Initialize triggers a refresh through its StateChanged event, and
 * _activeLive3DPanel remembers the panel last activated while live.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.FourDMode;
using Alsaren.Models.FourDMode.Replay.Modes;
using Alsaren.Models.SpecificImpl.FourDMode;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Services.InputServices;
//using Alsaren.Modules.FourD.View.Panel;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    public class FourDModesContainer : ModesContainer
    {
        private readonly FourDPanelViewModels _owner;
        /// <summary>
        /// Keyed by panel Name; true lets that panel appear in live mode. Names absent from the map
        /// default to shown, and FREE3D is false so the loop hides Free3D unless it was chosen as
        /// the active Free3D panel.
        /// </summary>
        Dictionary<string, bool> _4DModeOptions = new Dictionary<string, bool>();
        /// <summary>
        /// Index of the first 3D panel in _items; every loop from here to the end touches only the
        /// panels added by GenerateSupportedModeViewModels.
        /// </summary>
        private int _3DModeStartIndex;
        private bool _showLive3D;
        /// <summary>
        /// Panel remembered as active in live mode, set by OnSubPanelActiveChanged or by
        /// UpdatePanelsState.
        /// </summary>
        private IPanel _activeLive3DPanel;
        private Tissue4DFunction _tissue4DFunction;

        public D3ModeViewModel D3
        {
            get
            {
                return FindMode(N.V3D) as D3ModeViewModel;
            }
        }

        public Free3DViewModel Free3D { get; private set; }

        public D3STICModeViewModel Stic
        {
            get
            {
                return FindMode(N.STIC) as D3STICModeViewModel;
            }
        }

        public D4ModeViewModel D4
        {
            get
            {
                return FindMode(N.RT3D) as D4ModeViewModel;
            }
        }
  
        public D4LiveMCutViewModels D4LiveMCut
        {
            get
            {
                return FindMode("MCut") as D4LiveMCutViewModels;
            }
        }


        public D4SRVViewModel D4SRV
        {
            get
            {
                return FindMode("SRV") as D4SRVViewModel;
            }
        }

        
        /// <summary>
        /// False until Initialize finds a Tissue4DFunction on the live visual.
        /// </summary>
        internal bool ShowLive3D
        {
            get 
            {
                return _tissue4DFunction != null && _tissue4DFunction.Show3DPanel;
            }
        }

        public FourDModesContainer(FourDPanelViewModels owner)
        {
            _owner = owner;
            // Each flag is true only when the configured value equals 1; any other value, such as
            // 0 or 2, disables that panel.
            _4DModeOptions["STIC"] =  1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "Spatio Temporal Image Correlation (STIC)");
            _4DModeOptions["RT3D"] =  1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "Real-time grayscale 4D");
            _4DModeOptions["MCut"] =  1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "Tomographic display (Mcut)");            
            _4DModeOptions["SRV"] =  1 == ResourceManager.GetValue<int>("Product-OptionalFeatures", "SRV (Super volume resolution)");
            _4DModeOptions[N.FREE3D] = false;
        }

        /// <summary>
        /// Recomputes panel visibility and activation. In live mode, a probe without 4D support
        /// that Free3DMode accepts gets the Free3D panel, and all other panels are hidden.
        /// Otherwise each panel is shown only if its feature flag and the live-3D request both
        /// hold, and STIC is hidden while its cine display is on. Outside live mode, only the panel
        /// bound to the visual's 3D working mode is shown and activated.
        /// </summary>
        private void UpdatePanelsState()
        {
            bool isLiveVisual = Manager.ScanImage.ActiveVisual is ILiveVisual;
            bool showLive3D = isLiveVisual && ShowLive3D;

            // Forgets a previous Free3D choice so it is decided again below; if the probe no
            // longer qualifies, the first 3D panel becomes the fallback.
            if (_activeLive3DPanel == Free3D)
            {
                _activeLive3DPanel = null;
            }

            Free3DViewModel activeFree3D = null;
            // Example: a live 3D request with a probe lacking Support4DMode but accepted by
            // Free3DMode clears showLive3D, so every panel the loop visits ends up hidden and only
            // Free3D is shown.
            if (showLive3D && !Manager.ActiveVisualProbe.TypeInfo.Support4DMode && Free3DMode.Support(Manager.ActiveVisualProbe))
            {
                showLive3D = false;
                _activeLive3DPanel = Free3D;
                Free3D.IsVisible = true;
                activeFree3D = Free3D;
            }

            if (isLiveVisual)
            {
                for (int i = _3DModeStartIndex; i < _items.Count; i++)
                {
                    var curPanel = _items[i] as D4ModeVMBase;
                    if (curPanel != null && curPanel != activeFree3D)
                    {
                        bool show = false;
                        // TryGetValue leaves show false on a miss, so the miss branch sets it to
                        // true.
                        if (!_4DModeOptions.TryGetValue(curPanel.Name, out show))
                        {
                            show = true;
                        }
                        show &= showLive3D;

                        bool cineOn = false;
                        if (curPanel.Mode != null)
                        {
                            var cineParam = curPanel.Mode.Parameters.TryGetItem(RecordParams.CineControllerDisplayInLive4DModes) as BoolParameter;
                            if (cineParam != null)
                            {
                                cineOn = cineParam.Value;
                            }

                            //stop Stic live
                            if (cineOn && _items[i] is D3STICModeViewModel)
                            {
                                show = false;
                            }
                        }

                        curPanel.IsVisible = show;
                        curPanel.NormalView = PanelViewModeEnum.Up;
                        if (curPanel.Mode != null)
                        {
                            // A leading C marks panels whose cine display is on; for example, a
                            // display name X becomes CX.
                            curPanel.Description = cineOn ? string.Format("C{0}", curPanel.Mode.Meta.DisplayName) : curPanel.Mode.Meta.DisplayName;
                        }
                    }
                }

                if (_activeLive3DPanel == null)
                {
                    // Falls back to the first 3D panel at _3DModeStartIndex, which assumes
                    // GenerateSupportedModeViewModels has already added the panels.
                    _activeLive3DPanel = _items[_3DModeStartIndex];
                }
                if (_activeLive3DPanel != null)
                {
                    // Uses ShowLive3D rather than the local flag, so Free3D is still activated
                    // even though the local flag was cleared for it.
                    _activeLive3DPanel.IsActive = ShowLive3D;
                }
            }
            else
            {
                // Panels match only when Initialize4DModes bound them to this same mode instance
                // from the working modes.
                IMode threeD = Manager.ScanImage.ActiveVisual.WorkingModes.FirstOrDefault(x => x is IThreeD);
                if (threeD != null)
                {
                    for (int i = _3DModeStartIndex; i < _items.Count; i++)
                    {
                        var curPanel = _items[i] as D4ModeVMBase;
                        if (curPanel != null && curPanel.Mode == threeD)
                        {
                            curPanel.IsVisible = true;
                            curPanel.IsActive = true;
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// In live mode the 3D panel is hidden through the Tissue4DFunction, whose state change
        /// then refreshes the panels. Otherwise the B key action is sent through the hardkeyboard
        /// service.
        /// </summary>
        internal void BackToB()
        {
            if (Manager.ScanImage.ActiveVisual is ILiveVisual)
            {
                if (_tissue4DFunction != null)
                {
                    _tissue4DFunction.Show3DPanel = false;
                }
            }
            else
            {
                ServiceManager.Instance.GetService<IHardkeyboardService>().ExecuteAction(ManagedParamIds.KeyboardB);
            }
        }

        public override void Initialize(IProbeManager probeManager)
        {
            base.Initialize(probeManager);
            ILiveVisual liveVisual = probeManager.ScanImage.LiveVisual;

            // The function is read from the live visual, and its StateChanged event drives
            // UpdatePanelsState.
            _tissue4DFunction = liveVisual.SupportedFunctions.TryGetItem(N.Tissue4DFunction) as Tissue4DFunction;
            if (_tissue4DFunction != null)
            {
                _tissue4DFunction.StateChanged += OnLive3DShowUiChanged;
            }
        }

        private void OnLive3DShowUiChanged(object sender, EventArgs e)
        {
            UpdatePanelsState();
        }

        protected override void OnActiveVisualProbeAppChanged(object sender, EventArgs e)
        {
            // Panels are bound to the new visual's modes before the base handler runs and before
            // visibility is recomputed, so UpdatePanelsState sees the current Mode values.
            Initialize4DModes();
            
            base.OnActiveVisualProbeAppChanged(sender, e);

            UpdatePanelsState();                        
        }

        /// <summary>
        /// For each 3D/4D mode type, picks the first instance among the visual's candidate modes
        /// and hands it to the panel with the matching Name. A type with no instance passes null to
        /// its panel.
        /// </summary>
        private void Initialize4DModes()
        {
            IMode tissue3DMode = null;
            IMode freeRoi3DMode = null;
            IMode ticMode = null;
            IMode tissue4DMode = null;
            IMode tissue4DMCutMode = null;
            IMode tissue4DSRVMode = null;
            IMode d3d4Mode = null;

            IVisual visual = Manager.ScanImage.ActiveVisual;
            bool isLiveImage = visual is ILiveVisual;
            // A live visual offers all its available modes; otherwise only the modes currently in
            // use are considered.
            var modesList = isLiveImage ? visual.AvailableModes.ToList() : visual.WorkingModes;
            foreach (var mode in modesList)
            {                
                var threeD = mode as IThreeD;
                // For a non-live visual, 3D modes still in Pre3D are skipped.
                if (!isLiveImage && threeD != null && threeD.InPre3D)
                {
                    continue;
                }

                // The else-if chain assigns each mode to at most one slot, and the null checks
                // keep only the first match of each type. A mode matching several types lands in
                // the earliest slot of this chain.
                if (freeRoi3DMode == null && mode is Free3DMode)
                {
                    freeRoi3DMode = mode;
                }
                else if (tissue3DMode == null && mode is Tissue3DMode)
                {
                    tissue3DMode = mode;
                }
                else if (ticMode == null && mode is TissueSTICMode)
                {
                    ticMode = mode;
                }
                else if (tissue4DMode == null && mode is Tissue4DMode)
                {
                    tissue4DMode = mode;
                }
                else if (tissue4DMCutMode == null && mode is Tissue4DMCutMode)
                {
                    tissue4DMCutMode = mode;
                }
                else if (tissue4DSRVMode == null && mode is Tissue4DSRVMode)
                {
                    tissue4DSRVMode = mode;
                }
                else if (d3d4Mode == null && mode is D3D4Mode)
                {
                    d3d4Mode = mode;
                }
            }

            for (int i = _3DModeStartIndex; i < _items.Count; i++)
            {
                var curVM = _items[i];
                if (curVM.Name == N.V3D)
                {
                    curVM.Initialize(tissue3DMode);
                }
                else if (curVM.Name == N.FREE3D)
                {
                    curVM.Initialize(freeRoi3DMode);
                }
                else if (curVM.Name == N.STIC)
                {
                    curVM.Initialize(ticMode);
                }
                else if (curVM.Name == N.RT3D)
                {
                    curVM.Initialize(tissue4DMode);
                }
                else if (curVM.Name == "MCut")
                {
                    curVM.Initialize(tissue4DMCutMode);
                }
                else if (curVM.Name == "SRV")
                {
                    curVM.Initialize(tissue4DSRVMode);
                }
                else if (curVM.Name == "3D/4D")
                {
                    if (d3d4Mode != null)
                    {
                        curVM.Description = d3d4Mode.Name;
                    }
                    else
                    {
                        curVM.Description = "3D/4D";
                    }
                }
            }

            UpdateControlState();
        }


        protected override void OnActiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            base.OnActiveVisualWorkingModesChanged(sender, e);

            UpdatePanelsState();
        }

        protected override void GenerateSupportedModeViewModels()
        {
            base.GenerateSupportedModeViewModels();
            // Captured before adding, so it indexes the first 3D panel; FindMode and the loops
            // rely on these panels staying at the end of _items.
            _3DModeStartIndex = _items.Count;
            _items.Add(new D3ModeViewModel(this));
            _items.Add(new D3STICModeViewModel(this));
            _items.Add(new D4ModeViewModel(this, "RT3D"));
            _items.Add(new D4LiveMCutViewModels(this));            
            _items.Add(new D4SRVViewModel(this));
            
            // Free3D is also kept in a property because UpdatePanelsState compares panels against
            // it by reference.
            Free3D = new Free3DViewModel(this);
            _items.Add(Free3D);


            // Each added panel builds its child view models and reports activation changes back to
            // this container.
            for (int i = _3DModeStartIndex; i < _items.Count; i++)
            {
                _items[i].InitializeViewModels();
                _items[i].IsActiveChanged += OnSubPanelActiveChanged;
            }
        }

        /// <summary>
        /// Only activations during live mode are remembered; deactivations and non-live changes
        /// leave _activeLive3DPanel unchanged.
        /// </summary>
        private void OnSubPanelActiveChanged(object sender, EventArgs e)
        {
            bool live4D = Manager.ScanImage.ActiveVisual is ILiveVisual;
            IPanel curPanel = (IPanel)sender;
            if (live4D && curPanel.IsActive)
            {
                _activeLive3DPanel = curPanel;
            }
        }

        /// <summary>
        /// Linear search over the 3D panels by Name. It returns null when nothing matches, which
        /// also makes the typed properties such as D3, Stic and D4 return null.
        /// </summary>
        private ModeViewModelBase FindMode(string threeDModeName)
        {
            for (int i = _3DModeStartIndex; i < _items.Count; i++)
            {
                if (_items[i].Name == threeDModeName)
                    return _items[i];
            }

            return null;
        }
    }
}
