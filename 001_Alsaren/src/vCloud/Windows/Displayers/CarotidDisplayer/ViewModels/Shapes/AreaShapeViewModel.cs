/*
 * A measure shape for area features that adds nothing to MeasureShapeBaseViewModel beyond its
 * type.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class AreaShapeViewModel : MeasureShapeBaseViewModel
    {
        public AreaShapeViewModel(CarotidMeasureFeature feature) : base(feature)
        {
        }
    }
}
