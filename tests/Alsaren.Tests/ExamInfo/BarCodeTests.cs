/*
 * Checks the bar code reader's extra running-exam service on a freshly started workstation with
 * the shipped settings. Codes reach it either directly through InputHandler or as keystrokes
 * through BarCodeTypedInput. Each published code raises PatientChanged and can be read back as the
 * ReadedCode parameter. The start's status line shows when a repeat is dropped, and the
 * UseBarCodeReader setting decides whether typed lines get through at all.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.ExamInfo
{
    /// <summary>
    /// The bar code reader over the workstation's start with the shipped settings (the start's running exam's
    /// extra input, status line and system settings).
    /// </summary>
    [Collection("Foundation statics")]
    public class BarCodeTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own start and root
        /// folder, which Dispose removes.
        /// </summary>
        public BarCodeTests() => _shipped.Start();

        public void Dispose() => _shipped.Dispose();

        /// <summary>
        /// Looked up anew on each use, so it only resolves after the constructor's Start.
        /// </summary>
        private static IExtraRunningExam Reader => ServiceManager.Instance.GetService<IExtraRunningExam>();

        private static string ReadCode() => ((PatientParameterString)Reader.GetParameter(ExtraPatientInfoKeyEnum.ReadedCode)).Value;

        [Fact]
        public void AScannedCodeIsPublishedAndTheSameCodeWithinTheIgnoreTimeIsDropped()
        {
            var changes = 0;
            Reader.PatientChanged += (sender, e) => changes++;

            Reader.InputHandler("A1234");
            // An identical code right after the first falls within the ignore time, so changes
            // stays at 1 and the status line shows "IgnoreRepeatBarCode".
            Reader.InputHandler("A1234");

            Assert.Equal(1, changes);
            Assert.Equal("A1234", ReadCode());
            // A bare code sets no patient name.
            Assert.Null(Reader.GetParameter(ExtraPatientInfoKeyEnum.PatientName));
            Assert.Equal("IgnoreRepeatBarCode", ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText);

            // A different code is not a repeat and is published at once.
            Reader.InputHandler("B5678");
            Assert.Equal(2, changes);
            Assert.Equal("B5678", ReadCode());
        }

        [Fact]
        public void ALineTypedWhileTheReaderIsOnReachesTheRunningExam()
        {
            // The settings page's check box for the reader (shipped on).
            var readerOn = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<BoolParameter>("UseBarCodeReader");
            var changes = 0;
            Reader.PatientChanged += (sender, e) => changes++;
            var typed = new BarCodeTypedInput();

            readerOn.Value = false;
            // With the setting off, even a complete line ending in "\r" raises no change.
            typed.Type("X9\r");
            Assert.Equal(0, changes);

            readerOn.Value = true;
            // Typed pieces build up until the carriage return: "A12" then "34\r" gives the one
            // code "A1234".
            typed.Type("A12");
            typed.Type("34\r");
            Assert.Equal(1, changes);
            Assert.Equal("A1234", ReadCode());
        }
    }
}
