/*
 * Validates and holds the settings for writing recordings to files: target directory, maximum file
 * size, file name prefix and whether a date-time is attached. The constructor throws if the
 * directory is missing or the prefix contains characters that are invalid in file names. It clamps
 * an out-of-range size into the allowed range instead of rejecting it, and the resulting object
 * cannot be changed.
 */
using System;
using System.IO;
using System.Linq;

namespace vCloud.Windows.Player
{
    public class RecorderConfig
    {
        /// <summary>
        /// The bounds are 5120 and 819200; the constructor clamps MaxFileSize into this range.
        /// </summary>
        public static readonly int MinLimitFileSize = 5 * 1024;
        public static readonly int MaxLimitFileSize = 800 * 1024;

        public string RecordingDirectory { get; }
        public int MaxFileSize { get; }
        public string FilePrefix { get; }
        public bool AttachDateTime { get; }

        public RecorderConfig(string recordingDirectory, int maxFileSize, string filePrefix, bool attachDateTime)
        {
            // The directory must already exist; it is checked here and never created.
            if (!Directory.Exists(recordingDirectory))
            {
                throw new ArgumentException("Direcory is not exists");
            }

            // An out-of-range size is clamped, not rejected: 1000 becomes 5120 and 900000 becomes
            // 819200.
            if (maxFileSize < MinLimitFileSize)
            {
                maxFileSize = MinLimitFileSize;
            }

            if (maxFileSize > MaxLimitFileSize)
            {
                maxFileSize = MaxLimitFileSize;
            }

            // A prefix throws if it contains any character from the platform's invalid file name
            // set.
            var invalidfilenamechars = Path.GetInvalidFileNameChars();
            var checkChars = filePrefix.ToCharArray();
            foreach (var invalidchar in invalidfilenamechars)
            {
                if (checkChars.Contains(invalidchar))
                {
                    throw new ArgumentException("File prefix contains invalid chars.");
                }
            }

            this.RecordingDirectory = recordingDirectory;
            this.MaxFileSize = maxFileSize;
            this.FilePrefix = filePrefix;
            this.AttachDateTime = attachDateTime;
        }
    }
}
