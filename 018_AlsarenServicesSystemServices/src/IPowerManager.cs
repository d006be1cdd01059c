using System;

namespace Alsaren.Services.SystemServices
{
    public interface IPowerManager
    {
        IBatteryInfo BatteryInfo { get; }

        /// <summary>
        /// Occurred when battery status data be updated;
        /// </summary>
        event EventHandler BatteryDataUpdated;

        bool IsCapacityLow { get; }

        /// <summary>
        /// Is AC line connected.
        /// </summary>
        bool IsAcLinePlugIn { get; }
        /// <summary>
        /// The interface does not derive from IDisposable, so a using block cannot call this
        /// Dispose.
        /// </summary>
        void Dispose();

        event EventHandler LidStateChanged;
        bool IsLidClose { get; }
        void Terminate();
    }
}
