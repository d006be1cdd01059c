/*
 * Models an outgoing audio chat message and reads the "value|duration" text that audio messages
 * carry after a prefix. The constructor gives the base class the relative path and duration as
 * content. After a token is obtained, SetAudioToken puts the token in place of the path. The three
 * TryParse methods share Parse and differ only in the prefix they require, while
 * GetReceivedAudioPath maps a received token to a downloaded WAV path through ChatStorage.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    public  class AudioMessageParameter : MessageBaseParameter
    {
        public string AbsoluteAudioPath { get; }
        
        public string RelativeAudioPath { get; }
        
        public float DurationInSeconds { get; }

        /// <summary>
        /// Stays null until SetAudioToken, its only writer, is called.
        /// </summary>
        public string AudioToken { get; private set; }

        public AudioMessageParameter(string id, string chatTableId, string relativeAudioPath, float durationInSeconds, string absoluteAudioPath)
            : base(id, chatTableId, $"{relativeAudioPath}|{durationInSeconds}", "AUDIO:", "SENDAUDIO:")
        {
            RelativeAudioPath = relativeAudioPath;
            DurationInSeconds = durationInSeconds;
            AbsoluteAudioPath = absoluteAudioPath;
        }

        /// <summary>
        /// Returns an empty string rather than null when GetTokenIdFromToken yields a null or
        /// whitespace id, so callers should test for emptiness.
        /// </summary>
        public static string GetReceivedAudioPath(string chatTableId, string token)
        {
            var downloadToken = GetTokenIdFromToken(token);

            if (!string.IsNullOrWhiteSpace(downloadToken))
            {
                return ChatStorage.GetDownloadedDataPath(chatTableId, downloadToken, DownloadDataType.Wav);
            }

            return string.Empty;
        }

        /// <summary>
        /// The outputs start as empty and zero, but after a false return the token may still hold
        /// the text before the pipe, because Parse assigns it before the duration is checked.
        /// </summary>
        public static bool TryParseReceiveContent(string content, out string audioToken, out int audioDurationInSeconds)
        {
            audioToken = string.Empty;
            audioDurationInSeconds = 0;

            if (Parse(ref audioToken, ref audioDurationInSeconds, "AUDIO:", content))
            {
                return true;
            }

            return false;
        }

        public static bool TryParseSelfSendContent(string content, out string audioToken, out int audioDurationInSeconds)
        {
            audioToken = string.Empty;
            audioDurationInSeconds = 0;

            if (Parse(ref audioToken, ref audioDurationInSeconds, "SENDSELFAUDIO:", content))
            {
                return true;
            }

            return false;
        }

        public static bool TryParseMySendContent(string content, out string audioPath, out int audioDurationInSeconds)
        {
            audioPath = string.Empty;
            audioDurationInSeconds = 0;

            if (Parse(ref audioPath, ref audioDurationInSeconds, "SENDAUDIO:", content))
            {
                return true;
            }

            return false;
        }

        private static bool Parse(ref string audioToken, ref int audioDurationInSeconds, string key, string content)
        {
            if (content.StartsWith(key))
            {
                // Example: key "AUDIO:" and content "AUDIO:abc|12" leave "abc|12", which splits
                // into token "abc" and duration 12; a second pipe gives three parts and fails.
                var parts = content.Substring(key.Length).Split('|');

                if (parts.Length == 2)
                {
                    audioToken = parts[0];

                    if (int.TryParse(parts[1], out var result))
                    {
                        audioDurationInSeconds = result;

                        return true;
                    }
                }
            }
            return false;
        }

        public void SetAudioToken(string audioToken)
        {
            AudioToken = audioToken;
            // Keeps the constructor's "value|duration" layout, with the token replacing the
            // relative path.
            Content = $"{AudioToken}|{DurationInSeconds}";
        }
    }
}
