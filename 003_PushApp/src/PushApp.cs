/*
 * Enumerates push modes, quality levels and video sources; PushVideoSource values go to
 * CreatePusher.
 */
namespace PushApp
{
    public enum PushMode
    {
        Screen,

        Camera
    }

    public enum PushVideoSource
    {
        Screen,

        Camera
    }

    public enum VideoQuality
    {
        Low,

        Middle,

        High
    }
}
