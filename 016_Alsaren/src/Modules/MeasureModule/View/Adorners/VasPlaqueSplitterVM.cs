/*
 * Mirrors a VasPlaqueSplitterFeature's angle, zone count and splitter line points into bindable
 * properties. The constructor seeds ZoneCount and IsVisible from the feature. While active, three
 * feature events drive the handlers, and each handler is also called once on activation to sync
 * the current values. Every handler returns early when there is no feature.
 */
using System;
using System.Windows;
using System.Windows.Media;
using static Alsaren.Modules.MeasureModule.Primitives.VasPlaques;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class VasPlaqueSplitterVM : MeasureAdornerVMBase<VasPlaqueSplitterFeature>
    {
        private int _angle;
        private int _zoneCount;

        public int Angle
        {
            get { return _angle; }
            set
            {
                // In this class only OnAngleChanged sets it; an equal value raises nothing.
                if (_angle != value)
                {
                    _angle = value;
                    this.RaisePropertyChanged(() => Angle);
                }
            }
        }

        public int ZoneCount
        {
            get { return _zoneCount; }
            set
            {
                if (_zoneCount != value)
                {
                    _zoneCount = value;
                    this.RaisePropertyChanged(() => ZoneCount);
                }
            }
        }

        public PointCollection SplitterLinesPoints
        {
            get;
            private set;
        }

        public VasPlaqueSplitterVM(VasPlaqueSplitterFeature adorner) : base(adorner)
        {
            this.ZoneCount = Adorner.CurrentZoneCount;
            this.IsVisible = Adorner.IsVisible;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (Adorner == null) return;
            if (IsActive)
            {
                Adorner.CurrentZoneCountChanged += OnCurrentZoneCountChanged;
                Adorner.AngleChanged += OnAngleChanged;
                Adorner.SplitterLinesPointsChanged += OnSplitterLinesPointsChanged;
                // The replays pass null arguments; none of the handlers reads sender or args.
                OnAngleChanged(null, null);
                OnCurrentZoneCountChanged(null, null);
                OnSplitterLinesPointsChanged(Adorner, null);
            }
            else
            {
                Adorner.AngleChanged -= OnAngleChanged;
                Adorner.CurrentZoneCountChanged -= OnCurrentZoneCountChanged;
                Adorner.SplitterLinesPointsChanged -= OnSplitterLinesPointsChanged;
            }
        }

        private void OnSplitterLinesPointsChanged(object sender, EventArgs args)
        {
            if (Adorner == null) return;
            // A new collection is copied from the feature each time, and the change is raised
            // without an equality check, so bindings re-read on every event.
            SplitterLinesPoints = new PointCollection(Adorner.SplitterLinesPoints);
            RaisePropertyChanged(() => SplitterLinesPoints);
        }

        private void OnAngleChanged(object sender, EventArgs args)
        {
            if (Adorner == null) return;
            Angle = Adorner.Angle;
        }

        private void OnCurrentZoneCountChanged(object sender, EventArgs args)
        {
            // ZoneCount follows the feature only when its Creator is a VasPlaqueSplitter.
            // Otherwise it keeps its last value, which the constructor took from the feature
            // without this check.
            if (Adorner == null || Adorner.Creator == null) return;
            var splitter = Adorner.Creator as VasPlaqueSplitter;
            if (splitter == null) return;
            ZoneCount = Adorner.CurrentZoneCount;
        }
    }
}
