/*
 * Menu entry for the area measure item, labelled Area and explained by the TraceArea translation,
 * which the base keeps only in Chinese.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public class AreaItemViewModel : Carotid3DMeasureItemViewModel
    {
        public AreaItemViewModel(Carotid3DMeasureItem carotid3DMeasureItem)
            :base(carotid3DMeasureItem)
        {
            Description = "Area";
            Explain = TranslateHelper.Translate("TraceArea");
        }
    }
}
