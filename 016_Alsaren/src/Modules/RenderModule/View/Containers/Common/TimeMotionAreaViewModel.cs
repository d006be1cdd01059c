/*
 * Area view model for the time-motion region; when the pointer enters, it sets the auxiliary type
 * to a vertical line before the base handling runs.
 */
using Alsaren.Modules.RenderModule.Enums;

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public class TimeMotionAreaViewModel : VisualAreaViewModel
    {
        public TimeMotionAreaViewModel(VisualViewModel owner)
            : base(owner)
        {
        }

        protected override void OnMouseEnterCommandExecute(object e)
        {
            AuxiliaryType = AuxiliaryType.TimeMotionVerticalLine;
            base.OnMouseEnterCommandExecute(e);
        }
    }
}
