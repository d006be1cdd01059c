/*
 * Extends the Simpson path view model with the left, right and apex points and the spline's
 * movable-point info. The three points are refreshed on the same center-line event that the base
 * handles. MovablePointsInfo follows its own feature event, which is attached while active and
 * replayed on activation. The base's activation replays the center-line handler through the
 * virtual method, so the three points are also filled at activation.
 */
using System;
using System.Windows;
using Alsaren.Modules.MeasureModule.Primitives.LvStudy;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class SimpsonAutoTraceViewModel : SimpsonPathViewModel
    {
        private Point _leftPoint;
        private Point _rightPoint;
        private Point _apexPoint;
        private MovablePointsInfo _movablePointsInfo;

        /// <summary>
        /// The setter is public, but the next center-line change overwrites the value with the
        /// feature's point.
        /// </summary>
        public Point LeftPoint
        {
            get { return _leftPoint; }
            set
            {
                if (_leftPoint != value)
                {
                    _leftPoint = value;
                    RaisePropertyChanged(() => LeftPoint);
                }
            }
        }

        public Point RightPoint
        {
            get { return _rightPoint; }
            set
            {
                if (_rightPoint != value)
                {
                    _rightPoint = value;
                    RaisePropertyChanged(() => RightPoint);
                }
            }
        }

        public Point ApexPoint
        {
            get { return _apexPoint; }
            set
            {
                if (_apexPoint != value)
                {
                    _apexPoint = value;
                    RaisePropertyChanged(() => ApexPoint);
                }
            }
        }

        public MovablePointsInfo MovablePointsInfo
        {
            get { return _movablePointsInfo; }
            set
            {
                if (_movablePointsInfo != value)
                {
                    _movablePointsInfo = value;
                    RaisePropertyChanged(() => MovablePointsInfo);
                }
            }
        }

        public SimpsonAutoTraceViewModel(SimpsonPathFeature adorner)
            : base(adorner)
        {

        }

        /// <summary>
        /// Lets the base update CenterLineMovablePoint first, then copies the three points from the
        /// feature; each setter skips notification when the point is unchanged.
        /// </summary>
        protected override void OnCenterLineMovablePointChanged(object sender, EventArgs args)
        {
            base.OnCenterLineMovablePointChanged(sender, args);

            LeftPoint = this.Adorner.LeftPoint;
            RightPoint = this.Adorner.RightPoint;
            ApexPoint = this.Adorner.ApexPoint;
        }

        protected virtual void OnSplineMovablePointsInfoChanged(object sender, EventArgs args)
        {
            MovablePointsInfo = Adorner.MovablePointsInfo;
        }

        protected override void OnIsActiveChanged()
        {
            // The base subscriptions run first; then the spline event is attached and replayed
            // with a null sender, which the handler does not use.
            base.OnIsActiveChanged();
            if (IsActive)
            {
                Adorner.SplineMovablePointsInfoChanged += OnSplineMovablePointsInfoChanged;
                OnSplineMovablePointsInfoChanged(null, EventArgs.Empty);
            }
            else
                Adorner.SplineMovablePointsInfoChanged -= OnSplineMovablePointsInfoChanged;

        }
    }
}
