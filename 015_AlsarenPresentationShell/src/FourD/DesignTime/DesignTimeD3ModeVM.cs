/*
 * Fills a D3 mode view model with sample data so views can render without live state. Each
 * parameter in Paras gets its name as its description and a placeholder value, then fixed option
 * lists and six bottom up/down keys are added.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.FourD.View;
using Alsaren.Modules.FourD.View.ModeViewModels;

namespace Alsaren.Presentation.Shell.FourD.DesignTime
{
    public class DesignTimeD3ModeVM : D3ModeViewModel
    {
        public DesignTimeD3ModeVM()
            : base(new FourDModesContainer(new FourDPanelViewModels()))
        {
            foreach (var newModeParam in Paras)
            {
                newModeParam.Description = newModeParam.Name;
                // ChoicesViewModel parameters get four options; every other parameter gets the
                // single value "1", with 0 as the second argument.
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
            ActiveImageReference.UpdateValues("A");
            ROIShape.UpdateValues("Ellipse", "Rectangle");
            RenderResolution.UpdateValues("General", "HQ");
            RenderOritination.UpdateValues("1", "2", "3", "4", "5", "6");
            RotationDirection.UpdateValues("X", "Y");
            // 下底版添加的参数
            BottomKeys.Add(new UpDownViewModel("Updown 1"));
            BottomKeys.Add(new UpDownViewModel("Updown 2"));
            BottomKeys.Add(new UpDownViewModel("Updown 3"));
            BottomKeys.Add(new UpDownViewModel("Updown 4"));
            BottomKeys.Add(new UpDownViewModel("Updown 5"));
            BottomKeys.Add(new UpDownViewModel("Updown 6"));
            // Runs last, after every sample value and bottom key is in place.
            PreLoadParameters();
        }
    }
}
