/*
 * Controller item built with "1" as its base argument. It starts hidden, becomes visible and
 * selected once a shape is assigned, and its cross-guider change activates the shape's start cross
 * guider.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
    public class StartItemControllerViewModel : ControllerBaseItemViewModel
    {
        public StartItemControllerViewModel()
            : base("1")
        {
            IsVisible = false;
        }
        protected override void ChangeSelectedCrossGuider()
        {
            Shape.ActiveStartCrossGuider();
        }

        protected override void OnNewShapeAssigned()
        {
            IsVisible = true;
            IsSelected = true;
        }
    }
}
