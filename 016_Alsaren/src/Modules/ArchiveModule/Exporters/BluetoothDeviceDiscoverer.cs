using System;

namespace Alsaren.Modules.ArchiveModule.Exporters
{
    /// <summary>
    /// Stands in for the Bluetooth radio's device discovery (the machine's Bluetooth stack, a
    /// device that is not here): no radio is available, so a discovery finds no device.
    /// </summary>
    public class BluetoothDeviceDiscoverer
    {
        private BluetoothDeviceDiscoverer()
        {
        }

        public static BluetoothDeviceDiscoverer CreateDiscoverer()
        {
            return new BluetoothDeviceDiscoverer();
        }

        /// <summary>Whether a Bluetooth radio is there to discover with; none is.</summary>
        public bool Available
        {
            get { return false; }
        }

        public event EventHandler<BluetoothDiscoverEventArgs> DeviceDiscoverered;

        /// <summary>
        /// Reports the devices found; with no radio the discovery ends with none.
        /// </summary>
        public void Discover()
        {
            var handler = DeviceDiscoverered;
            if (handler != null)
            {
                handler(this, new BluetoothDiscoverEventArgs(new BluetoothDevice[0], BluetoothDiscoverState.End));
            }
        }

        public void StopDiscover()
        {
        }
    }

    public enum BluetoothDiscoverState
    {
        Discovering,
        End,
    }

    public class BluetoothDiscoverEventArgs : EventArgs
    {
        public BluetoothDiscoverEventArgs(BluetoothDevice[] foundDevices, BluetoothDiscoverState state)
        {
            FoundDevices = foundDevices;
            State = state;
        }

        public BluetoothDevice[] FoundDevices { get; private set; }

        public BluetoothDiscoverState State { get; private set; }
    }

    /// <summary>
    /// Stands in for the Bluetooth stack's pairing (the radio is a device that is not here): a
    /// pairing fails at once, no authentication is ever asked for, and no device is paired.
    /// </summary>
    public class BluetoothAuthenicator
    {
        private static readonly BluetoothAuthenicator _instance = new BluetoothAuthenicator();

        public static BluetoothAuthenicator Instance
        {
            get { return _instance; }
        }

        public event EventHandler<BluetoothAuthenticationEventArgs> Authentication;

        public event EventHandler<BluetoothPairingEventArgs> PairStarted;

        public event EventHandler<BluetoothPairingEventArgs> PairFinished;

        /// <summary>True while a pairing runs.</summary>
        public bool Pairing { get; private set; }

        public PairResult Pair(BluetoothDevice device, int timeoutSeconds)
        {
            Pairing = true;
            Raise(PairStarted, device);
            Pairing = false;
            Raise(PairFinished, device);
            return PairResult.Failed;
        }

        /// <summary>Forgets a paired device; none is paired here.</summary>
        public void RemoveDevice(BluetoothDevice device)
        {
        }

        private void Raise(EventHandler<BluetoothPairingEventArgs> handler, BluetoothDevice device)
        {
            if (handler != null) handler(this, new BluetoothPairingEventArgs(device));
        }
    }

    public enum PairResult
    {
        Succeed,
        Failed,
        Cancelled,
        Timeout,
    }

    public class BluetoothPairingEventArgs : EventArgs
    {
        public BluetoothPairingEventArgs(BluetoothDevice device)
        {
            Device = device;
        }

        public BluetoothDevice Device { get; private set; }
    }

    public enum BluetoothAuthenticationMethodEnum
    {
        LegacyPinPresent,
        LegacyPinNotPresent,
        ConfirmOnly,
        PasskeyNotificationInput,
    }

    /// <summary>
    /// An authentication the device asks for while pairing; the handler answers with Pin or
    /// Confirm.
    /// </summary>
    public class BluetoothAuthenticationEventArgs : EventArgs
    {
        public BluetoothAuthenticationEventArgs(BluetoothDevice device, BluetoothAuthenticationMethodEnum method,
            bool? justWorksNumericComparison, int numberOrPasskey)
        {
            Device = device;
            AuthenticationMethod = method;
            JustWorksNumericComparison = justWorksNumericComparison;
            NumberOrPasskey = numberOrPasskey;
        }

        public BluetoothDevice Device { get; private set; }

        public BluetoothAuthenticationMethodEnum AuthenticationMethod { get; private set; }

        public bool? JustWorksNumericComparison { get; private set; }

        public int NumberOrPasskey { get; private set; }

        public string Pin { get; set; }

        /// <summary>The passkey the user typed as the remote device shows it.</summary>
        public int ResponseNumberOrPasskey { get; set; }

        public bool Confirm { get; set; }
    }
}
