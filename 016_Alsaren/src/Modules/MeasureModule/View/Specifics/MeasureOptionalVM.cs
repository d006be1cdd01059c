/*
 * Base view model for protocol items that offer a list of optional values, exposing the list, a
 * header and the chosen value for binding.
 */
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.View.Menus;
using System.Collections.Generic;
using Alsaren.Modules.MeasureModule.View.WorkSheets;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class MeasureOptionalVM : ProtocolItemVM, IOptionalVM
    {
        public List<OptionalValueVM> OptionalValues { get; set; }

        // add for user to selecte speed weight directly
        public OptionalValueVM SelecteValue { get; set; }

        public string Header { get; set; }

        /// <summary>
        /// Returns the instance itself, so bindings can reach this item through a named property.
        /// </summary>
        public MeasureOptionalVM OptionalItem { get { return this; } }

        public MeasureOptionalVM(IProtocolItem item, MeasureItemVM parentItem = null)
            : base(item, parentItem)
        {
        }

        /// <summary>
        /// Called by an OptionalValueVM when it becomes selected; the base does nothing and derived
        /// items can react.
        /// </summary>
        public virtual void UpdateSelecteValue(OptionalValueVM optionalVM)
        {
        }
    }
}
