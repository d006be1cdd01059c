/*
 * Binds a Simpson path feature, exposing its PathGeometry and its center-line movable point. The
 * geometry has no field of its own: OnUpdate raises its change so that bindings re-read
 * Adorner.PathGeometry. The movable point is copied from the feature on that feature's change
 * event, which is attached only while active.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class SimpsonPathViewModel : MeasureAdornerVMBase<SimpsonPathFeature>
    {
        private Point _centerLineMovablePoint;
        public PathGeometry SimpsonPathGeometry
        {
            // Read live from the feature each time a binding asks for it.
            get { return Adorner.PathGeometry; }
        }

        public Point CenterLineMovablePoint
        {
            get { return _centerLineMovablePoint; }
            set
            {
                if (_centerLineMovablePoint != value)
                {
                    _centerLineMovablePoint = value;
                    RaisePropertyChanged(() => CenterLineMovablePoint);
                }
            }
        }

        public SimpsonPathViewModel(SimpsonPathFeature adorner)
            : base(adorner)
        {
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive)
            {
                Adorner.CenterLineMovablePointChanged += OnCenterLineMovablePointChanged;
                // Replayed at activation with a null sender so the point is correct before any
                // change arrives; derived overrides of the handler run here too.
                OnCenterLineMovablePointChanged(null, EventArgs.Empty);
            }
            else
                Adorner.CenterLineMovablePointChanged -= OnCenterLineMovablePointChanged;
        }

        protected override void OnUpdate()
        {
            // Raised before base.OnUpdate refreshes Points.
            RaisePropertyChanged(() => SimpsonPathGeometry);
            base.OnUpdate();
        }

        protected virtual void OnCenterLineMovablePointChanged(object sender, EventArgs args)
        {
            CenterLineMovablePoint = Adorner.CenterLineMovablePoint;
        }
    }
}
