// Written for the build: declared nowhere in the sources. Two areas measured one after the other
// (Area1Key, Area2Key, as MeasureTypes names the children): their A/B ratio (also HC/AC) or the
// stenosis between them (each area's "Area" output), or HC/AC.
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class TwoArea : ProtocolItem, IParameterAb
    {
        internal static readonly string Area1Key = "Area1";
        internal static readonly string Area2Key = "Area2";

        internal TwoArea(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Area1 = meta.ChildItems[Area1Key].CreateItem(this);
            Area2 = meta.ChildItems[Area2Key].CreateItem(this);
            ChildItems.Add(Area1);
            ChildItems.Add(Area2);
        }

        internal MeasureItem Area1 { get; private set; }

        internal MeasureItem Area2 { get; private set; }

        IMeasureItem IParameterAb.ParamA { get { return Area1; } }

        IMeasureItem IParameterAb.ParamB { get { return Area2; } }

        internal static TwoArea Create(ItemMeta meta, IMeasureItem parent)
        {
            var item = new TwoArea(meta, parent);
            if (meta.BaseType == MeasureTypes.StenosisTwoArea)
            {
                item.Calculator = new StenosisCal(item);
            }
            else if (meta.BaseType == MeasureTypes.AbRatioTwoArea)
            {
                item.Calculator = new AbRatioCal(item, AreaOf);
            }
            else
            {
                // HC/AC: the ratio of the two circumferences, each item's own value.
                item.Calculator = new AbRatioCal(item);
            }
            return item;
        }

        internal static FloatValue AreaOf(IMeasureItem item)
        {
            ValueBase value = null;
            if (item != null && item.Feature != null)
            {
                item.Feature.Values.TryGetValue("Area", out value);
            }
            return value as FloatValue;
        }
    }
}
