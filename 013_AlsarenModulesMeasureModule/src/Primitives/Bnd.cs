/*
 * Builds a protocol item from two child depth-to-baseline items, BNR and BNS. It attaches a
 * calculator that converts both child values to centimetres, passes them to UrologyFormulas.BND
 * and writes the rounded result under the output key BND. When the item is deactivated while
 * unfinished and neither child has drawn a depth, its top-level feature is deleted and all its
 * steps are undone.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using System.Windows;
using System;
using Alsaren.Models.Base.Persistence;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    internal class Bnd : ProtocolItem
    {
        public DepthToBaseLine BNR { get; private set; }
        public DepthToBaseLine BNS { get; private set; }

        internal Bnd(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // The children are created from the child metas stored under BNR and BNS. A cast gives
            // null if the created child is not a DepthToBaseLine, and the children are added to
            // ChildItems only when both casts succeed.
            BNR = meta.ChildItems["BNR"].CreateItem(this) as DepthToBaseLine;
            BNS = meta.ChildItems["BNS"].CreateItem(this) as DepthToBaseLine;
            if (!(BNR == null || BNS == null ))
            {
                this.ChildItems.Add(BNR);
                this.ChildItems.Add(BNS);
            }
        }

        protected internal override void OnDeActivate()
        {
            // Cleanup runs only for an abandoned item: it is not finished, neither child has a
            // geometry feature, and its own feature exists with no parent feature.
            if (State != ItemStates.Finished && (BNR.Depth.GeoFeature == null && BNS.Depth.GeoFeature == null &&
                Feature != null && Feature.Parent == null))
            {
                // The feature is deleted through the measure service before all steps are undone,
                // and the base deactivation runs in every case afterwards.
                ServiceManager.Instance.GetService<IMeasureService>().DeleteTopFeature(Feature);
                this.UnExecute(UnExecuteAction.AllSteps);
            }
            base.OnDeActivate();
        }

        internal static Bnd CreateBnd(ItemMeta meta, IMeasureItem parent)
        {
            // Only metadata whose base type is Bnd is accepted; null or any other type throws
            // ArgumentException.
            if (meta == null || meta.BaseType != MeasureTypes.Bnd)
            {
                throw new ArgumentException();
            }
            var retVal = new Bnd(meta, parent);
            retVal.Calculator = new SubtractTowDepthCal(retVal);
            return retVal;
        }

        internal class SubtractTowDepthCal : Calculator<Bnd>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "BND" }; }
            }

            public SubtractTowDepthCal(Bnd item) : base(item) { }

            public SubtractTowDepthCal()
            {
            }
            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    // NaN stays the result when either child feature or value is missing or a unit
                    // conversion fails, and that NaN is still passed through RoundValue to
                    // UpdateValue.
                    var retValue = float.NaN;
                    if (RefItem.BNR.Feature != null && RefItem.BNS.Feature != null)
                    {
                        var valueOfBNR = RefItem.BNR.Feature.Value as FloatValue;
                        var valueOfBNS = RefItem.BNS.Feature.Value as FloatValue;
                        if (valueOfBNR != null && valueOfBNS != null)
                        {
                            float depthFromBNR;
                            float depthFromBNS;
                            // Both depths are converted to centimetres before the formula is
                            // called, which matches the centimetre unit written with the result;
                            // if either conversion fails, the result stays NaN.
                            if (valueOfBNR.Value.TryConvertUnit(valueOfBNR.Unit, Unit.cm, out depthFromBNR) &&
                                valueOfBNS.Value.TryConvertUnit(valueOfBNS.Unit, Unit.cm, out depthFromBNS))
                            {
                                retValue = UrologyFormulas.BND(depthFromBNR, depthFromBNS);
                                 
                            }
                        }
                    }
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(retValue), Unit.cm, true);
                }
            }
        }
    }
}
