/*
 * View model for a heart rate item that shows its heart cycle parameter as a two-column choice
 * list. The list is driven by a cycling FloatParameterAdapter that is switched on and off together
 * with this item.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class HrVM:ProtocolItemVM
    {
        public ChoicesViewModel HeartCycle { get; private set; }


        public HrVM(HeartRate heartRateItem,MeasureItemVM parentItem):base(heartRateItem,parentItem)
        {
            if (heartRateItem == null)
            {
                throw new ArgumentNullException("heartRateItem");
            }
            // isCycle true lets index moves wrap past either end of the parameter's range.
            HeartCycle = new ChoicesViewModel(heartRateItem.HeartCycle.Name, false)
            {
                Adapter = new FloatParameterAdapter(heartRateItem.HeartCycle, true),
                Columns = 2
            };
        }


        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Passing activity on makes the adapter subscribe to, or release, the parameter's
            // value changes.
            var adapter = HeartCycle.Adapter as FloatParameterAdapter;
            if (adapter != null)
            {
                adapter.IsActive = IsActive;
            }
        }
    }
}
