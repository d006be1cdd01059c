/*
 * Reuses LocationViewModel unchanged and so inherits its depth-on-move tracking for a
 * LocationFeature.
 */
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class DepthViewModel : LocationViewModel
    {
        #region Constructors

        public DepthViewModel(LocationFeature adorner)
            : base(adorner)
        {
        }

        #endregion
    }
}
