using System;

namespace Alsaren.Services.SystemServices
{
    /// <summary>
    /// Carries the new plugged state. It is set once in the constructor and cannot be changed from
    /// outside the class.
    /// </summary>
    public class BatteryPluggedStateChangedEventArgs : EventArgs
    {
        /// <summary>
        ///     The battery is pluggedIn or unplugged.
        /// </summary>
        public bool IsPluggedIn { get; private set; }

        /// <summary>
        ///     Constructor.
        /// </summary>
        public BatteryPluggedStateChangedEventArgs(bool isPluggedIn)
        {
            IsPluggedIn = isPluggedIn;
        }
    }
}
