/*
 * Wraps a ManualTraceFeature in the shared measurement adorner view-model base and adds no
 * behaviour.
 */
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class ManualTraceViewModel: MeasureAdornerVMBase<ManualTraceFeature>
    {
        #region Constructors

        public ManualTraceViewModel(ManualTraceFeature adorner)
            : base(adorner)
        {

        }
        #endregion
    }
}
