/*
 * Menu entry for the plaque detection item, with a translated PlaqueDetection explanation that the
 * base keeps only when the language is Chinese.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public class PlaqueDetectionViewModel : Carotid3DMeasureItemViewModel
    {
        public PlaqueDetectionViewModel(Carotid3DMeasureItem carotid3DMeasureItem) 
              : base(carotid3DMeasureItem)
        {
            Description = "Plaque Detection";
            Explain = TranslateHelper.Translate("PlaqueDetection");
        }
    }
}
