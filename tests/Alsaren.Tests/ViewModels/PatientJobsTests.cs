using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.Models.Base;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The new-patient command and the archive list.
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
    }
}
