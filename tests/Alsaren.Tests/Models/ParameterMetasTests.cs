/*
 * Tests the parameter metadata layer: a missing mode folder stops ParameterMetasManager, floats
 * and LinearMeta/ArrayMeta ranges are read with dot decimals under a comma-decimal culture, a mode
 * meta's multiplier comes through the started probe manager, and ParameterMetaLoader parses
 * sections and can leave the stream open. The first two culture tests switch the thread to de-DE
 * and restore the saved culture in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.Models
{
    /// <summary>
    /// Sharing this collection with other tests on foundation statics keeps xUnit from running them
    /// in parallel.
    /// </summary>
    [Collection("Foundation statics")]
    public class ParameterMetasTests
    {
        [Fact]
        public void AMissingModeFolderStopsTheManager()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                // The doppler mode folder is removed from the copied factory defaults, and the
                // constructor must throw FileNotFoundException instead of skipping the mode.
                Directory.Delete(shipped.Etc(Path.Combine("FactoryDefault", "doppler")), true);
                Assert.Throws<FileNotFoundException>(() => new ParameterMetasManager(shipped.Etc("FactoryDefault")));
            }
        }

        [Fact]
        public void FloatTextIsReadAsItIsWrittenWhateverTheMachinesCulture()
        {
            var meta = ParamMetaSection.CreateMeta("[0,1,11]", "Persist");
            var parameter = (FloatParameter)meta.CreateParameter();
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Under de-DE, "0.5" would parse as 5 and print as "0,5"; the parameter must read
                // and write the dot form.
                parameter.SetFromString("0.5");
                Assert.Equal(0.5f, parameter.Value);
                Assert.Equal("0.5", parameter.GetAsString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DotDecimalRangesAndDefaultsAreReadWhateverTheMachinesCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Comma-separated brackets give start, end and count: 0.5 to 1.5 in 3 values steps
                // by 0.5.
                var linear = (LinearMeta)ParamMetaSection.CreateMeta("[0.5,1.5,3]", "Range");
                Assert.Equal(new[] { 0.5f, 1f, 1.5f }, linear.Values);
                Assert.Equal(0.75f, linear.GetDefault("0.75"));
                // Space-separated brackets list the values themselves and give an ArrayMeta.
                var array = (ArrayMeta)ParamMetaSection.CreateMeta("[0.01 0.5 1.0]", "Steps");
                Assert.Equal(new[] { 0.01f, 0.5f, 1f }, array.Values);
                Assert.Equal(0.5f, array.GetDefault("0.5"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AModeMetasDotDecimalScaleIsReadWhateverTheMachinesCulture()
        {
            using (var shipped = new ShippedStart())
            {
                var file = shipped.Etc(Path.Combine("FactoryDefault", "tissue", "b_modemeta.xml"));
                // A multiplay of 0.5 is added to VFusion in the copied tissue B-mode meta before
                // start, so it is read by the normal load.
                File.WriteAllText(file, File.ReadAllText(file).Replace("<UIParam key=\"VFusion\">", "<UIParam key=\"VFusion\" multiplay=\"0.5\">"));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                shipped.Start();
                // The manager is post-initialized by hand before its scan image's tissue meta is
                // read.
                var manager = ServiceManager.Instance.GetService<IProbeManager>();
                ((IPostInitialize)manager).PostInitialize();

                Assert.Equal(0.5f, manager.ScanImage.LiveVisual.Tissue.Meta.UiParamMetas["VFusion"].Multiplay);
            }
        }

        [Fact]
        public void DefaultsLoadLeavesTheCallersStreamOpenOnlyWhenAsked()
        {
            var loader = new ParameterMetaLoader();
            // A key before any section, a repeated SpecialProbes with a trailing # comment and a
            // line without "=" leave one Probes section holding only the last value, C.
            var text = Encoding.UTF8.GetBytes("lost = 1\n[Probes]\nSpecialProbes = A B # note\nSpecialProbes = C\nbroken line\n");

            var open = new MemoryStream(text);
            // Passing true leaves the caller's stream open; the one-argument overload closes it.
            var sections = loader.LoadDefaultValues(open, true);
            Assert.True(open.CanRead);
            Assert.Equal("Probes", sections.Single().Name);
            Assert.Equal(new KeyValuePair<string, string>("SpecialProbes", "C"), sections.Single().Parameters.Single());

            var closed = new MemoryStream(text);
            loader.LoadDefaultValues(closed);
            Assert.False(closed.CanRead);
        }
    }
}
