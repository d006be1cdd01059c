// Stand-in for Accord.Video.DirectShow: the capture devices DirectShow lists. The capture devices
// are the machine's own hardware, reached through DirectShow's COM objects, which this stand-in
// does not drive: it lists no device, and a device it is given has no inputs or capabilities.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Accord.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11D0-BD43-00A0C911CE86");

        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; }

        public string MonikerString { get; }
    }

    public class FilterInfoCollection : IEnumerable
    {
        private readonly List<FilterInfo> _filters = new List<FilterInfo>();

        public FilterInfoCollection(Guid category)
        {
            Category = category;
        }

        public Guid Category { get; }

        public IEnumerator GetEnumerator()
        {
            return _filters.GetEnumerator();
        }
    }

    public enum PhysicalConnectorType
    {
        Default = 0,
        VideoTuner = 1,
        VideoComposite,
        VideoSVideo,
        VideoRGB,
        VideoYRYBY,
        VideoSerialDigital,
        VideoParallelDigital,
        VideoSCSI,
        VideoAUX,
        Video1394,
        VideoUSB,
        VideoDecoder,
        VideoEncoder,
        VideoSCART
    }

    public class VideoInput
    {
        public VideoInput(int index, PhysicalConnectorType type)
        {
            Index = index;
            Type = type;
        }

        public int Index { get; }

        public PhysicalConnectorType Type { get; }
    }

    public class VideoCapabilities
    {
        public VideoCapabilities(Size frameSize, int averageFrameRate)
        {
            FrameSize = frameSize;
            AverageFrameRate = averageFrameRate;
        }

        public Size FrameSize { get; }

        public int AverageFrameRate { get; }
    }

    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

        public string Source { get; }

        public VideoInput[] AvailableCrossbarVideoInputs { get; } = new VideoInput[0];

        public VideoCapabilities[] VideoCapabilities { get; } = new VideoCapabilities[0];

        /// <summary>
        /// In this stub the call does nothing and returns at once, unlike Accord, which shows the
        /// device's DirectShow property page as a dialog over the given window.
        /// </summary>
        public void DisplayPropertyPage(IntPtr parentWindow)
        {
        }
    }
}
