/*
 * Lists the push states and error codes reported through the native status callback.
 */
namespace PushApp
{
    public enum PushStatus
    {
        Init,

        Start,

        Error,

        Stop
    }

    public enum ErrorCode
    {
        NoError,

        VideoInitError,

        VideoStartError,

        TimeoutError,

        UrlError
    }
}
