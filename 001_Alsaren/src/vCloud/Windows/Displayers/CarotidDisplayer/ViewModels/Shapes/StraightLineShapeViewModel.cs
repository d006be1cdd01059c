/*
 * Shape view model for a straight-line feature that adds nothing to the base class, which tracks
 * the feature's points and annotation.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes
{
    public class StraightLineShapeViewModel : MeasureShapeBaseViewModel
    {
        public StraightLineShapeViewModel(StraightLineFeature feature) : base(feature)
        {

        }
    }
}
