/*
 * Provides a design-time MModeViewModel over a Design_ModesContainer: it loads design data into
 * Paras, marks itself active in the Live state, and overrides PreLoadParameters with a fixed set
 * of parameter view models.
 */
using System.Collections.Generic;

using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Presentation.Shell.TouchPanelModule.DesignTimer
{
    public class Design_MModeViewModel : MModeViewModel
    {
        public Design_MModeViewModel()
            : base(new Design_ModesContainer())
        {
            CommonDesign.InitDesignTime(Paras);
            IsActive = true;
            State = ModePanelStates.Live;
            PreLoadParameters();
        }

        /// <summary>
        /// Builds a new list of nine parameter view models on every call, in the order added:
        /// up-down values, two choices lists built with false, and an Invert toggle carrying the
        /// Invert icon.
        /// </summary>
        protected override IList<Infrastructure.ViewModels.RedefineViewModels.NamedViewModelBase> PreLoadParameters()
        {
            var rv = new List<NamedViewModelBase>();
            // Angle gets a Description and IsVisible false, so it is in the list but marked
            // hidden.
            rv.Add(new UpDownViewModel("Angle") { Description = "Angle", IsVisible = false });
            rv.Add(new UpDownViewModel("SweepSpeed"));
            rv.Add(new ChoicesViewModel("Map", false));
            rv.Add(new ChoicesViewModel("DisplayFormat", false));
            rv.Add(new UpDownViewModel("DynamicRange"));
            rv.Add(new UpDownViewModel("AcousticPower"));
            rv.Add(new UpDownViewModel("GrayFilter"));
            rv.Add(new UpDownViewModel("VSharpen"));
            rv.Add(new BoolViewModel("Invert") { Icon = IconEnum.Invert });
            return rv;
        }
    }
}
