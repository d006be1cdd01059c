using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The dictation dialog (AudioInputDiaglogWindow, opened by the report text views) and the follow-up record dialog.
    /// </summary>
    public class RemoteDiagnosisDialogsTests : IDisposable
    {
        private readonly Dictation _dictation = new Dictation();

        public RemoteDiagnosisDialogsTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new Platform(_dictation).GetTransparentProxy() as IPlatformManager);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void DictatedTextGoesInAtTheCaretSubmitHandsItOnAndClosingStopsRecording()
        {
            string submitted = null;
            var dialog = new AudioInputDialogViewModel("Summary", "ab", AudioToTextMode.IAT, s => submitted = s, true);
            Assert.Equal(AudioToTextMode.IAT, _dictation.Mode);

            dialog.OnAudioInputUpdate();
            _dictation.Say("C");
            dialog.CaretIndex = 1;
            _dictation.Say("x");
            Assert.Equal("axbC", dialog.Text);
            Assert.Equal(2, dialog.CaretIndex);

            dialog.SubmitCommand.Execute(null);
            Assert.Equal("axbC", submitted);
            Assert.True(_dictation.Stopped);
            _dictation.Say("y");
            Assert.Equal("axbC", dialog.Text);
        }

        [Fact]
        public void FollowUpRecordSubmitClosesTheDialogAsSubmitted()
        {
            var dialog = new AddFollowUpRecordViewModel();
            var closed = false;
            dialog.ClosedRequest += (s, e) => closed = true;

            dialog.SubmitBtn.Execute(null);

            Assert.True(closed);
            Assert.Equal(ModalPageResult.Submit, dialog.Result);
        }

        [Fact]
        public void ExportSubmitHandsTheChosenConsultationsToTheWindow()
        {
            var records = new List<ConsultationRecord> { new ConsultationRecord { PatientName = "p" } };
            var dialog = new ExportConsultationsViewModel(records);
            List<ConsultationRecord> exported = null;
            dialog.ExportRequest += (s, e) => exported = e;

            dialog.SubmitCommand.Execute(null);

            Assert.Same(records, exported);
        }

        private sealed class Dictation : IInteligentAudioManager
        {
            public event EventHandler<string> TextMessageArrived;
            public AudioToTextMode Mode;
            public bool Stopped;
            public void StartRecord(AudioToTextMode audioToTextMode = AudioToTextMode.Flat) => Mode = audioToTextMode;
            public void StopRecord() => Stopped = true;
            public void Say(string text) => TextMessageArrived?.Invoke(this, text);
            public void Dispose() { }
        }

        /// <summary>
        /// The platform manager: its dictation, every other member the type's default.
        /// </summary>
        private sealed class Platform : RealProxy
        {
            private readonly IInteligentAudioManager _dictation;

            public Platform(IInteligentAudioManager dictation) : base(typeof(IPlatformManager))
            {
                _dictation = dictation;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                var result = call.MethodName == "get_InteligentAudioManager" ? _dictation
                    : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
