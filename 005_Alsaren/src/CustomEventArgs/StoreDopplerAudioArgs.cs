/*
 * Holds a file path fixed by the constructor, plus start and stop times that callers may set
 * afterwards.
 */
namespace Alsaren.CustomEventArgs
{
    public class StoreDopplerAudioArgs
    {
        public StoreDopplerAudioArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
        public double StartTime { get; set; }
        public double StopTime { get; set; }
    }
}
