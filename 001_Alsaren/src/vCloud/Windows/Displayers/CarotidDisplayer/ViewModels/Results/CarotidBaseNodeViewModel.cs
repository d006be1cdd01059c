/*
 * Wraps one carotid measure feature as a bindable result row with a brief name, an index taken
 * from the feature's annotation, the result value as text, and a unit. The protected constructor
 * copies these values from the feature and subscribes to its AnnotationChanged and
 * ResultValueChanged events, so later changes on the feature reach the bound properties. DoDispose
 * removes both handlers. With a null feature no events are subscribed, and a subclass must set the
 * value and unit itself.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results
{
    public class CarotidBaseNodeViewModel : ViewModel
    {
        public CarotidMeasureFeature MeasureFeature { get; }

        private string _displayValue;
        private string _indexInResults;
        private string _displayBriefName;


        public string IndexInResults
        {
            get { return _indexInResults; }
            set
            {
                // Each setter raises a change notice only when the new string differs from the
                // stored one.
                if (_indexInResults != value)
                {
                    _indexInResults = value;
                    OnPropertyChanged(nameof(IndexInResults));
                }
            }
        }

        public string DisplayBriefName
        {
            get { return _displayBriefName; }
            set
            {
                if (_displayBriefName != value)
                {
                    _displayBriefName = value;
                    OnPropertyChanged(nameof(DisplayBriefName));
                }
            }
        }

        public string DisplayValue
        {
            get { return _displayValue; }
            set
            {
                if (_displayValue != value)
                {
                    _displayValue = value;
                    OnPropertyChanged(nameof(DisplayValue));
                }
            }
        }

        public string DisplayMeasureUnit { get; protected set; }

        protected CarotidBaseNodeViewModel(string briefName, CarotidMeasureFeature measureFeature)
        {
            DisplayBriefName = briefName;

            // With a null feature, MeasureFeature stays null; DoDispose checks this before it
            // unsubscribes.
            if (measureFeature != null)
            {
                MeasureFeature = measureFeature;
                IndexInResults = measureFeature.Annotation;

                DisplayMeasureUnit = measureFeature.Unit;
                // F2 keeps two decimals, e.g. 0.756 shows as 0.76, with the decimal separator
                // taken from the current culture.
                DisplayValue = $"{measureFeature.ResultValue:F2}";

                MeasureFeature.AnnotationChanged += OnFeatureAnnotationChanged;
                MeasureFeature.ResultValueChanged += OnResultValueChanged;
            }
        }

        private void OnFeatureAnnotationChanged(object sender, EventArgs e)
        {
            IndexInResults = MeasureFeature.Annotation;
        }

        private void OnResultValueChanged(object sender, EventArgs e)
        {
            // The value is read from the sender rather than from MeasureFeature, and a sender that
            // is not a CarotidMeasureFeature is ignored.
            var feature = sender as CarotidMeasureFeature;

            if (feature != null)
            {
                DisplayValue  = $"{feature.ResultValue:F2}";
            }
        }

        protected override void DoDispose()
        {
            if (MeasureFeature != null)
            {
                MeasureFeature.AnnotationChanged -= OnFeatureAnnotationChanged;
                MeasureFeature.ResultValueChanged -= OnResultValueChanged;
            }
            base.DoDispose();
        }
    }
}
