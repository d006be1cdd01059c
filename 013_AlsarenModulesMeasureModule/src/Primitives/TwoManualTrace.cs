/*
 * Groups two manual traces, "Intima" and "Vessel Wall", as child items of one protocol item. Its
 * calculator produces no outputs of its own: every calculation is passed up to the parent item's
 * calculator, which is expected to combine the two traces.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class TwoManualTrace : ProtocolItem
    {
        internal static readonly string IntimaKey = "Intima";
        internal static readonly string VesselWallKey = "Vessel Wall";

        internal TwoManualTrace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // A meta child that does not create a ManualTrace leaves the property null.
            IntimaTrace = meta.ChildItems[IntimaKey].CreateItem(this) as ManualTrace;
            VesselWallTrace = meta.ChildItems[VesselWallKey].CreateItem(this) as ManualTrace;
            ChildItems.Add(IntimaTrace);
            ChildItems.Add(VesselWallTrace);
        }

        internal static TwoManualTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            // A meta of another base type is rejected; a null meta passes this check but fails in
            // the constructor when ChildItems is read.
            if (meta != null && meta.BaseType != MeasureTypes.TwoManualTrace)
                throw new ArgumentException();
            
            var result = new TwoManualTrace(meta, parent);
            result.Calculator = new TwoManualTraceCal(result);
            return result;
        }

        #region Children Item

        public ManualTrace IntimaTrace
        {
            get;
            private set;
        }

        public ManualTrace VesselWallTrace
        {
            get;
            private set;
        }
        #endregion

        /// <summary>
        /// Represent twin-area.
        /// </summary>
        internal class TwoManualTraceCal : Calculator<TwoManualTrace>
        {

            protected internal override string[] SupportedOutputKeys
            {
                // Empty, since results come from the parent's calculator.
                get { return new string[]{}; }
            }

            public TwoManualTraceCal(TwoManualTrace item)
                :base(item)
            {
            }
            public TwoManualTraceCal()
            {

            }
            protected override void OnCalculate()
            {

                // This requires the item to have a parent with a calculator; an item created
                // without a parent cannot calculate.
                RefItem.Parent.Calculator.Calculate();


            }
        }
    }
}
