/*
 * Stenosis menu entry whose two children, D1 and D2, wrap the stenosis item's first two inner
 * items as distance entries.
 */
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools
{
    public class StenosisItemViewModel : Carotid3DMeasureItemViewModel
    {
        public StenosisItemViewModel(Carotid3DMeasureItem carotid3DMeasureItem) 
            : base(carotid3DMeasureItem)
        {
            Description = "%Stenosis";
            Explain = TranslateHelper.Translate("Stenosis");
            // The cast fails for any other item type, and fewer than two inner items throw an
            // exception; inner items beyond the second get no entry. Selecting D1 below makes
            // innerItems[0] the selected inner item.
            var innerItems = ((StenosisMeasureItem)Carotid3DMeasureItem).InnerItems;
            if (innerItems.Count < 2)
            {
                throw new System.Exception("Stenosis measure inner item count is wrong");
            }

            MultiItems.Add(new StraightLineItemViewModel(innerItems[0]) { Description = "D1" });
            MultiItems.Add(new StraightLineItemViewModel(innerItems[1]){Description = "D2"});

            SelectedMultiItem = MultiItems.Count > 0 ? MultiItems[0] : null;
        }
    }
}
