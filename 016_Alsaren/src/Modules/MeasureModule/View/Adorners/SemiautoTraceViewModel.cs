/*
 * Binds a Doppler trace feature. On each update it rebuilds a DopplerTraceGeometry from the
 * feature's trace type, average heart cycle, max and mean trace lines and cardiac cycles.
 */
using System.Linq;
using Alsaren.DataTypes;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.MeasureModule.Primitives;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class SemiautoTraceViewModel : MeasureAdornerVMBase<DopplerTraceFeature>
    {
        public IAdornerGeometry Geometry { get; private set; }
        public SemiautoTraceViewModel(DopplerTraceFeature adorner)
            : base(adorner)
        { }


        protected override void OnUpdate()
        {
            // The trace lines are converted to DPoint. Geometry stays null until the first update,
            // and its change is raised before the base refreshes Points.
            Geometry = new DopplerTraceGeometry(Adorner.TraceType,
                Adorner.AvgHeartCycle,
                Adorner.MaxTraceLine.Select(x => (DPoint)x),
                Adorner.MeanTraceLine.Select(x => (DPoint)x),
                Adorner.CardiacCycles,
                false);
            RaisePropertyChanged(() => Geometry);

            base.OnUpdate();
        }
    }
}
