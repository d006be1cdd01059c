/*
 * Mirrors a measure feature's inner points and annotation as bindable WPF data for drawing its
 * shape. The constructor copies InnerPoints into a PointCollection and subscribes to the points'
 * CollectionChanged and the feature's AnnotationChanged; DoDispose removes both handlers. Each
 * points change is applied to the private collection first. Points is then given a fresh copy, so
 * bindings receive a new instance.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class MeasureShapeBaseViewModel : ViewModel
    {
        private readonly CarotidMeasureFeature _measureFeature;
        private PointCollection _points;
        private string _annotation;
        
        public string Annotation
        {
            get { return _annotation; }
            set
            {
                if (_annotation != value)
                {
                    _annotation = value;
                    OnPropertyChanged(nameof(Annotation));
                }
            }
        }

        private double _displayValue;
        public double DisplayValue
        {
            get { return _displayValue; }
            set
            {
                // Any nonzero difference counts as a change, but NaN never does: if either side is
                // NaN, Math.Abs gives NaN, and NaN > 0 is false.
                if (Math.Abs(_displayValue-value) > 0)
                {
                    _displayValue = value;
                    OnPropertyChanged(nameof(DisplayValue));
                }
            }
        }

        public CarotidMeasureFeature CarotidMeasureFeature
        {
            get { return _measureFeature; }
        }

        public PointCollection Points
        {
            get => _points;
            set
            {
                // There is no equality check here, so every assignment raises a change notice.
                _points = value;
                OnPropertyChanged(nameof(Points));
            }
        }

        protected MeasureShapeBaseViewModel(CarotidMeasureFeature feature)
        {
            // The feature must not be null, because the lines below dereference it at once.
            _measureFeature = feature;
            
            _points = new PointCollection(_measureFeature.InnerPoints.Select(p => new Point(p.X, p.Y)));
            _measureFeature.InnerPoints.CollectionChanged += OnCollectionChanged;
            _measureFeature.AnnotationChanged += OnFeatureAnnotationChanged;

            Annotation = _measureFeature.Annotation;
        }

        private void OnFeatureAnnotationChanged(object sender, EventArgs e)
        {
            Annotation = _measureFeature.Annotation;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset rebuilds the list from the source; the other branches test for other
            // actions, so they skip a Reset.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _points = new PointCollection(_measureFeature.InnerPoints.Select(p => new Point(p.X, p.Y)));
            }
            if (e.OldItems != null && e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (MeasureCarotidPoint point in e.OldItems)
                {
                    // Removal matches by coordinate value, not by index, so among equal points the
                    // first one goes. When none matches, FirstOrDefault yields (0,0), and that
                    // value is what Remove is asked to take out.
                    var existPoint = _points.FirstOrDefault(p => p.X == point.X && p.Y == point.Y);
                    _points.Remove(existPoint);
                }
            }
            if (e.NewItems != null)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (MeasureCarotidPoint point in e.NewItems)
                    {
                        _points.Add(new Point(point.X, point.Y));
                    }
                }

                if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (MeasureCarotidPoint point in e.NewItems)
                    {
                        // Every new item is written to the same slot, NewStartingIndex; for a
                        // one-item replace at index 2, only _points[2] changes.
                        _points[e.NewStartingIndex] = new Point(point.X, point.Y);
                    }
                }
            }

            // A new collection is assigned so the Points setter raises its notice and bindings get
            // a new object.
            Points = new PointCollection(_points.ToList());
        }

        protected override void DoDispose()
        {
            _measureFeature.InnerPoints.CollectionChanged -= OnCollectionChanged;
            _measureFeature.AnnotationChanged -= OnFeatureAnnotationChanged;
            base.DoDispose();
        }
    }
}
