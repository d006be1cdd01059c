/*
 * Holds the touch-panel view model for each supported mode, one per registered provider, and keeps
 * them in step with the probe manager's scan image. The constructor registers the providers and
 * creates the visual, universal command and function view models. Initialize must then supply the
 * probe manager before the container is activated. Changes to the working modes bind each
 * provider's view model to a matching mode. Changes to the visual state switch the panels between
 * live and frozen views. Changes to the probe application toggle the universal command buttons.
 * Most handlers end by refreshing the control state of the visible mode view models.
 */
using Convert = System.Convert;
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Presentation.ViewModels.TouchPanel.ModeViewModels.Providers;
using Alsaren.Infrastructure;
using System.Windows.Controls;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.SpecificImpl.Functions.CBISync;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels
{
    /// <summary>
    /// used for placeholder
    /// </summary>
    public class ModesContainer : ActivableViewModel
    {

        #region Private Members
        /// <summary>
        /// This is null until Initialize runs; OnIsActiveChanged and the handlers dereference it,
        /// so Initialize must come before activation.
        /// </summary>
        private IProbeManager _manager;
        /// <summary>
        /// It is filled together with _items by RegisterModeViewModelProvider, so a provider and
        /// its view model sit at the same position.
        /// </summary>
        private readonly IList<IModeViewModelProvider> _providers;

        protected readonly NamedList<ModeViewModelBase> _items;
        private readonly int _mainWindowLayoutSolution;

        private ModeViewModelBase _activeItem;

        private readonly CBISyncDisplayFunction _cbiSyncDisplayFunction;
        #endregion

        #region Properties

        public VisualViewModel Visual { get; private set; }
        public UniversalCommands UniversalCommands { get; private set; }
        public FunctionViewModels Funtions { get; private set; }
        public INamedList<ModeViewModelBase> Items { get { return _items; } }
        #endregion

        #region Shadow to TouchPanelModuleController
        protected IProbeManager Manager { get { return _manager; } }
        #endregion

        #region ActiveItem
        /// <summary>
        /// Gets/sets the active item in the container.
        /// </summary>
        /// <returns>The active item in the container.</returns>
        public ModeViewModelBase ActiveItem
        {
            get { return _activeItem; }
            // It accepts only null or an already active view model; an inactive value is ignored
            // without error, and setting the current value raises no change notification.
            internal set
            {
                if (_activeItem != value)
                {
                    if (value == null || (value.IsActive))
                    {
                        _activeItem = value;
                        RaisePropertyChanged(() => ActiveItem);
                    }
                }
            }
        }
        #endregion
        #region Constructors
        public ModesContainer()
        {
            // The generator registers the providers of the supported modes (a derived container
            // adds its own after them); their pages read the function buttons, made before.
            _mainWindowLayoutSolution = Convert.ToInt32(ResourceManager.AppSettings("WindowLayout", "MainWindowLayoutSolution", "2"));
            _providers = new List<IModeViewModelProvider>();
            _items = new NamedList<ModeViewModelBase>();
            Visual = new VisualViewModel();
            UniversalCommands = new UniversalCommands();
            Funtions = new FunctionViewModels(this);
            // This is a virtual call from the constructor, so a derived override runs before the
            // derived class's own constructor body and cannot rely on fields set there.
            GenerateSupportedModeViewModels();
        }

        /// <summary>
        /// Explicit initialize is the key for serveal modules placeholder
        /// </summary>
        /// <param name="manager"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public virtual void Initialize(IProbeManager manager)
        {
            if (manager == null)
            {
                throw new ArgumentNullException("manager", string.Format("Can't initialze ModesPanelRootViewModel from null reference ProbeManager!"));
            }

            _manager = manager;
            Funtions.Initialize(manager);
            Visual.Initialize(manager);
            // This subscription lasts for the container's lifetime, unlike the two that
            // OnIsActiveChanged adds and removes.
            _manager.ScanImage.ActiveVisualWorkingModesChanged += (OnActiveVisualWorkingModesChanged);
        }

        #endregion

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                _manager.ScanImage.ActiveVisualStateChanged += OnActiveVisualStateChanged;
                _manager.ScanImage.ActiveVisualProbeApplicationChanged += OnActiveVisualProbeAppChanged;

                // Events raised while the container was inactive were not received, so all three
                // handlers run at once to catch up with the current state.
                OnActiveVisualStateChanged(this, EventArgs.Empty);
                OnActiveVisualProbeAppChanged(this, EventArgs.Empty);
                // The arguments are built from the live visual, but the handler ignores them and
                // reads the active visual's working modes itself.
                OnActiveVisualWorkingModesChanged(_manager.ScanImage, new CollectionChangedArgs<IMode>(_manager.ScanImage.LiveVisual.WorkingModes, null));
            }
            else
            {
                _manager.ScanImage.ActiveVisualStateChanged -= OnActiveVisualStateChanged;
                _manager.ScanImage.ActiveVisualProbeApplicationChanged -= OnActiveVisualProbeAppChanged;
            }
        }

        protected virtual void OnActiveVisualProbeAppChanged(object sender, EventArgs e)
        {
            IVisual activeVisual = _manager.ScanImage.ActiveVisual;
            // The body pattern button shows only when there is an active visual that has a probe
            // and is not a special replay visual; comments need only a visual with a probe.
            UniversalCommands["BodyPattern"].IsVisible = activeVisual != null && !(activeVisual is ISpecialReplayVisual) && activeVisual.Probe != null;
            UniversalCommands["Comments"].IsVisible = activeVisual != null && activeVisual.Probe != null;
            // Measure is hidden on every probe application change.
            UniversalCommands["Measure"].IsVisible = false;

            UpdateControlState();
        }

        protected virtual void OnActiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            IVisual activeVisual = _manager.ScanImage.ActiveVisual;
            ISpecialReplayVisual specialVisual = activeVisual as ISpecialReplayVisual;
            IList<IMode> newWorkingModes = activeVisual.WorkingModes;
            if (specialVisual != null)
            {
                // In special replay every provider, including additional panels, is reset with a
                // null mode before one special view model is turned on.
                foreach (var provider in _providers)
                {
                    ModeViewModelBase viewModel = provider.GetModeViewModel(this);
                    viewModel.Initialize(null/*Currently multi-frame and special replay not support special mode*/);
                }

                IMode mode = specialVisual.WorkingModes.FirstOrDefault();
                if (mode != null)
                {
                    // Only providers that are ISpecialModeViewModelProvider are considered, and
                    // the first one that matches the visual's first working mode wins; if none
                    // matches, nothing is activated.
                    IModeViewModelProvider provider = (from x in _providers
                             where x is ISpecialModeViewModelProvider
                             where x.Match(mode)
                             select x).FirstOrDefault();
                    if (provider != null)
                    {
                        ModeViewModelBase specialModeViewModel = provider.GetModeViewModel(this);
                        if (specialModeViewModel != null)
                        {
                            specialModeViewModel.IsEnabled = true;
                            specialModeViewModel.IsVisible = true;
                            specialModeViewModel.IsActive = true;
                            specialModeViewModel.UpdateBottomKeys();
                        }
                    }
                }
            }
            else
            {
                foreach (var provider in _providers)
                {
                    // Additional panels are skipped here, so their view models are not
                    // re-initialized on a working-mode change.
                    if (provider is IAdditionalPanel) continue;
                    ModeViewModelBase viewModel = provider.GetModeViewModel(this);
                    // The provider gets the first working mode it matches, or null if the visual
                    // has none it matches.
                    IMode mode = newWorkingModes.FirstOrDefault(x => provider.Match(x));
                    viewModel.Initialize(mode);

                    // The mode is read back from the view model after Initialize rather than taken
                    // from the value passed in.
                    mode = viewModel.Mode;
                    // This branch only ever sets IsActive to true; it never clears it.
                    if (mode != null)
                    {
                        //因为一个模式的ViewModel对应于多种Mode，比如M模式对应于TwoD和MMode
                        //所以有必要过滤掉非Active的模式
                        if (mode.Active)
                        {
                            /*when ecg port has connected before openning 2d but multiframe, need to activate this ecgviewmodel*/
                            viewModel.IsActive = true;
                        }
                    }
                }
            }

            // Once the modes are bound, visible view models recompute their controls.
            UpdateControlState();
        }

        private void OnActiveVisualStateChanged(object sender, EventArgs e)
        {
            // Live, TissueFreeze and TissueUpdating count as live; FreezedCine and FreezedSingle
            // count as frozen; any other state leaves the panels as they are.
            BaseState state = _manager.ScanImage.ActiveVisual.State;
            if (state == VisualStates.Live || state == VisualStates.TissueFreeze || state == VisualStates.TissueUpdating)
            {
                // Only visible items whose LiveView is Default are switched; hidden ones keep
                // their state until a later change.
                foreach (var item in Items.Where(x => x.LiveView == PanelViewModeEnum.Default))
                {
                    if (item.IsVisible)
                    {
                        // The filter above guarantees LiveView is Default, so this sets NormalView
                        // back to Default.
                        item.NormalView = item.LiveView;
                        item.State = ModePanelStates.Live;
                        item.UpdateControlState();
                    }
                }
            }
            else if (state == VisualStates.FreezedCine || state == VisualStates.FreezedSingle)
            {
                foreach (var item in Items.Where(x => x.LiveView == PanelViewModeEnum.Default))
                {
                    if (item.IsVisible)
                    {
                        // Frozen images show these panels in full screen with the frozen state.
                        item.NormalView = PanelViewModeEnum.FullScreen;
                        item.State = ModePanelStates.Freezed;
                        item.UpdateControlState();
                    }
                }
            }
        }

        /// <summary>
        /// Hidden view models are skipped, so their controls are refreshed only when they are
        /// visible again.
        /// </summary>
        protected void UpdateControlState()
        {
            foreach (var model in Items)
            {
                if (model.IsVisible)
                {
                    model.UpdateControlState();
                }
            }
        }

        /// <summary>
        /// Generate
        /// </summary>
        protected virtual void GenerateSupportedModeViewModels()
        {
            // Only _items is cleared here; _providers is still empty when the constructor calls
            // this.
            _items.Clear();
            RegisterModeViewModelProvider(new Providers.TissueViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Presentation.ViewModels.TouchPanel.CBI.CBISync.CBISyncViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Presentation.ViewModels.TouchPanel.CBI.TherapyI.TherapyIViewModelProvider());
            RegisterModeViewModelProvider(new Providers.FlowViewModelProvider());
            RegisterModeViewModelProvider(new Providers.DopplerViewModelProvider());
            RegisterModeViewModelProvider(new Providers.MModeViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Presentation.ViewModels.TouchPanel.PWV.PWVViewModelProvider());
            RegisterModeViewModelProvider(new EI.EIViewModelProvider());
            RegisterModeViewModelProvider(new TraceMode.TraceViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Modules.CBI.View.CBIViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Presentation.ViewModels.TouchPanel.PreDoppler.PreDopplerViewModelProvider());
            RegisterModeViewModelProvider(new PView.PViewViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Modules.RFExport.ViewModels.RfExportViewModelProvider());
            RegisterModeViewModelProvider(new Tutorials.TutorialsViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Modules.Img.View.ViewModels.ImgViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Modules.Avi.View.ViewModels.AviViewModelProvider());
            RegisterModeViewModelProvider(new Alsaren.Modules.Dicom.View.ViewModels.DicomViewModelProvider());
        }

        public void UpdateViewModelsState()
        { }

        public void RegisterModeViewModelProvider(IModeViewModelProvider provider)
        {
            // The view model is added before its provider, so both lists grow in step, and the
            // container's Items show each mode in registration order.
            _items.Add(provider.GetModeViewModel(this));
            _providers.Add(provider);
        }
    }
}
