/*
 * Event data for the speech recognizer. IsRecognizingEventArgs carries whether the engine is
 * listening. VoiceRecognizedEventArgs carries the recognized text plus its operation, parameter
 * and number semantic values. Every property is set once in a constructor.
 */
using System;

namespace Alsaren.Modules.TouchPanelModule.Speech
{
    public class IsRecognizingEventArgs : EventArgs
    {
        public bool IsRecognizing { get; private set; }

        public IsRecognizingEventArgs(bool isrecognizing)
        {
            IsRecognizing = isrecognizing;
        }
    }

    public class VoiceRecognizedEventArgs : EventArgs
    {
        /// <summary>
        /// 识别出的文字
        /// </summary>
        public string Voice { get; private set; }

        /// <summary>
        /// 动作
        /// </summary>
        public string Operation { get; private set; }

        /// <summary>
        /// 参数
        /// </summary>
        public string Parameter { get; private set; }

        /// <summary>
        /// 参数的值
        /// </summary>
        public string Number { get; private set; }

        /// <summary>
        /// SpeechRecognition passes empty strings, never null, for semantic values the phrase
        /// lacked.
        /// </summary>
        public VoiceRecognizedEventArgs(string voice,string operation,string parameter, string number)
        {
            Voice = voice;
            Operation = operation;
            Parameter = parameter;
            Number = number;
        }
    }
}
