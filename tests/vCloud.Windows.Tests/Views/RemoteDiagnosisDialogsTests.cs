using System;
using System.IO;
using System.Reflection;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.XunFeiAudio;
using WebSocket4Net;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The dictation dialog (AudioInputDiaglogWindow, opened by the report text views) on the client's own dictation
    /// manager and shipped settings.
    /// </summary>
    public class RemoteDiagnosisDialogsTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dictation-" + Guid.NewGuid().ToString("N"));
        private readonly PlatformManager _platform;

        public RemoteDiagnosisDialogsTests()
        {
            _platform = new PlatformManager(() => { }, () => { }, () => { }, _root, () => { }, () => { }, null, null, null, null, null, null, null, () => { }, null);
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(_platform);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new LocalDataManager());
            AppManager.Instance.RegisterManager<ISystemManager>(new SystemManager());
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void DictatedTextGoesInAtTheCaretSubmitHandsItOnAndClosingStopsRecording()
        {
            string submitted = null;
            var dialog = new AudioInputDialogViewModel("Summary", "ab", AudioToTextMode.IAT, s => submitted = s, true);
            var recording = typeof(XunFei.InteligentAudioManager).GetField("_recSdk", BindingFlags.Instance | BindingFlags.NonPublic);
            var recogniser = (IatRecSDK)recording.GetValue(_platform.InteligentAudioManager);

            dialog.OnAudioInputUpdate();
            Say(recogniser, "C");
            dialog.CaretIndex = 1;
            Say(recogniser, "x");
            Assert.Equal("axbC", dialog.Text);
            Assert.Equal(2, dialog.CaretIndex);

            dialog.SubmitCommand.Execute(null);
            Assert.Equal("axbC", submitted);
            Assert.Null(recording.GetValue(_platform.InteligentAudioManager));
            Say(recogniser, "y");
            Assert.Equal("axbC", dialog.Text);
        }

        /// <summary>
        /// The cloud recogniser's answer to what was said, as the dictation client hands it on.
        /// </summary>
        private static void Say(IatRecSDK recogniser, string word)
        {
            var answered = (EventHandler<MessageReceivedEventArgs>)typeof(IatRecSDK)
                .GetField("MessageReceived", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(recogniser);
            answered(recogniser, new MessageReceivedEventArgs("{\"code\":0,\"data\":{\"result\":{\"ws\":[{\"cw\":[{\"w\":\"" + word + "\"}]}]}}}"));
        }
    }
}
