/*
 * Menu entry for the Ant.CCA IMT measure item, with a translated explanation that the base class
 * keeps only when the language is Chinese.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public class AntItemViewModel : Carotid3DMeasureItemViewModel
    {

        public AntItemViewModel(Carotid3DMeasureItem carotid3DMeasureItem)
            : base(carotid3DMeasureItem)
        {
            Description = "Ant.CCA IMT";
            Explain = TranslateHelper.Translate("Ant");
        }
    }
}
