/*
 * Measures a twin-area ratio from two child circles, Area1 and Area2, which are built from the
 * meta entries "Area1" and "Area2" and registered as children. Create attaches StrainRatioCal,
 * which divides Area2's value by Area1's and writes the result to the "B/A" output. Through
 * IParameterAb the same circles are exposed as parameters A and B.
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
    public class StrainRatio : ProtocolItem, IParameterAb
    {
        internal static readonly string Area1Key = "Area1";
        internal static readonly string Area2Key = "Area2";

        public StrainRatio(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Area1 = meta.ChildItems[Area1Key].CreateItem(this) as Circle;
            Area2 = meta.ChildItems[Area2Key].CreateItem(this) as Circle;
            ChildItems.Add(Area1);
            ChildItems.Add(Area2);
        }

        /// <summary>
        /// Items built with the constructor alone have no calculator; this factory is what makes
        /// the ratio computable.
        /// </summary>
        internal static StrainRatio Create(ItemMeta meta, IMeasureItem parent)
        {
            var result = new StrainRatio(meta, parent);
            result.Calculator = new StrainRatioCal(result);
            return result;
        }

        #region Children Item

        public Circle Area1
        {
            get;
            private set;
        }

        public Circle Area2
        {
            get;
            private set;
        }
        #endregion
        IMeasureItem IParameterAb.ParamA
        {
            get { return this.Area1; }
        }

        IMeasureItem IParameterAb.ParamB
        {
            get { return this.Area2; }
        }

        /// <summary>
        /// Represent twin-area.
        /// </summary>
        internal class StrainRatioCal : Calculator<StrainRatio>
        {

            protected internal override string[] SupportedOutputKeys
            {
                // Both keys are offered, but OnCalculate writes a number only to "B/A".
                get { return new[] { "StrainRatio", "B/A" }; }
            }

            public StrainRatioCal(StrainRatio twoStuff)
                : base(twoStuff)
            {
            }

            internal StrainRatioCal()
            {
            }


            protected override void OnCalculate()
            {
                // With no feature on the item nothing is calculated and the old values stay.
                if (RefItem.Feature != null)
                {
                    var area1Value = 0.0;
                    var area2Value = 0.0;
                    /* 清空当前所有值 */
                    RefItem.Feature.Values.Clear();

                    /* 更新Output对应的值 */
                    RefItem.Feature.UpdateValue(PrimaryOutput, string.Empty);

                    // When either circle lacks a feature, both values stay 0.0, and the ratio
                    // becomes 0/0, which is NaN for doubles.
                    if (RefItem.Area1.Feature != null
                        && RefItem.Area2.Feature != null)
                    {
                        // A feature value that is not a FloatValue counts as 0.0.
                        var fv1 = RefItem.Area1.Feature.Value as FloatValue;
                        if (fv1 != null)
                        {
                            area1Value = fv1.Value;
                        }

                        var fv2 = RefItem.Area2.Feature.Value as FloatValue;
                        if (fv2 != null)
                        {
                            area2Value = fv2.Value;
                        }
                    }

                    var result = Calculate(area1Value,area2Value);

                    // Only the first output named "B/A" gets the rounded, unitless ratio; if no
                    // output has that name, nothing numeric is stored.
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "B/A"))
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(result), Unit.None, true);
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns d2 divided by d1. For example, Area1 = 2.0 and Area2 = 3.0 give 1.5. Under
            /// IEEE rules, d1 = 0 gives infinity, or NaN when d2 is also 0.
            /// </summary>
            public static double Calculate(double d1, double d2)
            {
                return d2 / d1;
            }
        }
    }
}
