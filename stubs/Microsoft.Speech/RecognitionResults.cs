// Stand-in for the Speech Platform SDK's results and event arguments (Microsoft.Speech): a recognised phrase with
// its alternates, each alternate's confidence and its semantic values by key.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Speech.Recognition
{
    public class SemanticValue
    {
        private readonly Dictionary<string, SemanticValue> _children = new Dictionary<string, SemanticValue>();

        public SemanticValue(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }

        public SemanticValue this[string key]
        {
            get { return _children[key]; }
            // Sets or replaces a child here; the SDK's semantic values are read-only, and its
            // setter throws InvalidOperationException.
            set { _children[key] = value; }
        }

        public bool ContainsKey(string key)
        {
            return _children.ContainsKey(key);
        }
    }

    public class RecognizedPhrase
    {
        /// <summary>
        /// Public here so that phrases can be built by hand; the SDK creates them itself and has no
        /// public constructor for them.
        /// </summary>
        public RecognizedPhrase(string text, float confidence, SemanticValue semantics)
        {
            Text = text;
            Confidence = confidence;
            Semantics = semantics;
        }

        public string Text { get; private set; }

        public float Confidence { get; private set; }

        public SemanticValue Semantics { get; private set; }
    }

    public class RecognitionResult : RecognizedPhrase
    {
        public RecognitionResult(string text, float confidence, SemanticValue semantics, IList<RecognizedPhrase> alternates)
            : base(text, confidence, semantics)
        {
            Alternates = new ReadOnlyCollection<RecognizedPhrase>(alternates);
        }

        public ReadOnlyCollection<RecognizedPhrase> Alternates { get; private set; }
    }

    public class SpeechRecognizedEventArgs : EventArgs
    {
        public SpeechRecognizedEventArgs(RecognitionResult result)
        {
            Result = result;
        }

        public RecognitionResult Result { get; private set; }
    }

    public class SpeechRecognitionRejectedEventArgs : EventArgs
    {
        public SpeechRecognitionRejectedEventArgs(RecognitionResult result)
        {
            Result = result;
        }

        public RecognitionResult Result { get; private set; }
    }

    public class RecognizeCompletedEventArgs : EventArgs
    {
        public RecognizeCompletedEventArgs(bool cancelled)
        {
            Cancelled = cancelled;
        }

        public bool Cancelled { get; private set; }
    }

    public class AudioStateChangedEventArgs : EventArgs
    {
        public AudioStateChangedEventArgs(AudioState audioState)
        {
            AudioState = audioState;
        }

        public AudioState AudioState { get; private set; }
    }
}
