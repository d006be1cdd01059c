using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Presets
{
    [Collection("Foundation statics")]
    public class ParametersServiceTests : System.IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void SavingAnApplicationsPresetWritesTheLiveModesValuesUnderTheUserFolder()
        {
            _settings.Set("PathManager", "UserdefinedFolder", "Userdefined");
            var gain = (FloatParameter)ParamMetaSection.CreateMeta("[0,100,101]", "Gain").CreateParameter();
            gain.Name = "Gain";
            gain.Index = 70;
            var tissue = new InterfaceDouble<IMode>().Answer("Name", "B")
                .Answer("Parameters", new RecordNamedList<ParameterBase>(new ParameterBase[] { gain })).Object;
            var probe = new InterfaceDouble<IProbe>().Answer("Name", "C5-2")
                .Answer("Application", new ApplicationInfo { CategoryName = "ABD", Id = "Abd" }).Object;
            var live = new InterfaceDouble<ILiveVisual>().Answer("Probe", probe)
                .Answer("AvailableModes", new NotificationList<IMode> { tissue })
                .Answer("BootupScanMode", SystemBootupScanModes.B).Object;
            var manager = new InterfaceDouble<IProbeManager>()
                .Answer("ScanImage", new InterfaceDouble<IScanImage>().Answer("LiveVisual", live).Object).Object;
            var service = new ParametersServiceImpl(manager);

            service.SaveApplicationParameters(new ParamsApplicationContext("Abd_others1", "Abd"));

            var file = Path.Combine(ServiceManager.UserDefinedPath, "ModeParametersV3", service.GetPresetFileName(probe, "ABD", "Abd_others1", true));
            var preset = XElement.Load(file);
            Assert.Equal("Abd", (string)preset.Attribute("OriginalId"));
            Assert.Equal("70", preset.Elements("Mode").Single(x => (string)x.Attribute("Name") == "B")
                .Elements("Parameter").Single(x => (string)x.Attribute("Name") == "Gain").Attribute("Value").Value);
            Assert.Equal(SystemBootupScanModes.B.ModeName, service.GetPresetBootupScanMode(probe, new ApplicationInfo { CategoryName = "ABD", Id = "Abd_others1" }));
        }
    }
}
