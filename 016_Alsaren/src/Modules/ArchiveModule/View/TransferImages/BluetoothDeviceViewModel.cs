/*
 * Wraps a BluetoothDevice for data binding. The address is read straight from the device. The name
 * is also read from the device, and setting it writes the new value back into that same device
 * object. A change notification is raised only when the new name actually differs from the current
 * one.
 */
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.Exporters;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class BluetoothDeviceViewModel : ViewModel
    {
        #region PROPERTY

        public BluetoothDevice Device { get; private set; }

        public string DeviceAddress
        {
            get
            {
                return Device.DeviceAddress;
            }
        }

        public string DeviceName
        {
            get
            {
                return Device.DeviceName;
            }

            set
            {
                if (Device.DeviceName != value)
                {
                    Device.DeviceName = value;
                    RaisePropertyChanged(() => DeviceName);
                }
            }
        }
        #endregion#

        #region CONSTRUCTOR
        public BluetoothDeviceViewModel(BluetoothDevice device)
        {
            Device = device;
        }
        #endregion#
    }
}
