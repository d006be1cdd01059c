/*
 * Concrete result row that is built either from a live feature or from fixed text with no feature,
 * in which case its value and unit never update.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results
{
    public class CarotidFeatureNodeViewModel : CarotidBaseNodeViewModel
    {
        public CarotidFeatureNodeViewModel(string briefName, CarotidMeasureFeature measureFeature)
            : base(briefName, measureFeature)
        {
        }

        /// <summary>
        /// Passing null to the base skips all event subscription, so only the values given here are
        /// shown.
        /// </summary>
        public CarotidFeatureNodeViewModel(string briefName, string displayValue, string unit = null)
            : base(briefName, null)
        {
            DisplayValue = displayValue;
            DisplayMeasureUnit = unit;
        }
    }
}
