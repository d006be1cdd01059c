/*
 * Describes a screen or camera push and turns it into a command-line argument string through
 * ToArguments. Mode and device paths are fixed at construction, while Pid and PineName are set
 * afterwards and read only when ToArguments formats the string. DeviceResolution and
 * VideoFrameData are plain value holders.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public abstract class PushConfiguration
    {
        public PushMode Mode { get; }
        public string AudioDevicePath { get; }
        /// <summary>
        /// Null until assigned; string.Format writes a null as nothing, so an unset Pid gives
        /// /p:pid= with no value, and the same holds for PineName.
        /// </summary>
        public string Pid { get; set; }
        public string PineName { get; set; }

        protected PushConfiguration

        (PushMode mode)
        {
            Mode = mode;
        }

        protected PushConfiguration(PushMode mode, string audioDevicePath)
        {
            Mode = mode;
            AudioDevicePath = audioDevicePath;
        }

        public abstract string ToArguments();

        protected string GetModeString()
        {
            // Any mode other than Screen is written as Camera.
            switch (Mode)
            {
                case PushMode.Screen:
                    return "Screen";
                default:
                    return "Camera";
            }
        }
    }

    public class ScreenPushConfiguration : PushConfiguration
    {
        /// <summary>
        /// The audio path defaults to empty, which still yields adp="" in the arguments.
        /// </summary>
        public ScreenPushConfiguration(string audioDevicePath = "") : base(PushMode.Screen, audioDevicePath)
        {
        }

        public override string ToArguments()
        {
            // The leading space lets the result be appended straight after other arguments. The
            // audio path is quoted, so an audio path that contains spaces is passed as one
            // argument.
            return string.Format(" /p:m={0} /p:adp=\"{1}\" /p:pid={2} /p:pinename={3}", GetModeString(), AudioDevicePath,
                Pid, PineName);
        }
    }

    public class CameraPushConfiguration : PushConfiguration
    {
        public string VideoDevicePath { get; }
        public DeviceResolution DeviceResolution { get; }

        public CameraPushConfiguration

        (string videoDevicePath,
            DeviceResolution deviceResolution,
            string audioDevicePath = "")
            : base(PushMode.Camera, audioDevicePath)
        {
            VideoDevicePath = videoDevicePath;
            DeviceResolution = deviceResolution;
        }

        public override string ToArguments()
        {
            // The audio and video device paths are quoted. The resolution is formatted through
            // DeviceResolution.ToString, for example 30;720;1280.
            return string.Format(" /p:m={0} /p:vr={1} /p:adp=\"{2}\" /p:pid={3} /p:pinename={4} /p:vdp=\"{5}\"",
                GetModeString(), DeviceResolution,
                AudioDevicePath, Pid, PineName, VideoDevicePath);
        }
    }

    /// <summary>
    /// The constructor and ToString use the same order, frame rate then height then width, which is
    /// the order the camera's vr argument carries.
    /// </summary>
    public class DeviceResolution
    {
        public int AverageFrameRate { get; }
        public int FrameHeight { get; }
        public int FrameWidth { get; }

        public DeviceResolution(int averageFrameRate, int frameHeight, int frameWidth)
        {
            AverageFrameRate = averageFrameRate;
            FrameHeight = frameHeight;
            FrameWidth = frameWidth;
        }

        public override string ToString()
        {
            return string.Format("{0};{1};{2}", AverageFrameRate, FrameHeight, FrameWidth);
        }
    }

    /// <summary>
    /// Holds one frame's size and raw bytes exactly as given, each with its own setter.
    /// </summary>
    public class VideoFrameData
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// The id of the user or terminal the frame comes from, when it is known.
        /// </summary>
        public string Key { get; set; }

        public VideoFrameData(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data;
        }
    }
}
