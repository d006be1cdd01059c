// Written for the build: declared nowhere in the sources (the auto-measure functions import its
// namespace for AutoIMTCal, MeasureTypes names ImtNt.AutoIMT.AutoIMTCal). The automatic IMT: a box on the vessel wall
// that the image's AutoIMTFunction measures (the posterior wall, or both walls for the bilateral type,
// whose values come prefixed "Ant." and "Post."), built like AutoNT; MeasureTypes and the auto-measure
// functions name its result keys.
using System;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT
{
    internal class AutoIMTItem : Rect
    {
        public AutoIMTItem(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent, false)
        {
        }

        internal static AutoIMTItem Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || (meta.BaseType != MeasureTypes.AutoIMT && meta.BaseType != MeasureTypes.AutoIMTBilateral
                                 && meta.BaseType != MeasureTypes.SemiAutoIMT))
                throw new ArgumentException();
            var item = new AutoIMTItem(meta, parent);
            item.Calculator = new AutoIMTCal(item);
            return item;
        }

    }

    internal sealed class AutoIMTCal : Calculator<AutoIMTItem>
    {
        internal const string IMTKey = "IMT";
        internal const string AverageKey = "Average";
        internal const string MaxKey = "Max";
        internal const string MinKey = "Min";
        internal const string SDKey = "SD";
        internal const string SuccessfulPointsKey = "Successful Points";

        public AutoIMTCal(AutoIMTItem item)
            : base(item)
        {
        }

        public AutoIMTCal()
        {
        }

        protected internal override string[] SupportedOutputKeys
        {
            get { return new[] { IMTKey, MaxKey, MinKey, AverageKey, SDKey, SuccessfulPointsKey }; }
        }

        protected override void OnCalculate()
        {
            if (RefItem == null || RefItem.GeoFeature == null) return;
            var feature = RefItem.GeoFeature;
            if (!feature.IsCompleted || feature.HostArea == null || feature.HostArea.OriginalVisual == null) return;

            var func = ((INamedList<string, IFunction>)feature.HostArea.OriginalVisual.SupportedFunctions).TryGetItem(AutoIMTFunction.Id) as AutoIMTFunction;
            if (func == null) return;

            var imtType = RefItem.BaseType == MeasureTypes.AutoIMTBilateral ? IMTType.Both : IMTType.Post;
            var result = func.Calculate(new AutoIMTPlacement(feature.HostArea, RecordParams.ImtNt, imtType, feature.TopLeft, feature.BottomRight));
            if (result == null) return;

            feature.UpdateChildFeatures(result.Geometries.Select(geo => (GeometryFeature)new ManualTraceFeature(geo.Points, feature.Creator, feature.XUnit, feature.YUnit)).ToList());
            if (PrimaryOutput != null)
            {
                feature.UpdateValue(PrimaryOutput, string.Empty);
            }
            feature.UpdateValues(result.Values);
        }
    }
}
