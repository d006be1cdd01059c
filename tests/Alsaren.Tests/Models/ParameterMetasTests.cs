using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Xunit;

namespace Alsaren.Tests.Models
{
    [Collection("Foundation statics")]
    public class ParameterMetasTests : System.IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public ParameterMetasTests()
        {
            foreach (var mode in new[] { "common", "flow", "doppler" })
                Directory.CreateDirectory(Path.Combine(_settings.Root, "params", mode));
            _settings.Write("params/tissue/tissue.tbl",
                "# tissue definitions\n[TissueGeneral]\nGain = [0,100,101]\nDepth = [2 4 6 8 10]\nMap = [\"Soft\",\"Sharp\"] # maps\n");
            _settings.Write("params/tissue/tissue.ini", "[TissueGeneral]\nGain = 50\nDepth = 6\nMap = \"Sharp\"\n");
            _settings.Write("params/tissue/probes/C52/tissue.ini", "[TissueGeneral]\nGain = 40.5\n");
            _settings.Write("params/tissue/applications/Abd/tissue.ini", "[TissueGeneral]\nDepth = 8\n");
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void ModeParametersComeFromTheLayeredDefinitionsAndDefaults()
        {
            var manager = new ParameterMetasManager(Path.Combine(_settings.Root, "params"));
            var tissue = (ParameterMetas)manager[MetaModeEnum.Tissue];
            var probe = new TestProbe();
            tissue.Reload(MetaModeEnum.Tissue, probe);
            var sections = new[] { "TissueGeneral" };

            var metas = ParameterMetas.MergeMetas(null, tissue, probe, sections).Single().Params;
            var defaults = ParameterMetas.MergeDefaultValues(null, tissue, probe, sections);

            Assert.Equal(new[] { "Depth", "Gain", "Map" }, metas.Select(x => x.Name).OrderBy(x => x));
            Assert.Equal("40.5", defaults["Gain"].Value);
            Assert.Equal(ParameterMetaPriorities.Probe, defaults["Gain"].Priority);
            Assert.Equal("8", defaults["Depth"].Value);
            Assert.Equal("Sharp", defaults["Map"].Value);

            var gain = (FloatParameter)metas.Single(x => x.Name == "Gain").CreateParameter();
            gain.SetDefaultInformation(defaults["Gain"]);
            Assert.Equal(40.5f, gain.Value);
            gain.Index = 70;
            Assert.Equal(70f, gain.Value);
            gain.SetFromObject(gain.Default.DefaultValue);
            Assert.Equal(40.5f, gain.Value);
        }

        [Fact]
        public void AMissingModeFolderStopsTheManager()
        {
            Directory.Delete(Path.Combine(_settings.Root, "params", "doppler"));
            Assert.Throws<FileNotFoundException>(() => new ParameterMetasManager(Path.Combine(_settings.Root, "params")));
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
        public void DefaultsLoadLeavesTheCallersStreamOpenOnlyWhenAsked()
        {
            var loader = new ParameterMetaLoader();
            var text = Encoding.UTF8.GetBytes("lost = 1\n[Probes]\nSpecialProbes = A B # note\nSpecialProbes = C\nbroken line\n");

            var open = new MemoryStream(text);
            var sections = loader.LoadDefaultValues(open, true);
            Assert.True(open.CanRead);
            Assert.Equal("Probes", sections.Single().Name);
            Assert.Equal(new KeyValuePair<string, string>("SpecialProbes", "C"), sections.Single().Parameters.Single());

            var closed = new MemoryStream(text);
            loader.LoadDefaultValues(closed);
            Assert.False(closed.CanRead);
        }

        private class TestProbe : Probe
        {
            public TestProbe() : base(new ProbeTypeInfo(ApplicationInfoProvider.Instance)
            {
                Id = "C52",
                Name = "C5-2",
                Application = "Abd",
                ApplicationInfos = new Dictionary<string, ApplicationInfo> { { "Abd", ApplicationInfo.Create("Abd", "Abdomen", "ABD") } }
            })
            {
            }
        }
    }
}
