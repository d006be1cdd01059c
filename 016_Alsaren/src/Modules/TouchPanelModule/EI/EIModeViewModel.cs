/*
 * Touch panel view model for the EI imaging mode: it registers the mode's adjustable parameters,
 * exposes them as typed properties, and decides which of them show as bottom keys and which are
 * visible. PreLoadParameters supplies the controls, and the typed properties read them back from
 * the Paras dictionary by key, casting to the concrete type, while three toggles come from the
 * parent's Funtions instead. UpdateControlState recomputes visibility from the probe manager's
 * current scan image, so visibility only reflects the state at the time of the last call. The Save
 * command asks for confirmation before storing the current application's parameters.
 */
using Alsaren.Models.SpecificImpl.Modes;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.TouchPanelModule.EI
{
    public class EIModeViewModel : ModeViewModelBase
    {
        public CommandBase Save { get; private set; }
        /// <summary>
        /// Built for the EI mode name; the Save button is shown only when a probe service exists,
        /// that service does not show the probe application, and its ShowSaveButton flag is set,
        /// all read once here.
        /// </summary>
        public EIModeViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, N.EI)
        {
            var service = ServiceManager.Instance.GetService<IProbeService>();
            Save = new ButtonCommand("Save", OnEISave){Icon = IconEnum.ProbeNotesSave, IsVisible = service != null && !(service.ShowProbeApplication) && service.ShowSaveButton};
        }

        /// <summary>
        /// Each accessor looks up Paras by key on every read and casts; the cast throws
        /// InvalidCastException if the entry stored under that key is of another type.
        /// </summary>
        public UpDownViewModel BaseLine { get { return (UpDownViewModel)Paras["BaseLine"]; } }
        public ColorMapChoicesViewModel ColorMap { get { return (ColorMapChoicesViewModel)Paras["Map"]; } }
        public UpDownViewModel FlashReduction { get { return (UpDownViewModel)Paras["FlashReduction"]; } }
        public UpDownViewModel FocusPosition { get { return (UpDownViewModel)Paras["FocusPosition"]; } }
        public UpDownViewModel Persistence { get { return (UpDownViewModel)Paras["Persistence"]; } }
        public UpDownViewModel Frequency { get { return (UpDownViewModel)Paras["Frequency"]; } }
        /// <summary>
        /// Unlike the mode parameters, this toggle is read from the parent container's Funtions, so
        /// it belongs to the parent container rather than to this mode.
        /// </summary>
        public BoolViewModel FullScreenZoom { get { return (BoolViewModel)Parent.Funtions["FullScreen"]; } }
        public BoolViewModel Invert { get { return (BoolViewModel)Paras["Invert"]; } }
        public UpDownViewModel LineDensity { get { return (UpDownViewModel)Paras["LineDensity"]; } }
        public UpDownViewModel PacketSize { get { return (UpDownViewModel)Paras["PacketSize"]; } }
        public UpDownViewModel AcousticPower { get { return (UpDownViewModel)Paras["AcousticPower"]; } }
        public UpDownViewModel PRF { get { return (UpDownViewModel)Paras["PRF"]; } }
        public UpDownViewModel Sensitivity { get { return (UpDownViewModel)Paras["Sensitivity"]; } }
        public UpDownViewModel Smooth { get { return (UpDownViewModel)Paras["Smooth"]; } }
        public UpDownViewModel ColorLevel { get { return (UpDownViewModel)Paras["ColorLevel"]; } }
        public BoolViewModel TView { get { return (BoolViewModel)Parent.Funtions["TView"]; } }
        public BoolViewModel SyncDisplay { get { return (BoolViewModel)Parent.Funtions["SyncDisplay"]; } }
        public UpDownViewModel WallFilter { get { return (UpDownViewModel)Paras["WallFilter"]; } }
        public BoolViewModel AutoFrequencyEnabled { get { return (BoolViewModel)Paras["AutoFrequencyEnabled"]; } }

        public UpDownViewModel Transparent { get { return (UpDownViewModel)Paras["Transparent"]; } }
        public UpDownViewModel WinSize { get { return (UpDownViewModel)Paras["WinSize"]; } }
        public UpDownViewModel OverLap { get { return (UpDownViewModel)Paras["OverLap"]; } }
        public UpDownViewModel SoftCompress { get { return (UpDownViewModel)Paras["SoftCompress"]; } }
        public UpDownViewModel HardCompress { get { return (UpDownViewModel)Paras["HardCompress"]; } }
        public UpDownViewModel DynamicRange { get { return (UpDownViewModel)Paras["DynamicRange"]; } }

        /// <summary>
        /// Builds the full set of EI controls in a fresh list on each call; ColorMap gets a
        /// ColorMapAdapter bound to RecordParams.ColorIndex, Frequency a FrequencyAdapter, and
        /// AutoFrequencyEnabled an adapter tied to its RecordParams value and the EI mode type.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            var list = new List<NamedViewModelBase>()
                           {
                    new UpDownViewModel(N.Persistence),
                    new UpDownViewModel(N.AcousticPower),
                    new BoolViewModel(N.Invert) { Icon = IconEnum.Invert }, 
                    new UpDownViewModel(N.BaseLine),
                    new UpDownViewModel(N.FlashReduction),
                    new UpDownViewModel(N.LineDensity),
                    new UpDownViewModel(N.FocusPosition),
                    new UpDownViewModel(N.Smooth), 
                    new ColorMapChoicesViewModel(N.Map, this) { Adapter = new ColorMapAdapter(RecordParams.ColorIndex) },
                    new UpDownViewModel(N.Frequency){Adapter = new FrequencyAdapter()},
                    new UpDownViewModel(N.PRF), 
                    new UpDownViewModel(N.WallFilter), 
                    new UpDownViewModel(N.PacketSize), 
                    new UpDownViewModel(N.ColorLevel), 

                    new UpDownViewModel(N.Sensitivity),
                    new BoolViewModel(N.AutoFrequencyEnabled){Adapter = new AutoFrequencyAdapter(RecordParams.AutoFrequencyEnabled, ModeTypeEnum.EI), Icon = IconEnum.AutoFrequency},
                    new UpDownViewModel(N.Transparent), 
                    new UpDownViewModel(N.WinSize), 
                    new UpDownViewModel(N.OverLap), 

                    new UpDownViewModel(N.SoftCompress),
                    new UpDownViewModel(N.HardCompress),
                    new UpDownViewModel(N.DynamicRange)
                           };
            return list;
        }

        /// <summary>
        /// Rebuilds BottomKeys from scratch for the current NormalView; any view other than the
        /// four handled cases leaves BottomKeys empty.
        /// </summary>
        public override void UpdateBottomKeys()
        {
            BottomKeys.Clear();

            var list = new List<NamedViewModelBase>();
            switch (NormalView)
            {
                // With the display off or partially on, the keys are the visual's image replay
                // commands, in their own order, followed by DynamicRange.
                case PanelViewModeEnum.MenuOnDisplayOff:
                case PanelViewModeEnum.MenuOnDisplayPartiallyOn:
                    foreach (var commandBase in Parent.Visual.ImageRePlayCommands)
                    {
                        list.Add(commandBase);
                    }
                    list.Add(DynamicRange);
                    break;
                case PanelViewModeEnum.MenuOnSidebarOn:
                // In sidebar and hybrid views, six acquisition parameters are shown in this fixed
                // order.
                case PanelViewModeEnum.MenuOnHybrid:
                    list.Add(Frequency);
                    list.Add(FocusPosition);
                    list.Add(WinSize);
                    list.Add(OverLap);
                    list.Add(DynamicRange);
                    list.Add(Sensitivity);
                    break;
            }

            BottomKeys.AddRange(list);
        }

        /// <summary>
        /// Base state is updated first, then this method overrides the visibility of the
        /// EI-specific controls from the probe manager's current scan image.
        /// </summary>
        public override void UpdateControlState()
        {
            base.UpdateControlState();

            // Get Current Images
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            IScanImage scanImage = probeManager.ScanImage;
            // Live means the active visual is the live visual and that visual is not frozen; for
            // example, a frozen live visual counts as not live.
            bool isCurrentLiveVideo = (scanImage.ActiveVisual == scanImage.LiveVisual) && (!scanImage.LiveVisual.Freezed);
            bool isCurrentFreezeVideo = scanImage.ActiveVisual.State == VisualStates.TissueFreeze;
            bool probChanelExists = probeManager.ActiveVisualProbe != null;
            IMode visualFlow = scanImage.ActiveVisual.Flow;
            // True only when a flow mode is active and its name is neither PDI nor TDI, so a
            // missing flow hides Invert and BaseLine.
            bool isEIMode = visualFlow != null && visualFlow.Name != N.PDI && visualFlow.Name != N.TDI;
            Invert.IsVisible = BaseLine.IsVisible = probChanelExists && isEIMode;
            bool tissueTimeMotionExists = scanImage.ActiveVisual.TissueTimeMotion != null;
            // These seven controls need a probe, live video and an active visual that is not in
            // TissueFreeze; WallFilter is assigned again below, so only its later condition takes
            // effect.
            FocusPosition.IsVisible = AcousticPower.IsVisible = Frequency.IsVisible = PRF.IsVisible = WallFilter.IsVisible =
                                                                                      PacketSize.IsVisible =
                                                                                      Sensitivity.IsVisible =
                                                                                      probChanelExists &&
                                                                                      isCurrentLiveVideo &&
                                                                                      !isCurrentFreezeVideo;

            // LineDensity and Persistence are also hidden whenever the active visual has a tissue
            // time motion view.
            LineDensity.IsVisible = Persistence.IsVisible = probChanelExists && isCurrentLiveVideo && !isCurrentFreezeVideo && !tissueTimeMotionExists;
            // WallFilter's final visibility adds that a flow mode is present and is not named TVI,
            // on top of the live-video conditions.
            WallFilter.IsVisible = probChanelExists && isCurrentLiveVideo && !isCurrentFreezeVideo && visualFlow != null && visualFlow.Name != N.TVI;
        }

        /// <summary>
        /// Saves the current application's parameters after the user confirms; without a message
        /// box service nothing is shown and nothing is saved.
        /// </summary>
        private void OnEISave(object arg)
        {
            MessageBoxResultExtend result = MessageBoxResultExtend.Cancel;
            IMessageBoxService msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (msgService == null)
                return;
            string title = TranslateHelper.Translate("Warning");
            string msg = TranslateHelper.Translate("ConfirmSave");
            result = msgService.ShowMessageBox(title, msg, MessageBoxButtonEnum.OKCancel);
            // Only an explicit OK continues; Cancel or any other result leaves the parameters
            // unsaved.
            if (result != MessageBoxResultExtend.OK)
                return;
            var parametersService = ServiceManager.Instance.GetService<IParametersService>();
            if (parametersService != null)
            {
                // When no probe is set, or the probe has no application, the save is skipped
                // silently.
                ApplicationInfo applicationInfo =
                    Mode.Probe != null ? Mode.Probe.Application : null;
                if (applicationInfo != null)
                {
                    // The context carries both the application's Id and its OriginalId.
                    parametersService.SaveApplicationParameters(new ParamsApplicationContext(applicationInfo.Id, applicationInfo.OriginalId));
                }
            }
        }
    }
}
