/*
 * Provides a "Finish" controller button that stays hidden until the cross-guider hook reports the
 * end of the active guider, then becomes visible; assigning a new shape hides and deselects it
 * again.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
    using Alsaren.IUS.Common.Utilities;

    /// <summary>
    /// The complete item controller view model.
    /// </summary>
    internal class CompleteItemControllerViewModel : ControllerBaseItemViewModel
    {
        #region Ctor
        public CompleteItemControllerViewModel()
            : base(TranslateHelper.Translate("Finish"))
        {
            IsVisible = false;
        }
        #endregion

        #region Overrides

        protected override void ChangeSelectedCrossGuider()
        {
            // Finishing the shape comes first; a new shape of the same runtime type then replaces
            // it.
            Shape.Finished();
            DrawManager.StartNewShape(Shape.GetType());
        }

        protected override void OnEndCrossGuiderActive()
        {
            IsVisible = true;
        }

        protected override void OnNewShapeAssigned()
        {
            IsVisible = false;
            IsSelected = false;
        }

        #endregion
    }
}
