/*
 * Holds the path of the audio currently playing in a static field shared app-wide; assigning a
 * different path raises AudioPathChanging with the previous path and a null sender before the
 * field is updated, and assigning the same path raises nothing.
 */
using System;
namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// Current active audio play
    /// </summary>
    static class CurrentAudioPlay
    {
        private static string _audioPath;
        public static event EventHandler<string> AudioPathChanging;

        public static string AudioPath
        {
            get
            {
                return _audioPath;
            }

            set
            {
                if (_audioPath != value)
                {
                    OnAudioPathChanging(_audioPath);
                    _audioPath = value;
                }
            }
        }

        private static void OnAudioPathChanging(string e)
        {
            AudioPathChanging?.Invoke(null, e);
        }
    }
}
