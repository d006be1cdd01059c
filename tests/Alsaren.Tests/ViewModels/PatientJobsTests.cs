using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The archive list over the workstation's start.
    /// Storing a patient, an import's copy and the demo-patient copy need SQL Server, which these
    /// machines don't run: only what they do without the database is tested.
    /// IPatientManager is doubled: its LoadPatientInfoes needs the SQL Server and PresentationCore (ClipImage's thumbnail).
    /// </summary>
    [Collection("Foundation statics")]
    public class PatientJobsTests
    {
        [Fact]
        public void TheArchiveListLoadsTheRecordsOfThePatientsScrolledIntoView()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var asked = new List<Guid>();
                ServiceManager.Instance.RegisterService(typeof(IPatientManager), new InterfaceDouble<IPatientManager>()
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
        public void TheCopyOfTheUnsavedPatientsExamStaysOpenLikeTheExam()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                // The running default patient's exam, begun two days ago and still open.
                var patient = new PatientInfo(Guid.NewGuid()) { IsDefault = true };
                var exam = new Alsaren.Modules.ExamInfoModule.ExamInfo(patient) { IsDefault = true };
                exam.ExamDate = DateTime.UtcNow.AddDays(-2);
                Assert.False(exam.IsClosed);

                // As the new-patient form's Exit copies it to a fresh default patient.
                var copy = exam.Clone(new PatientInfo(patient.Pkey) { IsDefault = true });

                Assert.False(copy.IsClosed);
                Assert.True(copy.IsDefault);
            }
        }
    }
}
