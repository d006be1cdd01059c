using System;
using System.Linq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Xunit;

namespace Alsaren.Tests.Measure
{
    [Collection("Foundation statics")]
    public class MeasureJobTests : IDisposable
    {
        private readonly MeasureSetup _setup = new MeasureSetup();

        public void Dispose() => _setup.Dispose();

        private static float ValueOf(ITopItem item, string output)
        {
            ValueBase value;
            Assert.True(item.Feature.Values.TryGetValue(output, out value), output + " missing");
            return ((FloatValue)value).Value;
        }

        [Fact]
        public void EveryFactoryItemIsMade()
        {
            var metas = new MeasureAppMetas(_setup.Service, _setup.ProbeManager);
            var app = _setup.LoadApplication(metas);
            var errors = new System.Collections.Generic.List<string>();
            foreach (var mode in app.Modes)
            {
                foreach (var folder in mode.AvailableFolders)
                {
                    foreach (var meta in folder.AvailableItemMetas)
                    {
                        try { new TopItem(meta, folder); }
                        catch (Exception e) { errors.Add(mode.ModeType + "/" + meta.Name + "(" + meta.BaseType + "): " + e.GetType().Name + " " + e.Message + " @ " + e.StackTrace.Split('\n')[0]); }
                    }
                }
            }
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        [Fact]
        public void ADistanceIsMeasuredBetweenTwoPoints()
        {
            var metas = new MeasureAppMetas(_setup.Service, _setup.ProbeManager);
            var app = _setup.LoadApplication(metas);
            var distance = _setup.Item(app, "Tissue", "Distance");
            distance.Initialize(null);
            distance.Execute(_setup.Point(PointAction.MouseDown, 1, 1));
            distance.Execute(_setup.Point(PointAction.MouseMove, 4, 5));
            distance.Execute(_setup.Point(PointAction.MouseDown, 4, 5));
            Assert.Equal(5f, ValueOf(distance, "Distance"), 3);
        }
    }
}
