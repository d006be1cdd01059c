using System.Diagnostics.CodeAnalysis;using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Utilities;

namespace Alsaren.Modules.RenderModule.View.Adorners.DopplerTraces
{
    /// <summary>
    /// view model for <see cref="AutoDopplerTrace"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class AutoDopplerTraceViewModel : SychroAdornerViewModel<AutoDopplerTrace>
    {
        /// <summary>
        /// Geometry of this trace.
        /// </summary>
        public IAdornerGeometry Geometry { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoDopplerTraceViewModel"/> class.
        /// </summary>
        /// <param name="model">the model.</param>
        public AutoDopplerTraceViewModel(AutoDopplerTrace model)
            : base(model, null)
        {
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="viewPortChanged">if set to <c>true</c> [view port changed].</param>
        protected override void OnUpdate(bool viewPortChanged)
        {

            // ShowValideCycle is passed on to the geometry unchanged; the geometry is rebuilt on
            // every update.
            Geometry = new DopplerTraceGeometry(Adorner.TraceType, Adorner.AvgHeartCycle, Adorner.MaxTraceLine,
                Adorner.MeanTraceLine, Adorner.CardiacCycles, Adorner.ShowValideCycle);

            // The view redraws only when Geometry is reported as changed, since a new instance
            // replaces the old one each time.
            RaisePropertyChanged(() => Geometry);
        }
    }
}
