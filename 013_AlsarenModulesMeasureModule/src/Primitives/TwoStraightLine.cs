// Written for the build: declared nowhere in the sources. Two lines measured one after the other
// (Line1Key, Line2Key, as MeasureTypes and MeasureAppMetas name the children); the base type picks what
// is worked out from the two lengths, with the module's own formulas and calculators.
using System;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class TwoStraightLine : ProtocolItem, IParameterAb
    {
        internal static readonly string Line1Key = "Line1";
        internal static readonly string Line2Key = "Line2";

        internal TwoStraightLine(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Line1 = meta.ChildItems[Line1Key].CreateItem(this) as StraightLine;
            Line2 = meta.ChildItems[Line2Key].CreateItem(this) as StraightLine;
            ChildItems.Add(Line1);
            ChildItems.Add(Line2);
        }

        public StraightLine Line1 { get; private set; }

        public StraightLine Line2 { get; private set; }

        IMeasureItem IParameterAb.ParamA { get { return Line1; } }

        IMeasureItem IParameterAb.ParamB { get { return Line2; } }

        internal static TwoStraightLine Create(ItemMeta meta, IMeasureItem parent)
        {
            var baseType = meta.BaseType;
            var item = new TwoStraightLine(meta, parent);
            if (baseType == MeasureTypes.AbRatioTwoDistance || baseType == MeasureTypes.AbRatioTwoVerticalDistance
                || baseType == MeasureTypes.AbRatioTwoTimeSpan || baseType == MeasureTypes.AbRatioTwoSlope
                || baseType == MeasureTypes.OBRatioFLBPD || baseType == MeasureTypes.OBRatioBPDOFD)
            {
                item.Calculator = new AbRatioCal(item);
            }
            else if (baseType == MeasureTypes.StenosisTwoDistance || baseType == MeasureTypes.StenosisTwoVerticalDistance
                     || baseType == MeasureTypes.FS)
            {
                item.Calculator = new StenosisCal(item);
            }
            else
            {
                item.Calculator = new TwoLinesCal(item);
            }
            return item;
        }

        /// <summary>
        /// The lengths of the two lines in the first line's unit (NaN for a line not measured yet).
        /// </summary>
        internal bool TryGetLengths(out float length1, out float length2, out Unit unit)
        {
            length1 = Line1 != null && Line1.GeoFeature != null ? (float)Line1.GeoFeature.Length : float.NaN;
            length2 = Line2 != null && Line2.GeoFeature != null ? (float)Line2.GeoFeature.Length : float.NaN;
            unit = Line1 != null && Line1.GeoFeature != null ? Line1.GeoFeature.YUnit : Unit.None;
            return !float.IsNaN(length1) && !float.IsNaN(length2);
        }

        /// <summary>
        /// What the base type works out of the two lengths: an area and perimeter (HC from BPD and OFD), a volume,
        /// the residual urine, the ejection fraction by cube or Teichholz, the thickening, the Tei index,
        /// the mean or the MVcf (with the LVET measured before); two plain lines only name the item.
        /// </summary>
        internal class TwoLinesCal : Calculator<TwoStraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { MeasureParam.PlaceholderKey, "Area", "Perimeter", "Volume", "RUV", "EF", "%IVS", "Tei Index", "Avg", "MVcf" }; }
            }

            public TwoLinesCal(TwoStraightLine item) : base(item)
            {
            }

            internal TwoLinesCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null) return;
                float d1, d2;
                Unit unit;
                bool measured = RefItem.TryGetLengths(out d1, out d2, out unit);
                var baseType = RefItem.BaseType;
                foreach (var output in Outputs)
                {
                    float value = float.NaN;
                    Unit valueUnit = Unit.None;
                    switch (output.Name)
                    {
                        case "Area":
                            value = measured ? GeneralFormulas.Area(d1, d2) : float.NaN;
                            valueUnit = unit == Unit.mm ? Unit.mm2 : Unit.cm2;
                            break;
                        case "Perimeter":
                            // BPD and OFD give the head circumference, two other lines an ellipse's.
                            value = !measured ? float.NaN
                                : baseType == MeasureTypes.HcBpdOfd ? ObstetricsFormulas.HC(d1, d2) : GeneralFormulas.Perimeter(d1, d2);
                            valueUnit = unit;
                            break;
                        case "Volume":
                            value = measured ? GeneralFormulas.Volume(d1, d2) : float.NaN;
                            valueUnit = unit == Unit.mm ? Unit.mm3 : Unit.ml;
                            break;
                        case "RUV":
                            value = measured ? UrologyFormulas.RUV(d1, d2) : float.NaN;
                            valueUnit = Unit.ml;
                            break;
                        case "EF":
                            if (measured)
                            {
                                bool cube = baseType == MeasureTypes.EfCube;
                                var edv = cube ? CardiacFormulas.EDV_Cube(d1) : CardiacFormulas.EDV_Teichholz(d1);
                                var esv = cube ? CardiacFormulas.ESV_Cube(d2) : CardiacFormulas.ESV_Teichholz(d2);
                                value = CardiacFormulas.EF(edv, esv);
                            }
                            valueUnit = Unit.percent;
                            break;
                        case "%IVS":
                            value = measured ? CardiacFormulas.PercentIVS(d2, d1) : float.NaN;
                            valueUnit = Unit.percent;
                            break;
                        case "Tei Index":
                            value = measured ? CardiacFormulas.TeiIndex(d1, d2) : float.NaN;
                            break;
                        case "MVcf":
                            // The ejection time is the nearest LVET measured before in the same folder.
                            var service = ServiceManager.Instance.GetService<IMeasureService>();
                            var folder = ValueReferenceProcessor.FindMeasureItemFolder(service.Results, service.ObstetricDataProvider.SelectedFetusIndex, RefItem);
                            var lvet = ValueReferenceProcessor.FindReferenceValues(folder, RefItem.Feature, new NotificationList<string> { "LVET" }).FirstOrDefault();
                            value = measured && lvet != null ? CardiacFormulas.MVcfMeanVcf(d1, d2, lvet.Value) : float.NaN;
                            valueUnit = Unit.msec;
                            break;
                        case "Avg":
                            value = measured ? (d1 + d2) / 2 : float.NaN;
                            valueUnit = unit;
                            break;
                        default:
                            RefItem.Feature.UpdateValue(output, string.Empty);
                            continue;
                    }
                    RefItem.Feature.UpdateValue(output, RoundValue(value), valueUnit);
                }
            }
        }
    }
}
