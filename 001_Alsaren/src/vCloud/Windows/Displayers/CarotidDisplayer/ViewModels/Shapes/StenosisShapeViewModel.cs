/*
 * Shape view model for a stenosis feature; all point and annotation tracking comes from the base
 * class, and the typed feature is only stored.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class StenosisShapeViewModel : MeasureShapeBaseViewModel
    {
        private readonly StenosisFeature _feature;

        public StenosisShapeViewModel(StenosisFeature feature) : base(feature)
        {
            _feature = feature;
        }
    }
}
