// Stand-in for the live push client's configuration types (Alsaren.vCloud.Push.Configuration):
// the audio, frame rate and resolution choices of a pusher, the live statuses a player or pusher
// reports and the pusher interface the client's pushers implement. Only
// the members the client uses; the names are the client's.
using System;

namespace Alsaren.vCloud.Push.Configuration
{
    public enum AudioMode
    {
        None,
        NoInput,
        MicroPhone,
        MicrophoneOnly,
        MicrophoneFirst,
        AudioOnly,
        SpeakOnly,
        OutSound,
        OutSoundAndMicrophone,
        Both,
        Mixed,
        VideoPlayerFirst,
        不传输,
        不采集
    }

    public enum FrameRateMode
    {
        Normal,
        Poor,
        Slow,
        Low,
        Medium,
        High,
        Fast,
        Fluent,
        PushRate18,
        PushRate25,
        低,
        中,
        高
    }

    public enum ResolutionMode
    {
        Poor,
        Low,
        Medium,
        High,
        Super,
        SD,
        HD,
        ED,
        FHD,
        Hd720,
        Hd1_1920X1080,
        Clarity,
        清晰,
        超清,
        蓝光
    }

    public enum LiveStatus
    {
        Reset,
        Connecting,
        Connected,
        ConnectFailed,
        ConnectionLost,
        Failed,
        NoMediaDataRecieved,
        StartBuffering,
        Buffering,
        BufferingComplete,
        Playing,
        SendingProjection,
        Stopping,
        Stopped,
        Released,
        RecordError,
        Error,
        Publishing,
        Ready
    }

    /// <summary>
    /// A live status with the engine's code or message, where it gave one.
    /// </summary>
    public class LiveStatusData : EventArgs
    {
        public LiveStatusData(LiveStatus status)
        {
            Status = status;
        }

        public LiveStatusData(LiveStatus status, int code) : this(status)
        {
            Code = code;
        }

        public LiveStatusData(LiveStatus status, string message) : this(status)
        {
            Message = message;
        }

        public LiveStatus Status { get; }

        public int Code { get; }

        public string Message { get; }
    }

    public enum PlayType
    {
    }

    public enum LiveStates
    {
    }

    /// <summary>
    /// A live stream pushed to a server, which can also be recorded.
    /// </summary>
    public interface ILivePusher : IDisposable
    {
        event EventHandler<LiveStatusData> StatusChanged;

        bool IsPushing { get; }

        void Start();

        void SetRecordParameter(string recordingDirectory, int maxFileSize, string filePrefix, bool attachDateTime);

        void Record();

        void PauseRecord(bool isPause);

        void StopRecord();
    }

    public enum PushSourceModule
    {
        NonNDI,
        NDI
    }

    /// <summary>
    /// What a push takes its sound and picture from.
    /// </summary>
    public class SmartPushConfiguration
    {
        public AudioMode AudioMode { get; set; }

        public int AudioDeviceIndex { get; set; }

        public bool IsMute { get; set; }

        public PushSourceModule PushSourceModule { get; set; }

        public string OutPutMicInfo()
        {
            return $"device {AudioDeviceIndex}, {(IsMute ? "muted" : "on")}";
        }
    }

    /// <summary>
    /// A push from a capture device.
    /// </summary>
    public class SmartDevicePushConfiguration : SmartPushConfiguration
    {
        public string VideoDeviceId { get; set; }
    }
}
