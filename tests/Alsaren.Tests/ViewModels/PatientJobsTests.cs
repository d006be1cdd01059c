using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ClipboardModule.View.CineReplay;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The new-patient command and the replay progress bar.
    /// Storing a patient, an import's copy and the demo-patient copy need SQL Server, which these
    /// machines don't run: only what they do without the database is tested.
    /// </summary>
    [Collection("Foundation statics")]
    public class PatientJobsTests
    {
        [Fact]
        public void NewPatientOpensTheWindowTheTableMapsToTheNewPatientForm()
        {
            using (var settings = new ModelSettings())
            {
                var shown = new List<string>();
                settings.Services.RegisterService(typeof(IArchiveService), new InterfaceDouble<IArchiveService>()
                    .Answer("ShowView", args => { shown.Add((string)args[0]); return null; }).Object);

                new PatientManagerImpl().ShowNewPatientUi();

                var table = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\etc\\themes\\WindowTypeConfiguration.xml"));
                var item = table.Root.Elements("WindowTypeMapItem").Single(x => (string)x.Attribute("TypeKey") == shown.Single());
                Assert.Equal("Alsaren.Presentation.Shell.ArchiveModule.Patient.NewPatientForm", (string)item.Attribute("TypeName"));
            }
        }

        [Fact]
        public void TheArchiveListLoadsTheRecordsOfThePatientsScrolledIntoView()
        {
            using (var settings = new ModelSettings())
            {
                var asked = new List<Guid>();
                settings.Services.RegisterService(typeof(IPatientManager), new InterfaceDouble<IPatientManager>()
                    .Answer("LoadPatientInfoes", args =>
                    {
                        var keys = ((IEnumerable<Guid>)args[0]).ToList();
                        asked.AddRange(keys);
                        return keys.Select(x => new PatientInfo(x)).ToList();
                    }).Object);
                var proxies = Enumerable.Range(0, 100).Select(x => new PatientInfoProxy(Guid.NewGuid(), 0)).ToList();
                var wrapper = new PatientsWrapper(new ReadOnlyObservableCollection<PatientInfoProxy>(new ObservableCollection<PatientInfoProxy>(proxies)), null);

                wrapper.Reset(false);
                wrapper.UpdatePatientProxyTriggerByScroll(40, 0, false);

                Assert.Equal(proxies.Take(30).Concat(proxies.Skip(40).Take(30)).Select(x => x.PatientPrimaryKey), asked);
                Assert.Equal(proxies[45].PatientPrimaryKey, proxies[45].Patient.Pkey);
                Assert.Null(proxies[35].Patient);
                Assert.True(wrapper.RemoveInvisibleSelectedPatient(proxies[5].PatientPrimaryKey));
                Assert.False(wrapper.RemoveInvisibleSelectedPatient(proxies[45].PatientPrimaryKey));
            }
        }

        [Fact]
        public void TheReplayBarShowsWhereTheFrozenCineIsBetweenItsEnds()
        {
            using (var settings = new ModelSettings())
            {
                Func<int, double, IFrame> frame = (index, time) => new InterfaceDouble<IFrame>().Answer("Index", index).Answer("Timestamp", time).Object;
                var player = new InterfaceDouble<ICinePlayer>()
                    .Answer("StartFrame", frame(10, 1.0)).Answer("EndFrame", frame(110, 11.0))
                    .Answer("CurrentFrame", frame(60, 6.0)).Object;
                var visual = new InterfaceDouble<IVisual>().Answer("IsFreezed", true).Answer("CinePlayer", player).Object;
                var scanImage = new InterfaceDouble<IScanImage>().Answer("ActiveVisual", visual).Object;
                settings.Services.RegisterService(typeof(IProbeManager), new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object);

                var bar = new CineProgressbarViewModel();

                Assert.True(bar.InReplayMode);
                Assert.Equal(60, bar.CurrentFrame.Index);
                Assert.Equal(0.5, bar.CurrentFrame.FramePercentage, 6);
                Assert.Equal(0.5, bar.CurrentFrame.TimestampPercentage, 6);
            }
        }
    }
}
