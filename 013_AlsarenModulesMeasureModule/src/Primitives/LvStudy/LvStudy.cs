// Written for the build: declared nowhere in the sources. The LV study from six lines (IVSd, IVSs,
// LVIDs, LVIDd, LVPWd, LVPWs, as MeasureTypes names the children): LvStudyCal works out the volumes
// (Teichholz or cube), SV, EF, %FS, the masses and their indexes from their lengths.
using System;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public class LvStudy : ProtocolItem
    {
        internal static readonly string LineIVSdKey = "IVSd";
        internal static readonly string LineIVSsKey = "IVSs";
        internal static readonly string LineLVIDsKey = "LVIDs";
        internal static readonly string LineLviDdKey = "LVIDd";
        internal static readonly string LineLvpWdKey = "LVPWd";
        internal static readonly string LineLvpWsKey = "LVPWs";

        internal LvStudy(ItemMeta meta, IMeasureItem parent)
            : base(meta, true, parent)
        {
        }

        /// <summary>
        /// The length of the named line (NaN until it is measured).
        /// </summary>
        internal float LengthOf(string key)
        {
            var line = ChildItems.TryGetItem(key) as StraightLine;
            return line != null && line.GeoFeature != null ? (float)line.GeoFeature.Length : float.NaN;
        }

        internal static LvStudy Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.LvStudy)
            {
                throw new ArgumentException();
            }

            var item = new LvStudy(meta, parent);
            item.Calculator = new SixLinesCal(item);
            return item;
        }

        internal class SixLinesCal : LvStudyCal<LvStudy>
        {
            internal SixLinesCal(LvStudy item) : base(item)
            {
            }

            internal SixLinesCal()
            {
            }

            protected override bool TryGetParameters(out float ivss, out float lvids, out float lvpws, out float ivsd,
                                                     out float lvidd, out float lvpwd)
            {
                ivss = RefItem.LengthOf(LineIVSsKey);
                lvids = RefItem.LengthOf(LineLVIDsKey);
                lvpws = RefItem.LengthOf(LineLvpWsKey);
                ivsd = RefItem.LengthOf(LineIVSdKey);
                lvidd = RefItem.LengthOf(LineLviDdKey);
                lvpwd = RefItem.LengthOf(LineLvpWdKey);
                return true;
            }
        }
    }
}
