/*
 * A measure shape for automatic measurement features; all behaviour comes from
 * MeasureShapeBaseViewModel, and this class only gives it a distinct type.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class AutoMeasureShapeViewModel : MeasureShapeBaseViewModel
    {
        public AutoMeasureShapeViewModel(CarotidMeasureFeature feature) : base(feature)
        {
        }
    }
}
