/*
 * Holds the push arguments that ParseCommandLine builds. A base type carries the audio device
 * path, the screen subtype adds nothing, and the camera subtype adds the video device path and a
 * resolution. DoPush picks the push path from the runtime subtype.
 */
using System;

namespace PushApp
{
    public class PushArgument
    {
        public string AudioDevicePath { get; }

        public PushArgument(string audioDevicePath)
        {
            this.AudioDevicePath = audioDevicePath;
        }

        /// <summary>
        /// Leaves AudioDevicePath null.
        /// </summary>
        public PushArgument()
        {
        }
    }

    public class ScreenPushArgument : PushArgument
    {
        public ScreenPushArgument(string audioDevicePath) : base(audioDevicePath)
        {
        }
    }

    public class CameraPushArgument : PushArgument
    {
        public string VideoDevicePath { get; }

        public DeviceResolution DeviceResolution { get; }

        public CameraPushArgument(string videoDevicePath, DeviceResolution videoResolution,
            string audioDevicePath) : base(audioDevicePath)
        {
            this.VideoDevicePath = videoDevicePath;
            this.DeviceResolution = videoResolution;
        }
    }

    public class DeviceResolution
    {
        public int AverageFrameRate { get; }

        public int FrameHeight { get; }

        public int FrameWidth { get; }

        public DeviceResolution(int averageFrameRate, int frameHeight, int frameWidth)
        {
            this.AverageFrameRate = averageFrameRate;
            this.FrameHeight = frameHeight;
            this.FrameWidth = frameWidth;
        }

        /// <summary>
        /// Expects "frameRate;height;width" in that order, so "30;720;1280" gives 1280 wide, 720
        /// high, rate 30. Any other field count returns null, and int.Parse throws on a non-numeric
        /// field.
        /// </summary>
        public static DeviceResolution Parse(string content)
        {
            var contentArray = content.Split(';');

            return contentArray.Length == 3
                ? new DeviceResolution(int.Parse(contentArray[0]), int.Parse(contentArray[1]),
                    int.Parse(contentArray[2]))
                : null;
        }
    }
}
