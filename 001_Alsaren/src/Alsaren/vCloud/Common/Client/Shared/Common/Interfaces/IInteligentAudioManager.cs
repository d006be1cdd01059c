using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Dictation: the microphone's speech turned into text, which arrives through
    /// TextMessageArrived while recording.
    /// </summary>
    public interface IInteligentAudioManager : IDisposable
    {
        event EventHandler<string> TextMessageArrived;

        void StartRecord(AudioToTextMode audioToTextMode = AudioToTextMode.Flat);

        void StopRecord();
    }

    /// <summary>
    /// How dictated punctuation is written: as spoken, commas as semicolons, or full stops as
    /// semicolons with a line break; FULL and IAT name the recogniser's modes.
    /// </summary>
    public enum AudioToTextMode
    {
        Flat,
        CommaToSimicolon,
        FullStopToSimicolonAndLineFeed,
        FULL,
        IAT
    }
}
