/*
 * Binds a trace line feature and exposes its IsClosed, read straight from the feature with no
 * change notification in this class.
 */
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class TraceViewModel : MeasureAdornerVMBase<TraceLineFeature>
    {
        public bool IsClosed
        {
            get { return Adorner.IsClosed; }
        }
        public TraceViewModel(TraceLineFeature adorner)
            : base(adorner)
        { }
    }
}
