// Written for the build: declared nowhere in the sources. The single-plane (area-length) LV study:
// diastolic and systolic areas and lengths (LvAdKey, LvLdKey, LvAsKey, LvLsKey, as MeasureTypes names the
// children), each volume 0.85 x A² / L; LvStudyMultiAreaDistacne adds the A4C areas to it.
using System;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    /// <summary>
    /// Holds two area-and-length pairs, LVAd with LVLd for diastole and LVAs with LVLs for systole.
    /// The areas are AreaPerimeter children and the lengths are StraightLine children.
    /// </summary>
    public class LvStudySinglePlane : ProtocolItem
    {
        internal static readonly string LvAdKey = "LVAd";
        internal static readonly string LvLdKey = "LVLd";
        internal static readonly string LvAsKey = "LVAs";
        internal static readonly string LvLsKey = "LVLs";

        internal LvStudySinglePlane(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // The as-casts leave a property null when a child meta builds another type. Volume
            // turns a null or unmeasured line into NaN.
            LvAd = meta.ChildItems[LvAdKey].CreateItem(this) as AreaPerimeter;
            LvLd = meta.ChildItems[LvLdKey].CreateItem(this) as StraightLine;
            LvAs = meta.ChildItems[LvAsKey].CreateItem(this) as AreaPerimeter;
            LvLs = meta.ChildItems[LvLsKey].CreateItem(this) as StraightLine;
            ChildItems.Add(LvAd);
            ChildItems.Add(LvLd);
            ChildItems.Add(LvAs);
            ChildItems.Add(LvLs);
        }

        internal AreaPerimeter LvAd { get; private set; }

        internal StraightLine LvLd { get; private set; }

        internal AreaPerimeter LvAs { get; private set; }

        internal StraightLine LvLs { get; private set; }

        internal static LvStudySinglePlane Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvSinglePlane)
            {
                throw new ArgumentException();
            }

            var item = new LvStudySinglePlane(meta, parent);
            item.Calculator = new LvSinglePlaneCal(item);
            return item;
        }

        /// <summary>
        /// Overrides only Lvedv and Lvesv. LvStudyExBaseCal derives everything else from these two
        /// volumes.
        /// </summary>
        internal class LvSinglePlaneCal : LvStudyExBaseCal<LvStudySinglePlane>
        {
            internal LvSinglePlaneCal(LvStudySinglePlane item) : base(item)
            {
            }

            internal LvSinglePlaneCal()
            {
            }

            /// <summary>
            /// Gives NaN when TwoArea.AreaOf gives no area, or when the line is missing or
            /// unmeasured. Otherwise the line's double length is narrowed to float, the formula's
            /// out value d is discarded, and the volume is rounded here, so the base calculator
            /// works with rounded volumes.
            /// </summary>
            private float Volume(AreaPerimeter areaItem, StraightLine lineItem)
            {
                var area = TwoArea.AreaOf(areaItem);
                if (area == null || lineItem == null || lineItem.GeoFeature == null) return float.NaN;
                double d;
                return RoundValue(CardiacFormulas.LvSinglePlaneVolume(area.Value, (float)lineItem.GeoFeature.Length, out d));
            }

            /// <summary>
            /// End-diastolic volume uses the diastolic area together with the diastolic length.
            /// </summary>
            protected override float Lvedv()
            {
                return Volume(RefItem.LvAd, RefItem.LvLd);
            }

            /// <summary>
            /// End-systolic volume uses the systolic area together with the systolic length;
            /// pairing it with a diastolic part would mix phases.
            /// </summary>
            protected override float Lvesv()
            {
                return Volume(RefItem.LvAs, RefItem.LvLs);
            }
        }
    }
}
