/*
 * Extends LvStudySinglePlane with two AreaPerimeter children read from the meta under "A4C LVAd"
 * and "A4C LVAs". Its calculator derives the two volumes from two areas and a length through
 * LvMultiAreaDistacneVolume. Lvedv combines the LvAd area, the LvLd line length and the A4cLvAd
 * area; Lvesv combines their LvAs, LvLs and A4cLvAs counterparts. SV, EF, SI, CO and CI then
 * follow from LvStudyExBaseCal. Create checks the meta's BaseType before construction.
 */
#region

using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;

#endregion

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    #region LvStudyMultiAreaDistacne

    public class LvStudyMultiAreaDistacne : LvStudySinglePlane
    {
        #region Properties

        /// <summary>
        /// Set in the constructor. It is null when the child meta creates something that is not an
        /// AreaPerimeter, and in that case it is not added to ChildItems.
        /// </summary>
        internal AreaPerimeter A4cLvAd { get; private set; }

        internal AreaPerimeter A4cLvAs { get; private set; }

        #endregion

        #region Constructors

        internal LvStudyMultiAreaDistacne(ItemMeta meta, IMeasureItem parent) : base(meta, parent)
        {
            // Looks up the child meta by key. An item is added to ChildItems only when it is an
            // AreaPerimeter.
            A4cLvAd = meta.ChildItems[A4cLvAdKey].CreateItem(this) as AreaPerimeter;

            if (A4cLvAd != null)
            {
                ChildItems.Add(A4cLvAd);
            }

            A4cLvAs = meta.ChildItems[A4cLvAsKey].CreateItem(this) as AreaPerimeter;

            if (A4cLvAs != null)
            {
                ChildItems.Add(A4cLvAs);
            }
        }

        #endregion

        internal static LvStudyMultiAreaDistacne Create(ItemMeta meta, IMeasureItem parent)
        {
            // Rejects a null meta, or one whose BaseType is not LvMultiAreaDistacne, with
            // ArgumentException before anything is constructed.
            if (meta == null || meta.BaseType != MeasureTypes.LvMultiAreaDistacne)
            {
                throw new ArgumentException();
            }

            var item = new LvStudyMultiAreaDistacne(meta, parent);

            item.Calculator = new LvMultiAreaDistacneCal(item);

            return item;
        }

        /// <summary>
        /// Must match the child keys in the meta that is passed to the constructor.
        /// </summary>
        internal static readonly string A4cLvAdKey = "A4C LVAd";

        internal static readonly string A4cLvAsKey = "A4C LVAs";

        internal class LvMultiAreaDistacneCal : LvStudyExBaseCal<LvStudyMultiAreaDistacne>
        {
            #region Constructors

            internal LvMultiAreaDistacneCal(LvStudyMultiAreaDistacne item) : base(item)
            {
            }

            internal LvMultiAreaDistacneCal()
            {
            }

            #endregion

            #region Overrides of LvStudyExBaseCal

            /// <summary>
            /// Returns NaN unless both the LvAd and LvLd features exist and all three inputs are
            /// present. The result is rounded here and rounded again when the base writes LVEDV.
            /// </summary>
            protected override float Lvedv()
            {
                float result = float.NaN;

                if (RefItem.LvAd.Feature != null && RefItem.LvLd.Feature != null)
                {
                    ValueBase valueAd1 = null;

                    // When "Area" is missing, valueAd1 stays null and the cast fails. The same
                    // happens when the value is not a FloatValue. In both cases a1 stays NaN and
                    // the volume is NaN.
                    RefItem.LvAd.Feature.Values.TryGetValue("Area", out valueAd1);

                    float a1 = float.NaN;

                    var ad1 = valueAd1 as FloatValue;

                    if (ad1 != null)
                    {
                        a1 = ad1.Value;
                    }

                    StraightLineFeature polylineLd = RefItem.LvLd.GeoFeature;

                    float length = float.NaN;

                    if (polylineLd != null)
                    {
                        // The length comes from the line geometry itself, not from a stored value,
                        // and is narrowed to float.
                        length = (float) polylineLd.Length;
                    }

                    float a2 = float.NaN;

                    MeasuredFeature featureAd2 = RefItem.A4cLvAd.Feature;

                    if (featureAd2 != null)
                    {
                        ValueBase valueAd2 = null;

                        featureAd2.Values.TryGetValue("Area", out valueAd2);

                        if (valueAd2 != null)
                        {
                            var ad2 = valueAd2 as FloatValue;

                            if (ad2 != null)
                            {
                                a2 = ad2.Value;
                            }
                        }
                    }

                    // All three inputs must be non-NaN. For example, a second area with no "Area"
                    // value yet keeps the volume at NaN.
                    if (!float.IsNaN(a1) && !float.IsNaN(length) && !float.IsNaN(a2))
                    {
                        result = RoundValue(CardiacFormulas.LvMultiAreaDistacneVolume(a1, a2, length));
                    }
                }

                return result;
            }

            /// <summary>
            /// Mirrors Lvedv with the systolic counterparts: the LvAs area, the LvLs length and the
            /// A4cLvAs area. The local names are kept from Lvedv.
            /// </summary>
            protected override float Lvesv()
            {
                float result = float.NaN;

                if (RefItem.LvAs.Feature != null && RefItem.LvLs.Feature != null)
                {
                    ValueBase valueAd1 = null;

                    RefItem.LvAs.Feature.Values.TryGetValue("Area", out valueAd1);

                    float a1 = float.NaN;

                    var ad1 = valueAd1 as FloatValue;

                    if (ad1 != null)
                    {
                        a1 = ad1.Value;
                    }

                    StraightLineFeature polylineLd = RefItem.LvLs.GeoFeature;

                    float length = float.NaN;

                    if (polylineLd != null)
                    {
                        length = (float) polylineLd.Length;
                    }

                    float a2 = float.NaN;

                    MeasuredFeature featureAd2 = RefItem.A4cLvAs.Feature;

                    if (featureAd2 != null)
                    {
                        ValueBase valueAd2 = null;

                        featureAd2.Values.TryGetValue("Area", out valueAd2);

                        if (valueAd2 != null)
                        {
                            var ad2 = valueAd2 as FloatValue;

                            if (ad2 != null)
                            {
                                a2 = ad2.Value;
                            }
                        }
                    }

                    // Requires all three systolic inputs to be present before the volume formula
                    // is used.
                    if (!float.IsNaN(a1) && !float.IsNaN(length) && !float.IsNaN(a2))
                    {
                        result = RoundValue(CardiacFormulas.LvMultiAreaDistacneVolume(a1, a2, length));
                    }
                }

                return result;
            }

            #endregion
        }
    }

    #endregion
}
