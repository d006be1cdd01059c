// Written for the build: declared nowhere in the sources. Two points placed one after the other
// (Location1Key, Location2Key, as MeasureTypes and MeasureAppMetas name the children): an A/B ratio of
// two depths or velocities, the resistivity index from PS and ED (or MD), or the pressure gradient
// between two velocities.
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class TwoLocation : ProtocolItem, IParameterAb
    {
        internal static readonly string Location1Key = "Location1";
        internal static readonly string Location2Key = "Location2";

        internal TwoLocation(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Location1 = meta.ChildItems[Location1Key].CreateItem(this) as Location;
            Location2 = meta.ChildItems[Location2Key].CreateItem(this) as Location;
            ChildItems.Add(Location1);
            ChildItems.Add(Location2);
        }

        public Location Location1 { get; private set; }

        public Location Location2 { get; private set; }

        IMeasureItem IParameterAb.ParamA { get { return Location1; } }

        IMeasureItem IParameterAb.ParamB { get { return Location2; } }

        internal static TwoLocation Create(ItemMeta meta, IMeasureItem parent)
        {
            var item = new TwoLocation(meta, parent);
            if (meta.BaseType == MeasureTypes.AbRatioTwoDepth || meta.BaseType == MeasureTypes.AbRatioTwoVelocity)
            {
                item.Calculator = new AbRatioCal(item);
            }
            else
            {
                item.Calculator = new TwoLocationCal(item);
            }
            return item;
        }

        /// <summary>
        /// RI = (PS - ED) / PS from the two velocities, or the pressure gradient 4(V1² - V2²).
        /// </summary>
        internal class TwoLocationCal : Calculator<TwoLocation>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "RI", "Max PG" }; }
            }

            public TwoLocationCal(TwoLocation item) : base(item)
            {
            }

            internal TwoLocationCal()
            {
            }

            private static float VelocityOf(Location location)
            {
                var value = location != null && location.Feature != null ? location.Feature.Value as FloatValue : null;
                return value != null ? value.Value : float.NaN;
            }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null) return;
                var v1 = VelocityOf(RefItem.Location1);
                var v2 = VelocityOf(RefItem.Location2);
                foreach (var output in Outputs)
                {
                    if (output.Name == "RI")
                    {
                        RefItem.Feature.UpdateValue(output, RoundValue(GeneralFormulas.RI(v1, v2)), Unit.None);
                    }
                    else if (output.Name == "Max PG")
                    {
                        RefItem.Feature.UpdateValue(output, RoundValue(GeneralFormulas.MaxPG(v1, v2)), Unit.mmHg);
                    }
                }
            }
        }
    }
}
