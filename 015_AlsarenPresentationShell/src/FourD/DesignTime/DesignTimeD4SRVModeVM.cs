/*
 * Design-time view model for the SRV 4D mode. It builds a real D4SRVViewModel over a fresh
 * FourDModesContainer, then fills its parameters, option lists and bottom keys with fixed sample
 * values.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.FourD.View;
using Alsaren.Modules.FourD.View.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Presentation.Shell.TouchPanelModule.DesignTimer;

namespace Alsaren.Presentation.Shell.FourD.DesignTime
{
    public class DesignTimeD4SRVModeVM : D4SRVViewModel
    {
        public DesignTimeD4SRVModeVM()
            : base(
                new FourDModesContainer(new FourDPanelViewModels()))
        {
            // Each parameter shows its own name as its description. Choice parameters receive the
            // four options "1" to "4". Every other parameter gets the value "1" through
            // UpdateValue, with 0 as the second argument.
            foreach (var item in Paras)
            {
                item.Description = item.Name;
                // The as-cast yields null for any parameter that is not a ChoicesViewModel, which
                // sends that parameter to the else branch.
                var cvm = item as ChoicesViewModel;
                if (cvm != null)
                {
                    cvm.UpdateValues(new string[] { "1", "2", "3", "4" });
                }
                else
                {
                    item.UpdateValue("1", 0);
                }
            }
            // Named choice properties then get option sets sized to each one, for example two
            // display formats and six orientations.
            DisplayFormat.UpdateValues(new[] { "Single", "Dual" });
            ActiveImageReference.UpdateValues(new[] { "A" });
            ROIShape.UpdateValues(new[] { "Ellipse", "Rectangle" });
            RenderResolution.UpdateValues(new[] { "General", "HQ" });
            RenderOritination.UpdateValues(new[] { "1", "2", "3", "4", "5", "6" });
            RotationDirection.UpdateValues(new[] { "X", "Y" });

            // Six labelled up/down keys are appended to BottomKeys.
            BottomKeys.Add(new UpDownViewModel("Updown 1"));
            BottomKeys.Add(new UpDownViewModel("Updown 2"));
            BottomKeys.Add(new UpDownViewModel("Updown 3"));
            BottomKeys.Add(new UpDownViewModel("Updown 4"));
            BottomKeys.Add(new UpDownViewModel("Updown 5"));
            BottomKeys.Add(new UpDownViewModel("Updown 6"));
        }
    }
}
