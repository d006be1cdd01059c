/*
 * Event arguments for a finished recording: the chat table it belongs to, its length in whole
 * seconds and the path of the audio file.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class RecordAudioEventArgs : EventArgs
    {
        public string ChatTableId { get; }

        public int DurationInSeconds { get; }

        public string AudioPath { get; }

        public RecordAudioEventArgs(string chatTableId, int durationInSeconds, string audioPath)
        {
            ChatTableId = chatTableId;
            DurationInSeconds = durationInSeconds;
            AudioPath = audioPath;
        }
    }
}
