/*
 * Drives the Doppler mode's touch panel. It exposes each Doppler parameter control by looking it
 * up by string key in Paras, and those keys match the names given when PreLoadParameters builds
 * the controls. UpdateBottomKeys fills the bottom key row according to the current panel view
 * mode. UpdateControlState shows or hides the power, frequency, PRF, wall filter, audio volume and
 * sample volume controls. It decides this from probe presence, live or frozen state, the active
 * Doppler mode and the replay-audio option.
 */
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.TouchPanelModule.ModeViewModels
{
    /// <summary>
    /// Doppler mode page whose typed properties all cast entries of the shared Paras or
    /// Parent.Funtions collections, so a key or type mismatch surfaces as a failed lookup or cast
    /// at access time.
    /// </summary>
    public class DopplerViewModel : ModeViewModelBase
    {
        public UpDownViewModel AngleCorrect
        {
            get
            {
                return (UpDownViewModel) this.Paras["AngleCorrect"];
            }
        }

        public UpDownViewModel AudioVolume
        {
            get
            {
                return (UpDownViewModel) this.Paras["AudioVolume"];
            }
        }

        public ChoicesViewModel AutoTrace
        {
            get
            {
                return (ChoicesViewModel) this.Paras["AutoTrace"];
            }
        }

        public UpDownViewModel BaseLine
        {
            get
            {
                return (UpDownViewModel) this.Paras["BaseLine"];
            }
        }

        public ColorMapChoicesViewModel ColorMap
        {
            get
            {
                // The key here is "Map" rather than the property name, matching the
                // ColorMapChoicesViewModel created in PreLoadParameters.
                return (ColorMapChoicesViewModel) this.Paras["Map"];
            }
        }

        public ChoicesViewModel DisplayFormat
        {
            get
            {
                return (ChoicesViewModel) this.Paras["DisplayFormat"];
            }
        }

        public UpDownViewModel DynamicRange
        {
            get
            {
                return (UpDownViewModel) this.Paras["DynamicRange"];
            }
        }

        public UpDownViewModel Frequency
        {
            get
            {
                return (UpDownViewModel) this.Paras["Frequency"];
            }
        }

        public BoolViewModel Invert
        {
            get
            {
                return (BoolViewModel) this.Paras["Invert"];
            }
        }

        public UpDownViewModel PowerOutput
        {
            get
            {
                // The key is "AcousticPower", not "PowerOutput"; renaming either side alone breaks
                // the lookup.
                return (UpDownViewModel) this.Paras["AcousticPower"];
            }
        }

        public UpDownViewModel PRF
        {
            get
            {
                return (UpDownViewModel) this.Paras["PRF"];
            }
        }

        public UpDownViewModel Rejection
        {
            get
            {
                // Rejection is backed by the "GrayFilter" parameter.
                return (UpDownViewModel) this.Paras["GrayFilter"];
            }
        }

        public UpDownViewModel SampleVolume
        {
            get
            {
                return (UpDownViewModel) this.Paras["SampleVolume"];
            }
        }

        public UpDownViewModel SLInterval
        {
            get
            {
                // SLInterval is backed by the "SpectrumOptimize" parameter.
                return (UpDownViewModel) this.Paras["SpectrumOptimize"];
            }
        }

        public UpDownViewModel SweepSpeed
        {
            get
            {
                return (UpDownViewModel) this.Paras["SweepSpeed"];
            }
        }

        public Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.DualBoolViewModel ASEOrientation
        {
            get
            {
                // DualBoolViewModel comes from a different namespace than the other control types,
                // so it is written fully qualified.
                return (Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.DualBoolViewModel) this.Paras["ASEOrientation"];
            }
        }

        public Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.DualBoolViewModel TraceMode
        {
            get
            {
                return (Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.DualBoolViewModel)this.Paras["TraceMode"];
            }
        }

        public UpDownViewModel TraceSensitive
        {
            get
            {
                // The key contains a space, exactly as it is spelled in PreLoadParameters.
                return (UpDownViewModel) this.Paras["Trace Sensitive"];
            }
        }

        public BoolViewModel TriplexDuplex
        {
            get
            {
                // Unlike the other properties this reads the parent's function set under "Duplex",
                // not this mode's Paras, so it is not created by PreLoadParameters.
                return (BoolViewModel) this.Parent.Funtions["Duplex"];
            }
        }

        public UpDownViewModel WallFilter
        {
            get
            {
                return (UpDownViewModel) this.Paras["WallFilter"];
            }
        }

        public BoolViewModel AutoFrequencyEnabled
        {
            get
            {
                return (BoolViewModel) this.Paras["AutoFrequencyEnabled"];
            }
        }

        public UpDownViewModel HeartCycle
        {
            get
            {
                return (UpDownViewModel)this.Paras["HeartCycle"];
            }
        }

        /// <summary>
        /// Registers this page with the container under the mode name "Doppler".
        /// </summary>
        public DopplerViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, "Doppler")
        {
        }

        /// <summary>
        /// Builds every control this page uses; each name passed to a constructor is the key the
        /// properties above look up. Adapters attached to some entries bind them to stored record
        /// parameters such as the Doppler color map, audio volume, trace mode and display format.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            List<NamedViewModelBase> namedViewModelBaseList = new List<NamedViewModelBase>() { (NamedViewModelBase) new BoolViewModel("Invert")
              {
                Icon = Alsaren.Infrastructure.Enums.IconEnum.DopplerInvert
              }, (NamedViewModelBase) new ColorMapChoicesViewModel("Map", this)
              {
                Adapter = (Alsaren.Infrastructure.ViewModelAdapters.IViewModelAdapter) new ColorMapAdapter(RecordParams.DopplerColorMap)
              }, (NamedViewModelBase) new UpDownViewModel("AcousticPower"), (NamedViewModelBase) new UpDownViewModel("GrayFilter"), (NamedViewModelBase) new UpDownViewModel("Trace Sensitive"), (NamedViewModelBase) new UpDownViewModel("DynamicRange"), (NamedViewModelBase) new UpDownViewModel("AudioVolume")
              {
                // Audio volume is tied to its own Doppler record parameter through
                // AudioVolumeAdapter rather than using a plain up/down value.
                Adapter = (Alsaren.Infrastructure.ViewModelAdapters.IViewModelAdapter) new AudioVolumeAdapter(RecordParams.DopplerAudioVolume)
              }, (NamedViewModelBase) new UpDownViewModel("SweepSpeed"), (NamedViewModelBase) new UpDownViewModel("SpectrumOptimize"), (NamedViewModelBase) new ChoicesViewModel("AutoTrace", false), (NamedViewModelBase) new Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.DualBoolViewModel("TraceMode", RecordParams.DopplerTraceMode, "Both", "Off"), (NamedViewModelBase) new Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.DualBoolViewModel("ASEOrientation", RecordParams.DopplerASEOrientation, "Both", null), (NamedViewModelBase) new ChoicesViewModel("DisplayFormat", false)
              {
                Adapter = (Alsaren.Infrastructure.ViewModelAdapters.IViewModelAdapter) new DisplayFormatAdapter(RecordParams.DopplerDisplayFormat)
              }, (NamedViewModelBase) new UpDownViewModel("Frequency")
              {
                Adapter = (Alsaren.Infrastructure.ViewModelAdapters.IViewModelAdapter) new Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters.FrequencyAdapter()
              }, (NamedViewModelBase) new UpDownViewModel("PRF")
              {
                // PRF and wall filter both use RobutstFloatParamAdapter, each with its own
                // instance.
                Adapter = (Alsaren.Infrastructure.ViewModelAdapters.IViewModelAdapter) new RobutstFloatParamAdapter()
              }, (NamedViewModelBase) new UpDownViewModel("WallFilter")
              {
                Adapter = (Alsaren.Infrastructure.ViewModelAdapters.IViewModelAdapter) new RobutstFloatParamAdapter()
              }, (NamedViewModelBase) new UpDownViewModel("BaseLine"), (NamedViewModelBase) new UpDownViewModel("AngleCorrect"), (NamedViewModelBase) new UpDownViewModel("SampleVolume"), (NamedViewModelBase) new BoolViewModel("AutoFrequencyEnabled")
              {
                // The auto-frequency switch is bound to the CWD auto-frequency record parameter
                // and to ModeTypeEnum.CWD, not to a PW-specific setting.
                Adapter = (Alsaren.Infrastructure.ViewModelAdapters.IViewModelAdapter) new AutoFrequencyAdapter(RecordParams.CWDAutoFrequencyEnabled, ModeTypeEnum.CWD),
                Icon = Alsaren.Infrastructure.Enums.IconEnum.AutoFrequency
             }, (NamedViewModelBase) new UpDownViewModel("HeartCycle")};
            return (IList<NamedViewModelBase>) namedViewModelBaseList;
        }

        public override void UpdateBottomKeys()
        {
            // Clearing first ensures keys from the previous view mode do not remain alongside the
            // new ones.
            this.BottomKeys.Clear();
            List<NamedViewModelBase> namedViewModelBaseList = new List<NamedViewModelBase>();
            // Only the four listed view modes add keys; any other mode leaves the list empty, so
            // the bottom row ends up with no keys.
            switch (this.NormalView)
            {
                case PanelViewModeEnum.Small:
                case PanelViewModeEnum.FreezeLargeFun:
                    // The row always has six slots, with null as an empty slot. Here indices 0–2
                    // are null, index 3 is BaseLine and indices 4–5 are null, so BaseLine keeps
                    // the same position it has in the full layout below.
                    for (int index = 0; index < 3; ++index)
                        namedViewModelBaseList.Add((NamedViewModelBase)null);
                    namedViewModelBaseList.Add((NamedViewModelBase)this.BaseLine);
                    for (int index = 4; index < 6; ++index)
                        namedViewModelBaseList.Add((NamedViewModelBase)null);
                    break;
                case PanelViewModeEnum.SmallFun:
                case PanelViewModeEnum.FreezeFuns:
                    // Full layout, in slot order: Frequency, PRF, WallFilter, BaseLine, PWSteer,
                    // SampleVolume.
                    namedViewModelBaseList.Add((NamedViewModelBase) this.Frequency);
                    namedViewModelBaseList.Add((NamedViewModelBase) this.PRF);
                    namedViewModelBaseList.Add((NamedViewModelBase) this.WallFilter);
                    namedViewModelBaseList.Add((NamedViewModelBase) this.BaseLine);
                    // PWSteer comes from the parent's function set rather than this mode's
                    // parameters.
                    namedViewModelBaseList.Add(this.Parent.Funtions.TryGetFuntions("PWSteer"));
                    namedViewModelBaseList.Add((NamedViewModelBase) this.SampleVolume);
                    break;
            }
            // Adds the slots in order, nulls included, so each control lands at a fixed key
            // position.
            this.BottomKeys.AddRange<NamedViewModelBase>((IEnumerable<NamedViewModelBase>)namedViewModelBaseList);
        }

        public override void UpdateControlState()
        {
            // Base state is applied first, and the visibility settings below then override it for
            // these specific controls.
            base.UpdateControlState();
            IProbeManager service = ServiceManager.Instance.GetService<IProbeManager>();
            IScanImage scanImage = service.ScanImage;
            // Live means the live visual is the one being shown and it is not frozen; replaying a
            // stored visual or freezing makes this false.
            bool isLive = scanImage.ActiveVisual == scanImage.LiveVisual && !scanImage.LiveVisual.Freezed;
            IMode mode = scanImage.ActiveVisual.Doppler;
            // Doppler counts as live only when live scanning has an active Doppler mode and the
            // visual is not in the TissueUpdating state.
            bool isDopplerLive = isLive && mode != null && scanImage.ActiveVisual.State != VisualStates.TissueUpdating;
            bool hasProbe = service.ActiveVisualProbe != null;
            // Distinguishes continuous-wave Doppler, which hides the sample volume control below.
            bool isCwd = mode != null && mode.Name == N.CWD;
            // Power, frequency, PRF and wall filter are shown only when a probe is connected and
            // Doppler is live and not tissue updating. isDopplerLive already includes isLive, so the
            // repeated isLive does not change the result.
            this.PowerOutput.IsVisible = this.Frequency.IsVisible = this.PRF.IsVisible = this.WallFilter.IsVisible = hasProbe && isLive && isDopplerLive;
            ISystemSettingManager service2 = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // Replay audio needs both the user setting ReplayDopplerAudio and the product resource
            // "Replay Doppler Audio" equal to exactly 1; if either check fails, replayed audio is
            // disallowed.
            bool boolean = service2.Parameters.GetItem<BoolParameter>("ReplayDopplerAudio").Value
                && 1 == Alsaren.Infrastructure.ResourceManager.GetValue<int>("Product-OptionalFeatures", "Replay Doppler Audio", 0);

            // During live scanning, volume depends only on having a probe and a Doppler mode. When
            // frozen or replaying, the replay-audio condition must also hold. For example, with a
            // probe, a Doppler mode, the setting on but the resource value 0, volume is hidden
            // when frozen yet shown when live.
            if (isLive)
            {
                this.AudioVolume.IsVisible = hasProbe && mode != null;
            }
            else
            {
                this.AudioVolume.IsVisible = hasProbe && mode != null && boolean;
            }
            // Sample volume shows only while Doppler is live, a probe is present and the mode is
            // not CWD. For example, live PW Doppler shows it, while live CWD or any frozen state
            // hides it.
            this.SampleVolume.IsVisible = hasProbe && isLive && (isDopplerLive && !isCwd);
        }

    }
}
