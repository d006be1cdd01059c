/*
 * Describes devices for the device manager: a base name-and-source record, audio devices, and
 * video devices with their connector pins and supported resolutions. VideoConnectionPin and
 * VideoResolution are immutable types whose equality and hash codes compare their fields, so equal
 * values can be found in lists and used as dictionary keys. VideoDeviceInfo copies the pins and
 * resolutions it is given and starts with the first resolution selected. The chosen pin and
 * resolution are plain settable properties.
 */
using System.Linq;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// Name and Source are fixed at construction; Source holds the device path or moniker and is
    /// null for a name-only video device.
    /// </summary>
    public class DeviceInfo
    {
        public string Name { get; }
        public string Source { get; }

        public DeviceInfo(string name, string source)
        {
            this.Name = name;
            this.Source = source;
        }
    }

    public class AudioDeviceInfo : DeviceInfo
    {
        public AudioDeviceInfo(string name, string path) : base(name, path)
        {
        }

        /// <summary>
        /// The device's id, the path it is made with; the "SystemMIC" setting holds it.
        /// </summary>
        public string Id => Source;
    }

    /// <summary>
    /// A video input on a device: its connector type, its index and a display name derived from the
    /// type.
    /// </summary>
    public class VideoConnectionPin : System.IEquatable<VideoConnectionPin>
    {
        public string Name { get; }
        public int Index { get; }

        public VideoConnectorType ConnectorType { get; }

        public VideoConnectionPin(VideoConnectorType connectorType, int index)
        {
            ConnectorType = connectorType;
            this.Index = index;
            // Name always follows ConnectorType, so two pins with equal type and index also have
            // equal names.
            Name = GetVideoConnectionTypeName(ConnectorType);
        }

        public bool Equals(VideoConnectionPin other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Name, other.Name) && Index == other.Index && ConnectorType == other.ConnectorType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a subclass instance never equals a base
            // instance through this overload.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((VideoConnectionPin)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Name != null ? Name.GetHashCode() : 0);
                // Multiplies by 397 and XORs in each field in turn; unchecked lets the products
                // wrap around instead of throwing.
                hashCode = (hashCode * 397) ^ Index;
                hashCode = (hashCode * 397) ^ (int)ConnectorType;
                return hashCode;
            }
        }

        public static bool operator ==(VideoConnectionPin left, VideoConnectionPin right)
        {
            // object.Equals handles nulls before calling the Equals override: two nulls are equal,
            // and one null is not equal to anything else.
            return object.Equals(left, right);
        }

        public static bool operator !=(VideoConnectionPin left, VideoConnectionPin right)
        {
            return !object.Equals(left, right);
        }

        public override string ToString()
        {
            return GetVideoConnectionTypeName(ConnectorType);
        }

        /// <summary>
        /// Maps each known connector type to a readable label; any other value reads "Default".
        /// </summary>
        private static string GetVideoConnectionTypeName(VideoConnectorType connectorType)
        {
            switch (connectorType)
            {
                case VideoConnectorType.Tuner:
                    return "Tuner";
                case VideoConnectorType.Composite:
                    return "Composite";
                case VideoConnectorType.SVideo:
                    return "S-Video";
                case VideoConnectorType.RGB:
                    return "RGB";
                case VideoConnectorType.YRYBY:
                    return "YRYBY";
                case VideoConnectorType.SerialDigital:
                    return "Serial Digital";
                case VideoConnectorType.ParallelDigital:
                    return "Parallel Digital";
                case VideoConnectorType.SCSI:
                    return "SCSI";
                case VideoConnectorType.AUX:
                    return "AUX";
                case VideoConnectorType.IEEE1394:
                    return "IEEE 1394";
                case VideoConnectorType.USB:
                    return "USB";
                case VideoConnectorType.Decoder:
                    return "Decoder";
                case VideoConnectorType.Encoder:
                    return "Encoder";
                case VideoConnectorType.SCART:
                    return "SCART";
                default:
                    return "Default";
            }
        }
    }

    public class VideoDeviceInfo : DeviceInfo
    {
        public System.Collections.Generic.List<VideoConnectionPin> AvailablePins { get; }
        public System.Collections.Generic.List<VideoResolution> AvailableResolutions { get; }

        public VideoConnectionPin SelectedPin { get; set; }
        public VideoResolution SelectedResolution { get; set; }
        /// <summary>
        /// Opens the device's settings dialog for a given owner window handle; null when the device
        /// was built with the name-only constructor.
        /// </summary>
        public System.Action<System.IntPtr> AdvanceSetting { get; private set; }

        public VideoDeviceInfo(string name, string path, 
            System.Collections.Generic.IEnumerable<VideoConnectionPin> availablePins,
            System.Collections.Generic.IEnumerable<VideoResolution> availableResolutions,
            System.Action<System.IntPtr> advanceSetting) : base(name, path)
        {
            // The List constructor enumerates each sequence once here, so lazy queries passed in
            // are evaluated at construction and later changes to their sources are not seen.
            AvailablePins = new System.Collections.Generic.List<VideoConnectionPin>(availablePins);
            AvailableResolutions = new System.Collections.Generic.List<VideoResolution>(availableResolutions);
            AdvanceSetting = advanceSetting;

            // FirstOrDefault gives null when the device reports no resolutions; SelectedPin is
            // left null.
            SelectedResolution = this.AvailableResolutions.FirstOrDefault();
        }

        /// <summary>
        /// Name-only device: Source, SelectedPin, SelectedResolution and AdvanceSetting stay null,
        /// and both lists start empty.
        /// </summary>
        public VideoDeviceInfo(string name) : base(name, null)
        {
            AvailablePins = new System.Collections.Generic.List<VideoConnectionPin>();
            AvailableResolutions = new System.Collections.Generic.List<VideoResolution>();

            SelectedResolution = this.AvailableResolutions.FirstOrDefault();
        }
    }

    /// <summary>
    /// A capture format: frame width and height plus frame rate; ToString gives, for example,
    /// "1920x1080,30fps".
    /// </summary>
    public class VideoResolution : System.IEquatable<VideoResolution>
    {
        public int Width { get; }
        public int Height { get; }
        public int FrameRate { get; }

        public VideoResolution(int width, int height, int frameRate)
        {
            Width = width;
            Height = height;
            FrameRate = frameRate;
        }

        public bool Equals(VideoResolution other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Width == other.Width && Height == other.Height && FrameRate == other.FrameRate;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((VideoResolution)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example for (1, 2, 3): 1 * 397 = 397, 397 ^ 2 = 399, 399 * 397 = 158403, and
                // 158403 ^ 3 = 158400.
                var hashCode = Width;
                hashCode = (hashCode * 397) ^ Height;
                hashCode = (hashCode * 397) ^ FrameRate;
                return hashCode;
            }
        }

        public static bool operator ==(VideoResolution left, VideoResolution right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(VideoResolution left, VideoResolution right)
        {
            return !object.Equals(left, right);
        }

        public override string ToString()
        {
            return $"{Width}x{Height},{FrameRate}fps";
        }
    }
}
