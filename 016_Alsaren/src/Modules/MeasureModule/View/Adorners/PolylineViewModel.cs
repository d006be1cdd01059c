/*
 * Binds a polyline feature, exposing its IsClosed and SplineTension values and choosing its
 * calliper on every update. IsClosed changes are forwarded while the view model is active.
 * SplineTension is read straight from the feature and has no change notification in this class.
 */
using System;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.ItemMetas;
namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class PolylineViewModel : MeasureAdornerVMBase<PolyLineFeature>
    {
        public bool IsClosed
        {
            get { return Adorner.IsClosed; }
        }

        public double SplineTension
        {
            get { return Adorner.SplineTension; }
        }
        public PolylineViewModel(PolyLineFeature adorner) : base(adorner)
        {
        }
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                Adorner.IsClosedChanged += OnIsClosedChanged;
                // Replayed at once so bindings pick up the current closed state on activation.
                OnIsClosedChanged(Adorner, EventArgs.Empty);
            }
            else
                Adorner.IsClosedChanged -= OnIsClosedChanged;
        }
        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Runs after the base has refreshed Points. LV study line segments use HoriIBeam;
            // other polylines take the shared setting's calliper, replacing the value the
            // constructor derived from CustomizeCalliper.
            if (GetAdorner() is PolyLineFeature isoscelesTriangleAdorner)
            {
                if (isoscelesTriangleAdorner.BaseType == MeasureTypes.LvStudyLineSeqments)
                {
                    Calliper = Callipers.HoriIBeam;
                }
                else
                {
                    this.Calliper = MeasureSettingVM.Instance.Calliper;
                }
            }
        }
        private void OnIsClosedChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsClosed);
        }
    }
}
