/*
 * View model for a protocol item that shows its coefficient parameter as an up/down control,
 * linked through a FloatParameterAdapter whose activity follows this item's IsActive.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class FlowVolTaMaxVM:ProtocolItemVM
    {
        public UpDownViewModel Coefficient { get; private set; }


        public FlowVolTaMaxVM(FlowVolTaMax flowVolTaMax,MeasureItemVM parentItem = null):base(flowVolTaMax,parentItem)
        {
            if (flowVolTaMax == null)
            {
                throw new System.ArgumentException();
            }
            Coefficient = new UpDownViewModel(flowVolTaMax.Coefficient.Name) { Adapter = new FloatParameterAdapter(flowVolTaMax.Coefficient) };
        }



        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // The adapter tracks parameter value changes only while active, so this item's
            // activation is passed on to it.
            var adapter = Coefficient.Adapter as FloatParameterAdapter;
            if (adapter != null)
            {
                adapter.IsActive = IsActive;
            }
        }
    } 
    
    
}
