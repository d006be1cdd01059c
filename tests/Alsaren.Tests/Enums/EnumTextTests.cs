using System.Xml;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Tests.Measure;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Enums
{
    /// <summary>
    /// Enum values the measure module writes as text (saved results, its mode keys) keep their own
    /// names: a second name on the same value would let ToString give either.
    /// </summary>
    [Collection("Foundation statics")]
    public class EnumTextTests
    {
        [Fact]
        public void SavedResultsWriteTheirUnitAndStatisticByName()
        {
            using (new MeasureSetup())
            {
                var doc = new XmlDocument();
                var value = new FloatValue("Distance") { Value = 1.5f, Unit = Unit.mm };
                var node = new FeatureNode("Distance") { Statistic = StatisticEnum.Average };

                Assert.Equal("mm", value.Serialize(doc).GetAttribute("Unit"));
                Assert.Equal("Average", node.Serialize(doc).GetAttribute("Statistic"));
            }
        }

        [Fact]
        public void ATissueModeIsMeasuredAsTissue()
        {
            var meta = new InterfaceDouble<IModeMeta>().Answer("Is3D", false).Object;
            var mode = new InterfaceDouble<IMode>().Answer("Meta", meta).Answer("ModeType", ModeTypeEnum.Tissue).Object;

            Assert.Equal(MeasureModeTypes.Tissue, mode.ToMeasureModeType());
        }
    }
}
