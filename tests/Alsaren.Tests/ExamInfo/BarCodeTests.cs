using System;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ExamInfo
{
    [Collection("Foundation statics")]
    public class BarCodeTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();
        private string _status;

        public BarCodeTests()
        {
            var statusBar = new InterfaceDouble<IStatusInfoDisplay>().Answer("set_StatusText", args => { _status = (string)args[0]; return null; });
            _settings.Services.RegisterService(typeof(IStatusInfoDisplay), statusBar.Object);
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void AScannedCodeIsPublishedAndTheSameCodeWithinTheIgnoreTimeIsDropped()
        {
            var reader = new ExtraRunningExamImpl();
            var changes = 0;
            reader.PatientChanged += (sender, e) => changes++;

            reader.InputHandler("A1234");
            reader.InputHandler("A1234");

            Assert.Equal(1, changes);
            Assert.Equal("A1234", ((PatientParameterString)reader.GetParameter(ExtraPatientInfoKeyEnum.ReadedCode)).Value);
            Assert.Null(reader.GetParameter(ExtraPatientInfoKeyEnum.PatientName));
            Assert.Equal("IgnoreRepeatBarCode", _status);

            reader.InputHandler("B5678");
            Assert.Equal(2, changes);
            Assert.Equal("B5678", ((PatientParameterString)reader.GetParameter(ExtraPatientInfoKeyEnum.ReadedCode)).Value);
        }

        [Fact]
        public void ALineTypedWhileTheReaderIsOnReachesTheRunningExam()
        {
            var readerOn = false;
            _settings.Services.RegisterService(typeof(ISystemSettingValues), new InterfaceDouble<ISystemSettingValues>()
                .Answer("GetParameterValue", args => (string)args[0] == "UseBarCodeReader" ? readerOn : args[1]).Object);
            var reader = new ExtraRunningExamImpl();
            _settings.Services.RegisterService(typeof(IExtraRunningExam), reader);
            var changes = 0;
            reader.PatientChanged += (sender, e) => changes++;
            var typed = new BarCodeTypedInput();

            typed.Type("X9\r");
            Assert.Equal(0, changes);

            readerOn = true;
            typed.Type("A12");
            typed.Type("34\r");
            Assert.Equal(1, changes);
            Assert.Equal("A1234", ((PatientParameterString)reader.GetParameter(ExtraPatientInfoKeyEnum.ReadedCode)).Value);
        }
    }
}
