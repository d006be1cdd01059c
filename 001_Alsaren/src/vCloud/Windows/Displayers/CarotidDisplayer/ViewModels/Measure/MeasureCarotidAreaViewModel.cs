/*
 * Keeps VisualShapes, the drawable shape view models, in step with the features held by the
 * carotid measure manager. When a feature is added, a shape of the matching kind is created. When
 * a feature is removed, the shape bound to it is disposed and dropped. For auto-measure features
 * the result collections are also watched, and each result feature gets its own shape, so one
 * stenosis feature can yield several shapes. Every lookup goes by the feature a shape is bound to.
 */
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure
{
    public class MeasureCarotidAreaViewModel : ViewModel
    {
        /// <summary>
        /// Holds shapes for both top-level features and auto-measure result features; each shape is
        /// found again through its CarotidMeasureFeature.
        /// </summary>
        public ObservableCollection<MeasureShapeBaseViewModel> VisualShapes { get; }
       
        private readonly ICarotidMeasureManager _carotidMeasureManager;

        public MeasureCarotidAreaViewModel()
        {
             _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();
            _carotidMeasureManager.CarotidFeatureCollectionChanged += OnCarotidMeasureFeatureCollectionChanged;
            VisualShapes = new ObservableCollection<MeasureShapeBaseViewModel>();
        }

        private void OnCarotidMeasureFeatureCollectionChanged(object sender,
            CollectionChangedArgs<ICarotidFeature> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var carotidFeature in e.RemovedItems)
                {
                    // Only the first shape bound to the removed feature is taken, and a feature
                    // with no shape is skipped.
                    var ShapeSearch = VisualShapes.FirstOrDefault(shape => shape.CarotidMeasureFeature == carotidFeature);
                    var autoMeasureFeature = ShapeSearch?.CarotidMeasureFeature as AutoMeasureFeature;
                    // For auto-measure features the result lists are emptied while this view model
                    // is still subscribed. The result handler is detached after that, so later
                    // result changes of the removed feature no longer add shapes.
                    if (autoMeasureFeature != null)
                    {
                        autoMeasureFeature.AutoMeasureResultFeatures.Clear();
                        autoMeasureFeature.AutoMeasureInnerResults.Clear();
                        autoMeasureFeature.MeasureResultCollectionChanged
                            -= OnAutoMeasureResultCollectionChanged;
                    }
                    if (ShapeSearch != null)
                    {
                        ShapeSearch.Dispose();
                        VisualShapes.Remove(ShapeSearch);
                    }
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var carotidFeature in e.AddedItems)
                {
                    // The first matching branch wins, and features of other kinds get no shape.
                    // Each auto-measure kind below subscribes to its results before its shape is
                    // added.
                    if (carotidFeature is StraightLineFeature measureStraightLineFeature)
                    {
                        VisualShapes.Add(new StraightLineShapeViewModel(measureStraightLineFeature));
                    }

                    else if (carotidFeature is AreaFeature areaFeature)
                    {
                        VisualShapes.Add(new AreaShapeViewModel(areaFeature));
                    }

                    else if (carotidFeature is PlaqueDetectionFeature plaqueDetectionFeature)
                    {
                        plaqueDetectionFeature.MeasureResultCollectionChanged += OnAutoMeasureResultCollectionChanged;
                        VisualShapes.Add(new PlaqueDetectionShapeViewModel(plaqueDetectionFeature));
                    }

                    else if (carotidFeature is IntimaDetectionFeature intimaFeature)
                    {
                        intimaFeature.MeasureResultCollectionChanged += OnAutoMeasureResultCollectionChanged;
                        VisualShapes.Add(new IntimaDetectionShapeViewModel(intimaFeature));
                    }

                    else if (carotidFeature is AutoRangeFeature autoRangeFeature)
                    {
                        autoRangeFeature.MeasureResultCollectionChanged += OnAutoMeasureResultCollectionChanged;
                        VisualShapes.Add(new AutoRangeShapeViewModel(autoRangeFeature));
                    }
                    else if (carotidFeature is StenosisFeature stenosisFeature)
                    {
                        stenosisFeature.MeasureResultCollectionChanged += OnAutoMeasureResultCollectionChanged;

                        // Results already present when the stenosis feature arrives are turned
                        // into shapes here, because the subscription above only reports later
                        // changes. For example, two line results give two
                        // StraightLineShapeViewModels, followed by the StenosisShapeViewModel.
                        foreach (var feature in stenosisFeature.AutoMeasureResultFeatures)
                        {
                            if (feature is AutoMeasureResultFeature resultFeature)
                            {
                                VisualShapes.Add(new AutoMeasureShapeViewModel(resultFeature));
                            }
                            else if (feature is StraightLineFeature lineFeature)
                            {
                                VisualShapes.Add(new StraightLineShapeViewModel(lineFeature));
                            }
                        }

                        VisualShapes.Add(new StenosisShapeViewModel(stenosisFeature));
                    }
                }
            }
        }

        private void OnAutoMeasureResultCollectionChanged(object sender,
           CollectionChangedArgs<CarotidMeasureFeature> e)
        {
            // One handler serves every watched feature. The sender is not used, and removed
            // results are matched against all shapes by their bound feature.
            if (e.RemovedItems != null)
            {
                foreach (var autoMeasureFeature in e.RemovedItems)
                {
                    var ShapeSearch = VisualShapes.FirstOrDefault(shape => shape.CarotidMeasureFeature == autoMeasureFeature);

                    if (ShapeSearch != null)
                    {
                        ShapeSearch.Dispose();
                        VisualShapes.Remove(ShapeSearch);
                    }
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var autoMeasureFeature in e.AddedItems)
                {
                    // Only AutoMeasureResultFeature and StraightLineFeature results get shapes;
                    // other result kinds are ignored.
                    if (autoMeasureFeature is AutoMeasureResultFeature autoMeasureResultFeature)
                    {
                        VisualShapes.Add(new AutoMeasureShapeViewModel(autoMeasureResultFeature));
                    }
                    else if (autoMeasureFeature is StraightLineFeature lineFeature)
                    {
                        VisualShapes.Add(new StraightLineShapeViewModel(lineFeature));
                    }
                }
            }
        }

        protected override void DoDispose()
        {
            // Only the manager subscription is detached here; per-feature result handlers are
            // detached only when their feature is removed.
            _carotidMeasureManager.CarotidFeatureCollectionChanged -= OnCarotidMeasureFeatureCollectionChanged;
            
            base.DoDispose();
        }
    }
}
