using System;
using System.Reflection;
using Alsaren.Models.Base;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ExamInfo
{
    [Collection("Foundation statics")]
    public class RunningExamTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();
        private readonly RunningExamImpl _runningExam = new RunningExamImpl();
        private readonly LiveVisualDouble _liveVisual = new LiveVisualDouble();

        public RunningExamTests()
        {
            _settings.Services.RegisterService(typeof(IRunningExam), _runningExam);
            // PostInitialize takes the scan image from the probe manager, but it also subscribes to
            // the clipboard service, whose interface Mono cannot load (WPF types in its members).
            var scanImage = new InterfaceDouble<IScanImage>().Answer("LiveVisual", _liveVisual.Object).Object;
            typeof(RunningExamImpl).GetField("_scanImage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_runningExam, scanImage);
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void AnExamStartsForThePatientAndAnotherOnceItIsEnded()
        {
            var patient = new PatientInfo(Guid.NewGuid()) { PatientId = "P-17", FamilyName = "Lind" };
            var examChanges = 0;
            _runningExam.CurrentExamChanged += (sender, e) => examChanges++;
            _runningExam.CurrentPatient = patient;

            Assert.True(_runningExam.EnsureCurrentExamAvailable());
            var first = _runningExam.CurrentExam;
            Assert.Same(patient, first.Patient);
            Assert.Equal(new[] { first }, patient.ExamInfos);
            Assert.Same(first, _liveVisual.Exam);
            Assert.False(_runningExam.EnsureCurrentExamAvailable());

            first.IsClosed = true;

            Assert.True(_runningExam.EnsureCurrentExamAvailable());
            var second = _runningExam.CurrentExam;
            Assert.NotSame(first, second);
            Assert.NotEqual(first.ExamId, second.ExamId);
            Assert.Equal(2, patient.ExamInfos.Count);
            Assert.Same(second, _liveVisual.Exam);
            Assert.Equal(2, examChanges);
        }
    }
}
