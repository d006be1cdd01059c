/*
 * View model for a VasPlaques item that offers a zone-count up/down control, a critical-thickness
 * input and a nested measure item for its distance lines.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class VasPlaquesVM:ProtocolItemVM
    {
        public UpDownViewModel Zones { get; private set; }

        public MeasureInputVM CriticalThickness { get; private set; }

        public MeasureItemVM Distance { get; private set; }

        public VasPlaquesVM(IProtocolItem item,MeasureItemVM parentItem) : base(item,parentItem)
        {
            var veBuilder = item as VasPlaques;
            if (veBuilder == null)
            {
                throw new ArgumentException();
            }
            // The zone count is bound to the splitter's Zones parameter through a cycling
            // FloatParameterAdapter.
            Zones = new UpDownViewModel("Zone#")
            {
                Adapter = new FloatParameterAdapter(veBuilder.Splitter.Zones)
            };
            CriticalThickness = new MeasureInputVM(veBuilder.CriticalThickness);
            // The distance lines become a child measure item with this view model as its parent.
            Distance = new MeasureItemVM(veBuilder.DistanceLines, this);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Activity is passed on to the zone adapter and to the thickness input.
            var adapter = Zones.Adapter as FloatParameterAdapter;
            if (adapter != null)
            {
                adapter.IsActive = IsActive;
            }
            CriticalThickness.IsActive = IsActive;
        }
    }
}
