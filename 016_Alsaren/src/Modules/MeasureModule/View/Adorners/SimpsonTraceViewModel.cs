/*
 * A Simpson path view model with no members of its own; it passes the feature straight to
 * SimpsonPathViewModel.
 */
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class SimpsonTraceViewModel : SimpsonPathViewModel
    {
        public SimpsonTraceViewModel(SimpsonPathFeature adorner)
            : base(adorner)
        {
        }
    }
}
