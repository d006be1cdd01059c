/*
 * Describes display monitors and their layout. DisplaySetting is a mutable value type that holds
 * one monitor's position, size, rotation, index and role. Empty is its all-default value, and
 * IDENTITY is filled with the AUTO sentinels. MonitorDevice is built from a CCD target device name
 * record and derives an Id and a connector label from it. It also carries a current and a
 * preferred DisplaySetting, which UpdateMonitorType keeps in step with its own MonitorType.
 * DDCConverter turns a degree count into a DisplayconfigRotation.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.StorageVolumeService.Mccs;
using Alsaren.Utilities;
namespace Alsaren.Services.StorageVolumeService.Utilities
{
    public struct DisplaySetting : INamedObject<string>
    {
        /// <summary>
        /// These sentinels use each type's maximum value to mean "pick automatically". IDENTITY
        /// uses them for every index, position and size field.
        /// </summary>
        internal const uint RESOLUTION_AUTO = uint.MaxValue;
        internal const uint IDX_AUTO = uint.MaxValue;
        internal const int Position_AUTO = int.MaxValue;
        internal const string MONITORID_IDENTITY = "IDENTITY";
        /// <summary>
        /// This is exposed only through the interface, so a named list of settings is keyed by
        /// DeviceId.
        /// </summary>
        string INamedObject<string>.Name
        {
            get { return DeviceId; }
        }

        public DisplayconfigRotation Rotation;
        public int Left;
        public int Top; 
        public uint Width;
        public uint Height;
        public uint DisplayIndex;
        public MonitorType MonitorType;
        public uint WithThirdMonitorDisplayIndex;
        public bool SupportDDCCI;
        public string DeviceId;

        /// <summary>
        /// All fields take their defaults: numbers are zero, DeviceId is null, and each enum field
        /// holds whatever member has value zero.
        /// </summary>
        public static DisplaySetting Empty = new DisplaySetting();
        public static DisplaySetting IDENTITY = new DisplaySetting()
        {
            DeviceId = MONITORID_IDENTITY,
            DisplayIndex = IDX_AUTO,
            Left = Position_AUTO,
            Top = Position_AUTO,
            Width = RESOLUTION_AUTO,
            Height = RESOLUTION_AUTO,
            MonitorType = MonitorType.Unknow,
            WithThirdMonitorDisplayIndex = IDX_AUTO,
            SupportDDCCI = true,
            Rotation = DisplayconfigRotation.Landscape
        };

        /// <summary>
        /// Example: Left 0, Top 0, Width 1920 and Height 1080 give "(0,0  1920,1080  " followed by
        /// the rotation's description and ")". DeviceId, the indexes and MonitorType are not shown.
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0},{1}  {2},{3}  {4})",
                Left, Top, Width, Height, Rotation.GetDescription());
        }
    }

    public class MonitorDevice : INamedObject<string>
    {
        public string Id { get; private set; }
        public string FriendlyName { get; private set; }
        public ushort ManufactureId { get; private set; }
        public ushort ProductCodeId { get; private set; }
        public string DevicePath { get; private set; }

        public VideoOutputTechnology Connector { get; private set; }
        public uint ConnectorIndex { get; private set; }
        public string ConnectorId { get; private set; }
        public DisplaySetting PreferSetting { get; internal set; }
        public DisplaySetting CurrentSetting { get; internal set; }
        public MonitorType MonitorType { get; internal set; }
        public bool InUse { get; private set; }

        string INamedObject<string>.Name
        {
            get { return Id; }
        }

        internal Dictionary<uint, int> AvailableDisplayPaths { get; private set; }
        public int ActivePathIndex { get; set; }
        public string DisplaySourceName { get; internal set; }
        public Int32Size PreferResolution { get; private set; }

        /// <summary>
        /// Copies the EDID codes, device path, connector instance and output technology from the
        /// CCD record. ActivePathIndex starts at -1 and AvailableDisplayPaths starts empty.
        /// </summary>
        internal MonitorDevice(CCDUtility.DisplayconfigTargetDeviceName deviceInfo, bool inUse, MonitorType monitorType, Int32Size preferResolution)
        {
            ActivePathIndex = -1;
            AvailableDisplayPaths = new Dictionary<uint, int>();
            MonitorType = monitorType;
            Id = ParseDeviceId(deviceInfo);
            FriendlyName = deviceInfo.monitorFriendlyDeviceName;
            ManufactureId = deviceInfo.edidManufactureId;
            ProductCodeId = deviceInfo.edidProductCodeId;
            DevicePath = deviceInfo.monitorDevicePath;
            ConnectorIndex = deviceInfo.connectorInstance;
            Connector = deviceInfo.outputTechnology;
            // A record with no friendly name, the default (zero) output technology and a nonzero
            // connector instance is labelled as USB. With instance 0, the default technology is
            // kept.
            if (FriendlyName == string.Empty && Connector == default(VideoOutputTechnology) && ConnectorIndex != 0)
            {
                Connector = VideoOutputTechnology.USB;
            }
            // ConnectorId is the connector's description followed by the instance in parentheses;
            // for example, instance 2 gives "<description>(2)".
            ConnectorId = string.Format("{0}({1})", Connector.GetDescription(),
                ConnectorIndex);
            InUse = inUse;
            PreferResolution = preferResolution;
         }

        /// <summary>
        /// DisplaySetting is a struct, so each property getter returns a copy. The copy is changed
        /// and then assigned back, because assigning CurrentSetting.MonitorType directly would not
        /// compile.
        /// </summary>
        internal void UpdateMonitorType(MonitorType monitorType)
        {
            MonitorType = monitorType;

            var ds = CurrentSetting;
            ds.MonitorType = monitorType;
            CurrentSetting = ds;

            ds = PreferSetting;
            ds.MonitorType = monitorType;
            PreferSetting = ds;
        }

        /// <summary>
        /// Example: manufacture id 0x1234 and product code 0xAB give "1234_00AB". Only these two
        /// codes are used, so two attached monitors of the same model get the same Id.
        /// </summary>
        internal static string ParseDeviceId(CCDUtility.DisplayconfigTargetDeviceName deviceInfo)
        {
            return string.Format("{0:X4}_{1:X4}",
                deviceInfo.edidManufactureId,
                deviceInfo.edidProductCodeId);
        }

        /// <summary>
        /// Produces one tab-separated line. ConnectorId is padded to 10 characters so the columns
        /// line up, and CurrentSetting is formatted by DisplaySetting.ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}\t{2}\t{3}\t{4}", 
                DisplaySourceName, MonitorType.GetDescription(),Id,ConnectorId.PadRight(10, ' '), CurrentSetting);
        }
    }

    internal static class DDCConverter
    {
        /// <summary>
        /// Only exactly 90, 180 and 270 map to rotated values; for example, ToRotation(270) gives
        /// InvertedPortrait. Zero, negatives, 360 and any other number fall to Landscape.
        /// </summary>
        public static DisplayconfigRotation ToRotation(this int rotation)
        {
            switch (rotation)
            {
                /*
                 * https://msdn.microsoft.com/en-us/library/windows/desktop/ff537333(v=vs.85).aspx
                 * A counter clockwise rotation of the display in degrees.  
                 * Legal values are 0, 90, 180, 270
                 */
                case 90:
                    return DisplayconfigRotation.Portrait;
                case 180:
                    return DisplayconfigRotation.InvertedLandscape;
                case 270:
                    return DisplayconfigRotation.InvertedPortrait;
                default:
                    return DisplayconfigRotation.Landscape;
            }
        }
    }

}
