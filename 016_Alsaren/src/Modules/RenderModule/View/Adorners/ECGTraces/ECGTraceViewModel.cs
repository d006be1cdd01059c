using System; using System.Collections.Generic; using System.Diagnostics.CodeAnalysis; using System.Windows;
using Alsaren.Modules.ECG.Adorners;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.RenderModule.View.Adorners.ECGTraces
{
    /// <summary>
    /// View model for <see cref="ECGTrace"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class ECGTraceViewModel : SychroAdornerViewModel<ECGTrace>
    {
        /// <summary>
        /// Geometry of this ecgTrace.
        /// </summary>
        public IAdornerGeometry Geometry { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ECGTraceViewModel"/> class.
        /// </summary>
        /// <param name="adorner">the model.</param>
        /// <param name="viewPort">current displayed view port.</param>
        public ECGTraceViewModel(ECGTrace adorner, IViewPort viewPort)
            : base(adorner, viewPort)
        {
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="viewPortChanged">if set to <c>true</c> [view port changed].</param>
        protected override void OnUpdate(bool viewPortChanged)
        {
            // The geometry is rebuilt from the current model state on every update, whether or not
            // the view port changed, so the trace, baseline, frame index, heart rate, cine range
            // and trigger positions always come from the same snapshot.
            Geometry = new ECGTraceGeometry(Adorner.TracePoints, Adorner.BaseLine, Adorner.CurrentFrameIndex, Adorner.HeartRate, Adorner.CineStart, Adorner.CineEnd,Adorner.TrigPositions);

            // The view only redraws after this notification, because Geometry is replaced with a
            // new object rather than changed in place.
            RaisePropertyChanged(() => Geometry);
        }
    }
}
