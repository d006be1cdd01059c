// Written for the build: declared nowhere in the sources. Three lines measured one after the other
// (LineLKey, LineWKey, LineHKey, as MeasureTypes names the children): the ellipsoid volume
// pi/6 x L x W x H, or the mean or largest of three diameters (gestational sac).
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Builds three StraightLine children from the meta's L, W and H entries and adds them to
    /// ChildItems in that order; the calculator reads the three lengths by property, not by their
    /// position in ChildItems.
    /// </summary>
    public class LWHStraightLine : ProtocolItem
    {
        internal static readonly string LineLKey = "L";
        internal static readonly string LineWKey = "W";
        internal static readonly string LineHKey = "H";

        internal LWHStraightLine(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // The as-casts leave a property null if a child meta builds something other than a
            // StraightLine; LengthOf turns such a null into NaN.
            LineL = meta.ChildItems[LineLKey].CreateItem(this) as StraightLine;
            LineW = meta.ChildItems[LineWKey].CreateItem(this) as StraightLine;
            LineH = meta.ChildItems[LineHKey].CreateItem(this) as StraightLine;
            ChildItems.Add(LineL);
            ChildItems.Add(LineW);
            ChildItems.Add(LineH);
        }

        public StraightLine LineL { get; private set; }

        public StraightLine LineW { get; private set; }

        public StraightLine LineH { get; private set; }

        internal static LWHStraightLine Create(ItemMeta meta, IMeasureItem parent)
        {
            var item = new LWHStraightLine(meta, parent);
            item.Calculator = new LWHCal(item);
            return item;
        }

        internal class LWHCal : Calculator<LWHStraightLine>
        {
            /// <summary>
            /// OnCalculate fills only those outputs in Outputs whose Name is exactly one of these
            /// two strings; any other output name is left untouched.
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Volume", "Distance" }; }
            }

            public LWHCal(LWHStraightLine item) : base(item)
            {
            }

            internal LWHCal()
            {
            }

            /// <summary>
            /// Gives NaN until the line has geometry, so an unmeasured line spreads NaN into the
            /// results instead of counting as zero.
            /// </summary>
            private static float LengthOf(StraightLine line)
            {
                return line != null && line.GeoFeature != null ? (float)line.GeoFeature.Length : float.NaN;
            }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null) return;
                var l = LengthOf(RefItem.LineL);
                var w = LengthOf(RefItem.LineW);
                var h = LengthOf(RefItem.LineH);
                // Both results take their unit from the L line's Y unit, falling back to cm before
                // L is measured. Lengths in mm give a volume in mm3; any other unit is labelled
                // ml, which matches cm lengths because 1 cm³ is 1 ml.
                var unit = RefItem.LineL.GeoFeature != null ? RefItem.LineL.GeoFeature.YUnit : Unit.cm;
                foreach (var output in Outputs)
                {
                    if (output.Name == "Volume")
                    {
                        // The sum is NaN whenever any of the three lengths is NaN, so a volume is
                        // computed only once all three lines are measured.
                        var volume = float.IsNaN(l + w + h) ? float.NaN : GeneralFormulas.Volume(l, w, h, GeneralFormulas.VolumeCofficient);
                        RefItem.Feature.UpdateValue(output, RoundValue(volume), unit == Unit.mm ? Unit.mm3 : Unit.ml);
                    }
                    else if (output.Name == "Distance")
                    {
                        // ThreeDistanceMax takes GSMax and every other base type takes GSMean.
                        // There is no NaN check here, so missing lengths go straight into the
                        // formula.
                        var distance = RefItem.BaseType == MeasureTypes.ThreeDistanceMax
                            ? ObstetricsFormulas.GSMax(l, w, h)
                            : ObstetricsFormulas.GSMean(l, w, h);
                        RefItem.Feature.UpdateValue(output, RoundValue(distance), unit);
                    }
                }
            }
        }
    }
}
