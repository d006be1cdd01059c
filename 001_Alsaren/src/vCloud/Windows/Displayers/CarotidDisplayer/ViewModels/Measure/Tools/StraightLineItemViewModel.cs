/*
 * Menu entry labelled Distance for straight-line items; stenosis entries also use it for their D1
 * and D2 children and override the label.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public class StraightLineItemViewModel : Carotid3DMeasureItemViewModel
    {
        public StraightLineItemViewModel(Carotid3DMeasureItem carotid3DMeasureItem)
            :base(carotid3DMeasureItem)
        {
            Description = "Distance";
            Explain = TranslateHelper.Translate("Distance");
        }
    }
}
