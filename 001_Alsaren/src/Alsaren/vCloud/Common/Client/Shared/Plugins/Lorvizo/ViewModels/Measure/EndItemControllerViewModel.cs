/*
 * Controller item for the end cross-guider, named "2". Selecting it activates the shape's end
 * guider, the shape's end-guider event shows and selects it, and a newly assigned shape hides and
 * deselects it.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public class EndItemControllerViewModel : ControllerBaseItemViewModel
  {
    #region ctor

    public EndItemControllerViewModel() : base("2")
    {
    }
    #endregion

    protected override void ChangeSelectedCrossGuider()
    {
      Shape.ActiveEndCrossGuider();
    }

    protected override void OnEndCrossGuiderActive()
    {
      IsVisible = true;
      IsSelected = true;
    }

    protected override void OnNewShapeAssigned()
    {
      IsVisible = false;
      IsSelected = false;
    }
  }
}
