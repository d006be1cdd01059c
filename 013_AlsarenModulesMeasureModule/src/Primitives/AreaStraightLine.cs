// Written for the build: declared nowhere in the sources. An area and a line (AreaKey, LineKey, as
// MeasureTypes names the children): the volume of an ellipsoid from its section and height
// (2/3 x area x height, which is pi/6 x L x W x H for an ellipse), the single-plane LV volume
// (area-length, 0.85 x A² / L) for the apical LV volumes, or the line/area ratio of the OB ratios.
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class AreaStraightLine : ProtocolItem, IParameterAb
    {
        internal static readonly string AreaKey = "Area";
        internal static readonly string LineKey = "Line";

        internal AreaStraightLine(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Line = meta.ChildItems[LineKey].CreateItem(this);
            Area = meta.ChildItems[AreaKey].CreateItem(this);
            ChildItems.Add(Area);
            ChildItems.Add(Line);
        }

        internal MeasureItem Area { get; private set; }

        internal MeasureItem Line { get; private set; }

        IMeasureItem IParameterAb.ParamA { get { return Line; } }

        IMeasureItem IParameterAb.ParamB { get { return Area; } }

        internal static AreaStraightLine Create(ItemMeta meta, IMeasureItem parent)
        {
            var item = new AreaStraightLine(meta, parent);
            if (meta.BaseType == MeasureTypes.AreaStraightLine)
            {
                item.Calculator = new AreaStraightLineCal(item);
            }
            else
            {
                item.Calculator = new AbRatioCal(item);
            }
            return item;
        }

        internal class AreaStraightLineCal : VolumeCalBase<AreaStraightLine>
        {
            public AreaStraightLineCal(AreaStraightLine item) : base(item)
            {
            }

            internal AreaStraightLineCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null) return;
                var area = TwoArea.AreaOf(RefItem.Area);
                var line = RefItem.Line.Feature != null ? RefItem.Line.Feature.Value as FloatValue : null;
                float volume = float.NaN;
                if (area != null && line != null)
                {
                    // Under Volume (an id names the method) the section is an ellipse or a trace;
                    // alone the item is an apical LV volume.
                    double d;
                    volume = RefItem.Parent != null
                        ? (float)(2.0 / 3.0 * area.Value * line.Value)
                        : CardiacFormulas.LvSinglePlaneVolume(area.Value, line.Value, out d);
                }
                RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(volume), Unit.ml);
            }
        }
    }
}
