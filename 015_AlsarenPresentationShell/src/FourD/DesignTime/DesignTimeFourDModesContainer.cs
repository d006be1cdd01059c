/*
 * Design-time modes container: after the base constructor builds the mode view models from a new
 * FourDPanelViewModels, each mode's Paras is passed to CommonDesign.InitDesignTime.
 */
using Alsaren.Modules.FourD.View;
using Alsaren.Modules.FourD.View.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Presentation.Shell.TouchPanelModule.DesignTimer;

namespace Alsaren.Presentation.Shell.FourD.DesignTime
{
    public class DesignTimeFourDModesContainer : FourDModesContainer
    {
        public DesignTimeFourDModesContainer()
            : base(new FourDPanelViewModels())
        {
            foreach (var modeVM in Items)
            {
                CommonDesign.InitDesignTime(modeVM.Paras);
            }
        }
    }
}
