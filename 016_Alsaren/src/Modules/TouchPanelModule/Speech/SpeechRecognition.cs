/*
 * Wraps a Microsoft.Speech recognition engine. It builds the engine for the configured language,
 * loads that language's grammar and binds it to the default audio input. Each recognized phrase's
 * semantic values become a VoiceRecognizedEventArgs. CanStart reflects whether a working engine
 * and a capture device exist: it is false until setup succeeds and then follows
 * CaptureAudioDevice's change events. A device change while the engine is listening cancels
 * recognition and defers the input rebind to RecognizeCompleted through _needReset, so the input
 * is only rebound once the engine has stopped.
 */
using System;
using Microsoft.Speech.Recognition;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.TouchPanelModule.Speech
{
    public class SpeechRecognition
    {
        public event EventHandler<VoiceRecognizedEventArgs> ExcuteCommandChanged;
        public event EventHandler CanStartChanged;
        public event EventHandler<IsRecognizingEventArgs> IsRcognizingChanged;

        private readonly SpeechRecognitionEngine _speechRecognizer;

        bool _canStart;
        public bool CanStart
        {
            get { return _canStart; }
            // Raises CanStartChanged only on a real change, and always on the main dispatcher so
            // command re-queries run on the UI thread. Invoke blocks the calling thread until the
            // handlers return.
            private set
            {
                if (_canStart == value)
                {
                    return;
                }

                _canStart = value;

                if (ServiceManager.MainDispatcher.CheckAccess()) OnCanStartChanged();
                else ServiceManager.MainDispatcher.Invoke(new Action(OnCanStartChanged));
            }
        }

        //是否需要reset,当recognition结束时reset，rest为TRUE
        bool _needReset;
        /// <summary>
        /// Created only after engine setup succeeds; if setup fails it stays null.
        /// </summary>
        readonly CaptureAudioDevice _captureAudio;

        public SpeechRecognition()
        {
            try
            {
                Logger.WriteLineInfo("speech recognition initialize start!");

                var sysSettingValues = ServiceManager.Instance.GetService<ISystemSettingValues>();
                var lanType = sysSettingValues.GetParameterValue("Language");

                // The language setting is converted to a culture. An unsupported culture, a
                // missing grammar file or a missing folder throws here and is caught below.
                _speechRecognizer = new SpeechRecognitionEngine(TranslateHelper.ConvertLanguageToCulture(lanType));
                GrammarsOperation.LoadGrammar(_speechRecognizer,lanType);
                Logger.WriteLineInfo("Initialize speech recognition success!");
            }
            catch (Exception e)
            {
                Logger.WriteLineError("speech error:" + e.Message);
                // _canStart already starts false, so this assignment raises no event. The early
                // return leaves the engine events unsubscribed and no device monitor created.
                CanStart = false;
                return;
            }

            _speechRecognizer.AudioStateChanged += OnAudioStateChanged;
            _speechRecognizer.SpeechRecognized += OnSpeechRecognized;
            _speechRecognizer.SpeechRecognitionRejected += OnSpeechRecognitionRejected;
            _speechRecognizer.RecognizeCompleted += OnRecognizeCompleted;

            _captureAudio = new CaptureAudioDevice();
            _captureAudio.DefaultCaptureChanged += OnDefaultCaptureChanged;

            // An empty name means winmm reported no wave-in devices.
            if (string.IsNullOrEmpty(_captureAudio.DefaultCaptureName))
            {
                Logger.WriteLineError("Speech set to default audio device failed!");
                CanStart = false;
            }
            else
            {
                try
                {
                    _speechRecognizer.SetInputToDefaultAudioDevice();
                    Logger.WriteLineInfo("Speech set to default audio device success!");
                    
                    // Going from false to true raises CanStartChanged, which re-enables the speech
                    // button.
                    CanStart = true;
                }
                catch (Exception)
                {
                    Logger.WriteLineError("Speech set to default audio device failed!");
                    CanStart = false;
                }
            }
        }

        private void OnAudioStateChanged(object sender, AudioStateChangedEventArgs e)
        {
            // Any state other than Stopped (silence or speech) counts as recognizing.
            var isRecognition = e.AudioState != AudioState.Stopped;
            if (null != IsRcognizingChanged)
            {
                IsRcognizingChanged(this, new IsRecognizingEventArgs(isRecognition));
            }
        }

        private void OnRecognizeCompleted(object sender, RecognizeCompletedEventArgs e)
        {
            // Only OnDefaultCaptureChanged sets this flag, when the device changes
            // mid-recognition. A normal stop also completes recognition and leaves the input
            // alone.
            if (_needReset)
            {
                _needReset = false;
                
                if (string.IsNullOrEmpty(_captureAudio.DefaultCaptureName))
                {
                    //设置为没有麦克风
                    _speechRecognizer.SetInputToNull();
                    CanStart = false;
                }
                else
                {
                    //设置为新的麦克风
                    _speechRecognizer.SetInputToDefaultAudioDevice();
                    CanStart = true;
                }
            }
        }

        private void OnSpeechRecognitionRejected(object sender, SpeechRecognitionRejectedEventArgs e)
        {
            ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("SpeechReject");
        }

        private void OnSpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            // Only the top alternate is used. Its confidence is appended straight after the text
            // with no separator.
            Logger.WriteLineInfo("recognize voice: " + e.Result.Text + e.Result.Alternates[0].Confidence);

            var semantics = e.Result.Alternates[0].Semantics;

            // A missing semantic key leaves an empty string, so listeners never receive null for
            // these three values.
            string ort = string.Empty;
            string para = string.Empty;
            string number = string.Empty;

            if (semantics.ContainsKey("operation"))
            {
                ort = semantics["operation"].Value.ToString();
            }

            if (semantics.ContainsKey("parameter"))
            {
                para = semantics["parameter"].Value.ToString();
            }

            if (semantics.ContainsKey("number"))
            {
                number = semantics["number"].Value.ToString();
            }

            if (null != ExcuteCommandChanged)
            {
                ExcuteCommandChanged(this,
                    new VoiceRecognizedEventArgs(e.Result.Text, ort, para,number));
            }
        }

        private void OnDefaultCaptureChanged(object sender, EventArgs e)
        {
            // While the engine is listening it is cancelled first, and the rebind waits for
            // OnRecognizeCompleted. The resulting stop also unchecks the toggle through
            // IsRcognizingChanged.
            if (_speechRecognizer.AudioState != AudioState.Stopped)
            {
                _speechRecognizer.RecognizeAsyncCancel();
                _needReset = true;
            }
            else
            {
                // Stopped engine: rebind at once, to no input when the device list is empty,
                // otherwise to the default device.
                if (string.IsNullOrEmpty(_captureAudio.DefaultCaptureName))
                {
                    _speechRecognizer.SetInputToNull();
                    CanStart = false;
                }
                else
                {
                    _speechRecognizer.SetInputToDefaultAudioDevice();
                    CanStart = true;
                }
            }
        }

        public void TurnSpeechRecognitionOn()
        {
            // Multiple mode keeps recognizing phrase after phrase until cancelled. It requires
            // CanStart, which the command's CanExecute checks.
            _speechRecognizer.RecognizeAsync(RecognizeMode.Multiple);

            ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("SpeechStart");
        }

        public void TurnSpeechRecognitionOff()
        {
            // Cancel stops without waiting for the phrase in progress to finish.
            _speechRecognizer.RecognizeAsyncCancel();

            ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("SpeechCancel");
        }

        protected void OnCanStartChanged()
        {
            EventHandler handler = CanStartChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
