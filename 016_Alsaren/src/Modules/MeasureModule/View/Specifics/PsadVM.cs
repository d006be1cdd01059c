/*
 * View model for a PSAD item that exposes its PSA and PPSA coefficient values as two input fields
 * whose activity follows this item.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class PsadVM:ProtocolItemVM
    {
        public MeasureInputVM PpsaCoefficient { get; private set; }

        public MeasureInputVM Psa { get; private set; }


        public PsadVM(ProtocolItem item,MeasureItemVM parentItem):base(item,parentItem)
        {
            // Any item other than a PSAD is rejected with an ArgumentException.
            var realItem = item as PSAD;
            if (realItem == null)
            {
                throw new ArgumentException();
            }
            Psa = new MeasureInputVM(realItem.PSA);
            PpsaCoefficient = new MeasureInputVM(realItem.PPSACoefficient);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Each input listens for value changes only while active, so both follow this item's
            // state.
            Psa.IsActive = IsActive;
            PpsaCoefficient.IsActive = IsActive;
        }
    }
}
