/*
 * View models that expose curve and rectangle adorners to their region views. Each one subscribes
 * to its adorner's Updated event only while active and unsubscribes on deactivation. On an update,
 * the curve model re-reports CloseCurve and the rectangle model rebuilds Rect and reports it.
 */
namespace Alsaren.Modules.CBI.View
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Modules.RenderModule.View.Adorners;

    public class CurveRegionViewModel : SychroAdornerViewModel<CurveRegion>
    {
        /// <summary>
        /// The view watches this collection directly for point changes, so Updated is needed here
        /// only for CloseCurve.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<Point> TracePoints
        {
            get { return Adorner.TracePoints; }
        }

        public Brush Indicator
        {
            get { return Adorner.Indicator; }
        }

        public bool CloseCurve
        {
            // A curve closes only when the adorner is no longer in drawing mode.
            get { return !Adorner.DrawingMode; }
        }

        public CurveRegionViewModel(CurveRegion adorner, IViewPort viewPort) : base(adorner, viewPort)
        {
        }

        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                Adorner.Updated += AdornerOnUpdated;
            }
            else
            {
                Adorner.Updated -= AdornerOnUpdated;
            }
            base.OnIsActiveChanged();
        }

        private void AdornerOnUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => CloseCurve);
        }
    }

    public class RectRegionViewModel : SychroAdornerViewModel<RectRegion>
    {
        public Rect Rect { get; private set; }

        public Brush Indicator
        {
            get { return Adorner.Indicator; }
        }

        public RectRegionViewModel(RectRegion adorner, IViewPort viewPort) : base(adorner, viewPort)
        {
            // Rect(Point, Point) normalizes the corners, so either order works. For example, (5,5)
            // and (1,2) give X=1, Y=2, Width=4, Height=3.
            Rect = new Rect(adorner.StartPoint, adorner.EndPoint);
        }

        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                Adorner.Updated += AdornerOnUpdated;
            }
            else
            {
                Adorner.Updated -= AdornerOnUpdated;
            }
            base.OnIsActiveChanged();
        }

        private void AdornerOnUpdated(object sender, EventArgs e)
        {
            // Rect has a private setter and no own notification, so the explicit
            // RaisePropertyChanged after it is what updates the bound geometry.
            Rect = new Rect(Adorner.StartPoint, Adorner.EndPoint);
            RaisePropertyChanged(() => Rect);
        }
    }
}
