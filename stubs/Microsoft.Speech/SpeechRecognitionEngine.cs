// Stand-in for the Speech Platform SDK's SpeechRecognitionEngine (Microsoft.Speech): it keeps the loaded grammars and
// the input, and starts and stops listening with the audio-state and completion events. There is no recogniser
// behind it, so it hears nothing and never raises SpeechRecognized or SpeechRecognitionRejected by itself.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Microsoft.Speech.Recognition
{
    public enum AudioState
    {
        Stopped,
        Silence,
        Speech
    }

    public enum RecognizeMode
    {
        Single,
        Multiple
    }

    public class SpeechRecognitionEngine : IDisposable
    {
        private readonly List<Grammar> _grammars = new List<Grammar>();
        private bool _hasInput;

        /// <summary>
        /// Takes any culture; the SDK throws ArgumentException when no installed recognizer
        /// supports it.
        /// </summary>
        public SpeechRecognitionEngine(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; private set; }

        public AudioState AudioState { get; private set; }

        public ReadOnlyCollection<Grammar> Grammars
        {
            get { return _grammars.AsReadOnly(); }
        }

        public event EventHandler<AudioStateChangedEventArgs> AudioStateChanged;
        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognized;
        public event EventHandler<SpeechRecognitionRejectedEventArgs> SpeechRecognitionRejected;
        public event EventHandler<RecognizeCompletedEventArgs> RecognizeCompleted;

        public void LoadGrammarAsync(Grammar grammar)
        {
            if (grammar == null) throw new ArgumentNullException("grammar");
            // Adds the grammar at once and raises no LoadGrammarCompleted event; the SDK loads it
            // in the background and raises that event when done.
            _grammars.Add(grammar);
        }

        public void UnloadAllGrammars()
        {
            _grammars.Clear();
        }

        public void SetInputToDefaultAudioDevice()
        {
            _hasInput = true;
        }

        public void SetInputToNull()
        {
            _hasInput = false;
        }

        public void RecognizeAsync(RecognizeMode mode)
        {
            if (!_hasInput) throw new InvalidOperationException("The input is not set.");
            if (_grammars.Count == 0) throw new InvalidOperationException("No grammar is loaded.");
            SetAudioState(AudioState.Silence);
        }

        public void RecognizeAsyncCancel()
        {
            if (AudioState == AudioState.Stopped) return;
            SetAudioState(AudioState.Stopped);
            var completed = RecognizeCompleted;
            if (completed != null) completed(this, new RecognizeCompletedEventArgs(true));
        }

        private void SetAudioState(AudioState state)
        {
            AudioState = state;
            var changed = AudioStateChanged;
            if (changed != null) changed(this, new AudioStateChangedEventArgs(state));
        }

        public void Dispose()
        {
            _grammars.Clear();
            _hasInput = false;
        }
    }
}
