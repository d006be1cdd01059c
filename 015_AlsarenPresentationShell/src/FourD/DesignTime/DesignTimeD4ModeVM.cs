/*
 * Fills a D4 mode view model with sample data after building it on a fresh container with the
 * extra argument "RT3D". Parameters in Paras get their names as descriptions and placeholder
 * values, and bottom keys are added.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.FourD.View;
using Alsaren.Modules.FourD.View.ModeViewModels;

namespace Alsaren.Presentation.Shell.FourD.DesignTime
{
    public class DesignTimeD4ModeVM : D4ModeViewModel
    {
        public DesignTimeD4ModeVM()
            : base(new FourDModesContainer(new FourDPanelViewModels()), "RT3D")
        {
            foreach (var newModeParam in Paras)
            {
                newModeParam.Description = newModeParam.Name;
                // Choice parameters get four options; others get "1" with 0 as the second
                // argument.
                var items = newModeParam as ChoicesViewModel;
                if (items != null)
                {
                    items.UpdateValues("1", "2", "3", "4");
                }
                else
                {
                    newModeParam.UpdateValue("1", 0);
                }
            }
            DisplayFormat.UpdateValues("Single", "Dual", "MPR", "Quad");
            // Four image references here, A to D, and RenderResolution is left unset.
            ActiveImageReference.UpdateValues("A", "B", "C", "D");
            ROIShape.UpdateValues("Ellipse", "Rectangle");
            RenderOritination.UpdateValues("1", "2", "3", "4", "5", "6");
            RotationDirection.UpdateValues("X", "Y");
            // 下底版添加的参数
            BottomKeys.Add(new UpDownViewModel("Updown 1"));
            BottomKeys.Add(new UpDownViewModel("Updown 2"));
            BottomKeys.Add(new UpDownViewModel("Updown 3"));
            BottomKeys.Add(new UpDownViewModel("Updown 4"));
            BottomKeys.Add(new UpDownViewModel("Updown 5"));
            BottomKeys.Add(new UpDownViewModel("Updown 6"));
        }
    }
}
