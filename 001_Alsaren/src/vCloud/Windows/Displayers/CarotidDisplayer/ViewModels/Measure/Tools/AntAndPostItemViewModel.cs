/*
 * Menu entry for the both-sides measure, labelled "Both.CCA IMT"; the base class keeps its
 * translated explanation only when the language is Chinese.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public class AntAndPostItemViewModel : Carotid3DMeasureItemViewModel
    {
        public AntAndPostItemViewModel(Carotid3DMeasureItem carotid3DMeasureItem)
            :base(carotid3DMeasureItem)
        {
            Description = "Both.CCA IMT";
            Explain = TranslateHelper.Translate("Both");
        }
    }
}
