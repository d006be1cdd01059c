/*
 * Fills a D4 live M-cut view model with sample data. Every parameter in Paras gets its name as its
 * description and a placeholder value, then fixed option lists and six bottom up/down keys are
 * added. Unlike the D3 version, it does not call PreLoadParameters.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.FourD.View;
using Alsaren.Modules.FourD.View.ModeViewModels;

namespace Alsaren.Presentation.Shell.FourD.DesignTime
{
    public class DesignTimeD4LiveMCutModeVM : D4LiveMCutViewModels
    {
        public DesignTimeD4LiveMCutModeVM()
            : base(new FourDModesContainer(new FourDPanelViewModels()))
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

            // Three display formats here, with no MPR option.
            DisplayFormat.UpdateValues("Single", "Dual", "Quad");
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
        }
    }
}
