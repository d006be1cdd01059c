using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Presentation.Shell.TouchPanelModule.DesignTimer
{
    public class CommonDesign
    {
        /// <summary>
        /// Each entry is handled on its own and the order does not matter; an empty list leaves
        /// nothing changed.
        /// </summary>
        public static void InitDesignTime(INamedList<NamedViewModelBase> paras)
        {
            foreach (NamedViewModelBase viewModel in paras)
            {
                // The name doubles as the visible label, so every parameter shows some text at
                // design time.
                viewModel.Description = viewModel.Name;

                // The as-cast yields null for any type other than ChoicesViewModel, so all other
                // parameter kinds go to the else branch.
                ChoicesViewModel choices = viewModel as ChoicesViewModel;
                if (null != choices)
                {
                    // This is a case-sensitive substring test, so a name such as "ColorMap" takes
                    // this branch too, while "map" does not.
                    if (choices.Name.Contains("Map"))
                    {
                        // Eight fixed entries, for example "Map1" through "Map8" for the "Map"
                        // parameter.
                        choices.UpdateValues("Map1", "Map2", "Map3", "Map4", "Map5", "Map6", "Map7", "Map8");
                    }
                    else
                    {
                        // Other choices, for example "TraceMode", get six entries from "0" to "5".
                        choices.UpdateValues("0", "1", "2", "3", "4", "5");
                    }
                }
                else
                {
                    // Every non-choices parameter gets the same sample value "1", with 0 as the
                    // second argument.
                    viewModel.UpdateValue("1", 0);
                }
            }
        }
    }

    // define a sample modes container
    public class Design_TouchPanelViewModels : TouchPanelViewModels
    {
    }
    /// <summary>
    /// A modes container for design time that never fills its mode list.
    /// </summary>
    public class Design_ModesContainer : ModesContainer
    {
        protected override void GenerateSupportedModeViewModels()
        {
            // Emptying _items instead of generating entries means the view model built on this
            // container has no supported modes to list.
            _items.Clear();
        }
    }

    // define a sample tissue view model for design-time usage
    public class Design_TissueViewModel : TissueViewModel
    {
        /// <summary>
        /// The order matters: the base constructor runs first with the empty container, then the
        /// current Paras are filled, and only then are the active flag and state set.
        /// </summary>
        public Design_TissueViewModel()
            : base(new Design_ModesContainer())
        {
            CommonDesign.InitDesignTime(Paras);

            // Together with the Live state below, this puts the view model in an active, live
            // condition, so the designer shows the panel as it looks during use.
            IsActive = true;
            State = ModePanelStates.Live;

            PreLoadParameters();
        }

        /// <summary>
        /// Each call builds a new list; its single "Map" choices entry is the one that would
        /// receive the Map1..Map8 values from InitDesignTime.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            return new List<NamedViewModelBase>
            {
                new ChoicesViewModel("Map", false),
                new UpDownViewModel("VFusion"),
                new UpDownViewModel("DynamicRange"),
                new UpDownViewModel("VSharpen"),
                new UpDownViewModel("Focus"),
                new UpDownViewModel("FocusPosition"),
                new UpDownViewModel("FocusWidth"),
                new UpDownViewModel("Persistence"),
                new UpDownViewModel("Frequency"),
                new UpDownViewModel("ImageAngle"),
                new BoolViewModel("Format(L/R)") { Icon = Infrastructure.Enums.IconEnum.LEFTRIGHT_FORMAT, Description = "Format(L/R)" },
                new UpDownViewModel("LineDensity"),
                new UpDownViewModel("AcousticPower"),
                new UpDownViewModel("GrayFilter"),
                new UpDownViewModel("Smooth"),
                new UpDownViewModel("VSpeckle"),
                new UpDownViewModel("Suppression"),
                new BoolViewModel("Format(U/D)") { Icon = Infrastructure.Enums.IconEnum.UPDOWN_FORMAT, Description = "Format(U/D)" },
                new BoolViewModel("AutoFrequencyEnabled"),
            };
        }
    }

    // define a sample flow view model for design-time usage
    public class Design_FlowViewModel : FlowViewModel
    {
        /// <summary>
        /// Same steps as the tissue design constructor, with the flow view model as the base type.
        /// </summary>
        public Design_FlowViewModel()
            : base(new Design_ModesContainer())
        {
            CommonDesign.InitDesignTime(Paras);

            IsActive = true;
            State = ModePanelStates.Live;

            PreLoadParameters();
        }

        /// <summary>
        /// Like the tissue list, this includes PRF, WallFilter and other flow settings, with a
        /// single "Map" choices entry.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            return new List<NamedViewModelBase>
            {
                new UpDownViewModel("Persistence"),
                new UpDownViewModel("AcousticPower"),
                new BoolViewModel("Invert") { Icon = Infrastructure.Enums.IconEnum.Invert },
                new UpDownViewModel("BaseLine"),
                new UpDownViewModel("FlashReduction"),
                new UpDownViewModel("LineDensity"),
                new UpDownViewModel("FocusPosition"),
                new UpDownViewModel("Smooth"),
                new ChoicesViewModel("Map", false),
                new UpDownViewModel("Frequency"),
                new UpDownViewModel("PRF"),
                new UpDownViewModel("WallFilter"),
                new UpDownViewModel("PacketSize"),
                new UpDownViewModel("ColorLevel"),
                new UpDownViewModel("Sensitivity"),
                new BoolViewModel("AutoFrequencyEnabled"),
            };
        }
    }

    // define a sample doppler view model for design-time usage
    public class Design_DopplerViewModel : DopplerViewModel
    {
        /// <summary>
        /// Same steps as the other design constructors, with the doppler view model as the base
        /// type.
        /// </summary>
        public Design_DopplerViewModel()
            : base(new Design_ModesContainer())
        {
            CommonDesign.InitDesignTime(Paras);

            IsActive = true;
            State = ModePanelStates.Live;

            PreLoadParameters();
        }

        /// <summary>
        /// Of the five choices entries, only "Map" contains "Map"; AutoTrace, ASEOrientation,
        /// TraceMode and DisplayFormat would get "0" to "5".
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            return new List<NamedViewModelBase>
            {
                new BoolViewModel("Invert") { Icon = Infrastructure.Enums.IconEnum.Invert},
                new UpDownViewModel("AcousticPower"),
                new UpDownViewModel("GrayFilter"),
                new UpDownViewModel("Trace Sensitive"),
                new UpDownViewModel("DynamicRange"),
                new UpDownViewModel("AudioVolume"),
                new UpDownViewModel("SweepSpeed"),
                new UpDownViewModel("SpectrumOptimize"),
                new ChoicesViewModel("AutoTrace", false),
                new ChoicesViewModel("ASEOrientation", false),
                new ChoicesViewModel("TraceMode", false),
                new ChoicesViewModel("DisplayFormat", false),
                new ChoicesViewModel("Map", false),
                new UpDownViewModel("Frequency"),
                new UpDownViewModel("PRF"),
                new UpDownViewModel("WallFilter"),
                new UpDownViewModel("BaseLine"),
                new UpDownViewModel("AngleCorrect"),
                new UpDownViewModel("SampleVolume"),
                new BoolViewModel("AutoFrequencyEnabled"),
            };
        }
    }
}
