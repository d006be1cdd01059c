/*
 * Menu entry for the intima detection item, with a translated IntimaDetection explanation that the
 * base keeps only when the language is Chinese.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public class IntimaDetectionItemViewModel : Carotid3DMeasureItemViewModel
    {
        public IntimaDetectionItemViewModel(Carotid3DMeasureItem carotid3DMeasureItem)
                : base(carotid3DMeasureItem)
        {
            Description = "Intima Detection";
            Explain = TranslateHelper.Translate("IntimaDetection");
        }
    }
}
