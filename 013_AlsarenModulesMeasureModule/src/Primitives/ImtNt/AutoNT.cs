/*
 * A rectangle measure item whose calculator hands the drawn rectangle's corners to an automatic
 * measuring function of the image area. It replaces the rectangle's child features with the traces
 * that function returns, and stores the returned Distance, rounded, as the primary output in cm.
 * Create checks the meta and wires the calculator to the item. When the rectangle is incomplete or
 * the function is absent, NaN is stored instead.
 */
using System;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Primitives.ImtNt
{
    /// <summary>
    /// 测量项
    /// 自动NT
    /// </summary>
    internal class AutoNT : Rect
    {
        public AutoNT(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent, false)
        {
        }

        internal static AutoNT Create(ItemMeta meta, IMeasureItem parent)
        {
            // Validation lives here, not in the constructor, so building an AutoNT directly skips
            // it and leaves Calculator unset.
            if (meta == null || meta.BaseType != MeasureTypes.AutoNT)
                throw new ArgumentException();
            var autoADSP = new AutoNT(meta, parent);
            autoADSP.Calculator = new AutoNTCal(autoADSP);

            return autoADSP;
        }

        internal sealed class AutoNTCal : Calculator<AutoNT>
        {
            public AutoNTCal(AutoNT item)
                : base(item)
            {
            }

            public AutoNTCal()
            {

            }

            protected internal override string[] SupportedOutputKeys
            {
                get { return new string[] { "Distance" }; }
            }


            /// <summary>
            /// 计算自动NT
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.GeoFeature != null)
                {
                    var feature = RefItem.GeoFeature;
                    // NaN is the fallback written to the output whenever no distance comes back.
                    var distance = double.NaN;

                    //如果该矩形找到了测量信息
                    if (feature.IsCompleted && feature.HostArea != null && feature.HostArea.OriginalVisual != null)
                    {
                        // The function is looked up by name; if it is missing or of another type,
                        // the as cast yields null and distance stays NaN.
                        var func = ((INamedList<string, IFunction>)feature.HostArea.OriginalVisual.SupportedFunctions).TryGetItem("AutoNTFunction") as AutoNTFunction;
                        if (func != null)
                        {
                            var para = new AutoMeasurePlacement(feature.HostArea, RecordParams.ImtNt, new System.Windows.Point[] { feature.TopLeft, feature.BottomRight });
                            var result = func.Calculate(para);
                            // A null result returns before the output update, leaving the
                            // previously stored value in place.
                            if (result == null) return;

                            var geoFeatureList = new System.Collections.Generic.List<GeometryFeature>();
                            foreach (var geo in result.Geometries)
                            {
                                // Each returned geometry becomes a trace feature that inherits the
                                // rectangle's creator and axis units.
                                geoFeatureList.Add(new ManualTraceFeature(geo.Points, feature.Creator, feature.XUnit, feature.YUnit));
                            }
                            feature.UpdateChildFeatures(geoFeatureList);

                            // Only the first value named Distance is used; if none exists,
                            // distance stays NaN.
                            var m = result.Values.FirstOrDefault(x => x.Name == "Distance");
                            if (m != null)
                            {
                                distance = m.Value;
                            }
                        }
                    }

                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(distance), Infrastructure.Enums.Unit.cm, true);
                }
            }
        }
    }
}
