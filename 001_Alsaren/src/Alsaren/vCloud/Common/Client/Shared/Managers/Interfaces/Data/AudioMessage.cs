/*
 * Chat message for a voice clip, holding the audio storage token and its length parsed from text.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    class AudioMessage : ChatMessage
    {
        public string AudioToken { get; }

        public int DurationInSeconds { get; }

        public AudioMessage(string id, string tableId, string senderId, string content, string audioToken, string durationInSeconds, DateTime time, bool isFromSelf)
            : base(id, tableId, senderId, content, time, isFromSelf)
        {
            this.AudioToken = audioToken;
            int durationInSecondsValue;
            // When the text is not a whole number (null, "" or "2.5"), DurationInSeconds stays 0
            // rather than throwing.
            if (int.TryParse(durationInSeconds, out durationInSecondsValue))
            {
                this.DurationInSeconds = durationInSecondsValue;
            }
        }
    }
}
