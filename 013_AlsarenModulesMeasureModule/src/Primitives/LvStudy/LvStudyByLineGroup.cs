// Written for the build: declared nowhere in the sources. The M-mode LV study from two four-point
// line groups, diastolic and systolic (DiastolicLineKey, SystolicLineKey, as MeasureTypes names the
// children), each giving IVS, LVID and LVPW; LvStudyCal works out the rest from them.
using System;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    /// <summary>
    /// Two children, Diastolic and Systolic, each an LvStudyLineSegmentsGroup. The calculator reads
    /// named values from each group's feature, not lengths from its geometry.
    /// </summary>
    public class LvStudyByLineGroup : ProtocolItem
    {
        internal static readonly string DiastolicLineKey = "Diastolic";
        internal static readonly string SystolicLineKey = "Systolic";

        internal LvStudyByLineGroup(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // The as-casts give null for a child of another type; ValueOf treats a null group as
            // giving NaN for every value.
            Diastolic = meta.ChildItems[DiastolicLineKey].CreateItem(this) as LvStudyLineSegmentsGroup;
            Systolic = meta.ChildItems[SystolicLineKey].CreateItem(this) as LvStudyLineSegmentsGroup;
            ChildItems.Add(Diastolic);
            ChildItems.Add(Systolic);
        }

        internal LvStudyLineSegmentsGroup Diastolic { get; private set; }

        internal LvStudyLineSegmentsGroup Systolic { get; private set; }

        internal static LvStudyByLineGroup Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvStudyByLineGroup)
            {
                throw new ArgumentException();
            }

            var item = new LvStudyByLineGroup(meta, parent);
            item.Calculator = new LineGroupCal(item);
            return item;
        }

        /// <summary>
        /// Supplies the six wall and cavity values to LvStudyCal, which computes the outputs from
        /// them.
        /// </summary>
        internal class LineGroupCal : LvStudyCal<LvStudyByLineGroup>
        {
            internal LineGroupCal(LvStudyByLineGroup item) : base(item)
            {
            }

            internal LineGroupCal()
            {
            }

            /// <summary>
            /// A null group, a missing feature, a missing key or a value that is not a FloatValue
            /// each give NaN. The value is passed on in whatever unit the group stored, with no
            /// conversion.
            /// </summary>
            private static float ValueOf(LvStudyLineSegmentsGroup group, string key)
            {
                ValueBase value = null;
                if (group != null && group.Feature != null)
                {
                    group.Feature.Values.TryGetValue(key, out value);
                }
                var floatValue = value as FloatValue;
                return floatValue != null ? floatValue.Value : float.NaN;
            }

            /// <summary>
            /// Always returns true, so any missing value reaches LvStudyCal as NaN. The diastolic
            /// group fills the d parameters and the systolic group the s parameters; the order of
            /// the assignments does not matter.
            /// </summary>
            protected override bool TryGetParameters(out float ivss, out float lvids, out float lvpws, out float ivsd,
                                                     out float lvidd, out float lvpwd)
            {
                ivsd = ValueOf(RefItem.Diastolic, "IVS");
                lvidd = ValueOf(RefItem.Diastolic, "LVID");
                lvpwd = ValueOf(RefItem.Diastolic, "LVPW");
                ivss = ValueOf(RefItem.Systolic, "IVS");
                lvids = ValueOf(RefItem.Systolic, "LVID");
                lvpws = ValueOf(RefItem.Systolic, "LVPW");
                return true;
            }
        }
    }
}
