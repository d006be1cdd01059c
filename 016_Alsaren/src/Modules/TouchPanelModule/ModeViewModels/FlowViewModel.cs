/*
 * Builds the touch-panel view model for the "Flow" mode: a fixed list of named parameter controls,
 * and rules for which of them show. PreLoadParameters creates each control under a string name,
 * and the typed properties read them back from Paras by that name, so names and keys must match.
 * Some controls come from the parent container instead: FullScreenZoom, TView and SyncDisplay from
 * Parent.Funtions, and the reverse flags from a sibling tissue mode during OnInitialized.
 * UpdateBottomKeys picks the bottom-bar keys by view layout. UpdateControlState sets visibility
 * from the probe service's current image state each time it runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI.CBISync;
using Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters;

#endregion

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels
{
    /// <summary>
    /// Each parameter property is a cast over a shared lookup rather than a stored field, so it
    /// always reflects whatever instance the lookup currently holds.
    /// </summary>
    public class FlowViewModel : ModeViewModelBase
    {
        public UpDownViewModel BaseLine
        {
            // The key must equal the name given in PreLoadParameters; if the stored item is not an
            // UpDownViewModel the cast throws InvalidCastException.
            get { return (UpDownViewModel) Paras["BaseLine"]; }
        }

        public ColorMapChoicesViewModel ColorMap
        {
            get { return (ColorMapChoicesViewModel) Paras["Map"]; }
        }

        public UpDownViewModel FlashReduction
        {
            get { return (UpDownViewModel) Paras["FlashReduction"]; }
        }

        public UpDownViewModel FocusPosition
        {
            get { return (UpDownViewModel) Paras["FocusPosition"]; }
        }

        public UpDownViewModel Persistence
        {
            get { return (UpDownViewModel) Paras["Persistence"]; }
        }

        public UpDownViewModel Frequency
        {
            get { return (UpDownViewModel) Paras["Frequency"]; }
        }

        public BoolViewModel FullScreenZoom
        {
            // Read from the parent's Funtions collection rather than this mode's Paras, so the
            // instance is the container's and is not created in PreLoadParameters.
            get { return (BoolViewModel) Parent.Funtions["FullScreen"]; }
        }

        public BoolViewModel Invert
        {
            get { return (BoolViewModel) Paras["Invert"]; }
        }

        public UpDownViewModel LineDensity
        {
            get { return (UpDownViewModel) Paras["LineDensity"]; }
        }

        public UpDownViewModel PacketSize
        {
            get { return (UpDownViewModel) Paras["PacketSize"]; }
        }

        public UpDownViewModel AcousticPower
        {
            get { return (UpDownViewModel) Paras["AcousticPower"]; }
        }

        public UpDownViewModel PRF
        {
            get { return (UpDownViewModel) Paras["PRF"]; }
        }

        public UpDownViewModel Sensitivity
        {
            get { return (UpDownViewModel) Paras["Sensitivity"]; }
        }

        public UpDownViewModel Smooth
        {
            get { return (UpDownViewModel) Paras["Smooth"]; }
        }

        public UpDownViewModel ColorLevel
        {
            get { return (UpDownViewModel) Paras["ColorLevel"]; }
        }

        public BoolViewModel TView
        {
            get { return (BoolViewModel) Parent.Funtions["FlowTView"]; }
        }

        public BoolViewModel SyncDisplay
        {
            get { return (BoolViewModel) Parent.Funtions["SyncDisplay"]; }
        }

        public UpDownViewModel WallFilter
        {
            get { return (UpDownViewModel)Paras["WallFilter"]; }
        }

        public UpDownViewModel Transparent
        {
            get { return (UpDownViewModel)Paras["Transparent"]; }
        }

        public BoolViewModel AutoFrequencyEnabled
        {
            get { return (BoolViewModel)Paras["AutoFrequencyEnabled"]; }
        }

        /// <summary>
        /// Holds a reference taken from a tissue view model in OnInitialized rather than one built
        /// here; it stays null when no matching tissue mode exists.
        /// </summary>
        private BoolViewModel _lateralReverse;
        public BoolViewModel LateralReverse
        {
            get
            {
                return _lateralReverse;
            }
            set
            {
                // Compares references, so assigning the same instance again raises no
                // PropertyChanged notification.
                if (_lateralReverse == value) return;
                _lateralReverse = value;
                RaisePropertyChanged(() => LateralReverse);
            }
        }
        private BoolViewModel _verticalReverse;
        public BoolViewModel VerticalReverse
        {
            get
            {
                return _verticalReverse;
            }
            set
            {
                if (_verticalReverse == value) return;
                _verticalReverse = value;
                RaisePropertyChanged(() => VerticalReverse);
            }
        }

        /// <summary>
        /// Fixes the mode name to "Flow"; the protected overload lets a derived mode register under
        /// its own name with the same parameter set.
        /// </summary>
        public FlowViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "Flow")
        {
        }

        protected FlowViewModel(ModesContainer rootViewModel, string name)
            : base(rootViewModel, name)
        {
        }
        protected override void OnInitialized()
        {
            // Takes the first item in Parent.Items that is a visible TissueViewModel but not a
            // CBISyncViewModel; item order therefore decides which tissue mode supplies the
            // reverse flags.
            var tissue = Parent.Items.FirstOrDefault(x => x is TissueViewModel && x.IsVisible && !(x is CBISyncViewModel)) as TissueViewModel;
            // Both flags are set before base.OnInitialized runs, so they are already in place
            // during base initialization, or null if no tissue mode matched.
            LateralReverse = tissue != null ? tissue.LateralReverse : null;
            VerticalReverse = tissue != null ? tissue.VerticalReverse : null;

            base.OnInitialized();
        }

        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            // Every name here is a key read by a property above, so renaming one side breaks its
            // property cast. Map binds to RecordParams.FlowMap, PRF and WallFilter share
            // RobutstFloatParamAdapter, and AutoFrequencyEnabled routes changes through
            // RecordParams.ChangeAutoFrequency tagged with ModeTypeEnum.Flow.
            IList<NamedViewModelBase> list = new List<NamedViewModelBase>
                                                 {
                                                     new UpDownViewModel("Persistence"),
                                                     new UpDownViewModel("AcousticPower"),
                                                     new ColorMapChoicesViewModel("Map", this)
                                                         {
                                                             Adapter = new ColorMapAdapter(RecordParams.FlowMap)
                                                         },
                                                     new BoolViewModel("Invert") {Icon = IconEnum.Reverse},
                                                     new UpDownViewModel("BaseLine"),
                                                     new UpDownViewModel("FlashReduction"),
                                                     new UpDownViewModel("LineDensity"),
                                                     new UpDownViewModel("FocusPosition"),
                                                     new UpDownViewModel("Smooth"),
                                                     new UpDownViewModel("Frequency")
                                                         {
                                                             Adapter = new FrequencyAdapter()
                                                         },
                                                    new UpDownViewModel("PRF")
                                                    {
                                                        Adapter =new RobutstFloatParamAdapter(),
                                                    },
                                                    new UpDownViewModel("WallFilter"){
                                                     Adapter =new RobutstFloatParamAdapter()},
                                                    new UpDownViewModel("PacketSize"),
                                                    new UpDownViewModel("ColorLevel"),

                                                    new UpDownViewModel("Sensitivity"),
                                                      new BoolViewModel("AutoFrequencyEnabled")
                                                        {
                                                             Adapter =
                                                                 new AutoFrequencyAdapter(RecordParams.ChangeAutoFrequency, ModeTypeEnum.Flow), Icon = IconEnum.Frequency
                                                         },
                                                    new UpDownViewModel("Transparent")     
                                                 };
            return list;
        }

        public override void UpdateBottomKeys()
        {
            // Cleared first so keys from the previous layout never linger; a NormalView value
            // outside the four cases leaves the bar empty.
            BottomKeys.Clear();
            var list = new List<NamedViewModelBase>();
            switch (NormalView)
            {
                case PanelViewModeEnum.Single:
                case PanelViewModeEnum.Double:
                    // Single and Double layouts show the parent's replay commands followed by
                    // ColorLevel, so ColorLevel always sits last in the bar.
                    foreach (var key in Parent.Visual.ImageRePlayCommands)
                    {
                        list.Add(key);
                    }
                    list.Add(ColorLevel);
                    break;
                case PanelViewModeEnum.Magnified:
                case PanelViewModeEnum.DoubleMagnified:
                    // Magnified layouts replace replay commands with six acquisition keys in this
                    // fixed order.
                    list.Add(Frequency);
                    list.Add(PRF);
                    list.Add(WallFilter);
                    list.Add(PacketSize);
                    list.Add(ColorLevel);
                    list.Add(Sensitivity);
                    break;
            }
            BottomKeys.AddRange(list);
        }

        public override void UpdateControlState()
        {
            // The base state is applied first so the visibility rules below take precedence over
            // it.
            base.UpdateControlState();
            // The probe manager is fetched on every call, so the flags below describe the image at
            // call time, not at construction.
            IProbeManager manager = ServiceManager.Instance.GetService<IProbeManager>();
            IScanImage image = manager.ScanImage;
            // Live means the active visual is the live visual and that live visual is not frozen.
            bool isLiveVisual = image.ActiveVisual == image.LiveVisual && !image.LiveVisual.Freezed;
            bool isFrozeVisual = image.ActiveVisual.State == VisualStates.TissueFreeze;
            bool hasActiveProbe = manager.ActiveVisualProbe != null;
            IMode currentFlow = image.ActiveVisual.Flow;
            // True when a flow mode exists and its name differs from N.PDI.
            bool isUsedFlow = currentFlow != null && currentFlow.Name != N.PDI && currentFlow.Name != N.PDI;
            // A flow named N.TVM counts in both isFMode and isPWMode, so it triggers both sets of
            // hiding rules.
            bool isFMode = currentFlow != null && (currentFlow.Name == N.FM || currentFlow.Name == N.TVM);
            bool isPWMode = currentFlow != null && (currentFlow.Name == N.TVI || currentFlow.Name == N.TVM);
            bool isPDMode = currentFlow != null && currentFlow.Name == N.TDI;
            // Every rule requires an active probe, so with no probe all of these controls hide.
            Invert.IsVisible = hasActiveProbe && isUsedFlow;
            BaseLine.IsVisible = hasActiveProbe && isUsedFlow && !isPDMode;
            // These acquisition controls need a live, unfrozen visual and stay hidden during
            // review.
            FocusPosition.IsVisible = AcousticPower.IsVisible = Frequency.IsVisible = PRF.IsVisible = PacketSize.IsVisible = hasActiveProbe && isLiveVisual && !isFrozeVisual;
            // For example, with a probe, a live unfrozen visual and flow N.TVM, Frequency, PRF and
            // PacketSize show, but Sensitivity, Smooth, LineDensity, Persistence, WallFilter and
            // FlashReduction all hide.
            Sensitivity.IsVisible = hasActiveProbe && isLiveVisual && !isFrozeVisual && !isPWMode;
            Smooth.IsVisible = LineDensity.IsVisible = hasActiveProbe && isLiveVisual && !isFrozeVisual && !isFMode;
            Persistence.IsVisible = hasActiveProbe && !isFMode;
            // Transparent depends only on the probe, so it stays available on frozen images and
            // with any flow name.
            Transparent.IsVisible = hasActiveProbe;
            // WallFilter alone also checks currentFlow directly, hiding when no flow mode exists
            // even on a live visual.
            WallFilter.IsVisible = hasActiveProbe && isLiveVisual && !isFrozeVisual && currentFlow != null && !isPWMode && !isPDMode;
            FlashReduction.IsVisible = hasActiveProbe && !isPWMode && !isPDMode;
        }
    }
}
