namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// A Bluetooth device found near the machine: its address and the name it goes by.
    /// </summary>
    public class BluetoothDevice
    {
        public BluetoothDevice(string deviceAddress, string deviceName)
        {
            DeviceAddress = deviceAddress;
            DeviceName = deviceName;
        }

        public string DeviceAddress { get; private set; }

        public string DeviceName { get; set; }
    }
}
