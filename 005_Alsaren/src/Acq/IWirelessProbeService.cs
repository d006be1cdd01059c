using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Acq
{
    /// <summary>
    /// Values are stored in files and benchmark data; reorder or insert nothing.
    /// </summary>
    public enum ProbeSlotStateEnum : int
    {
        // DO NOT modify values assigned here, because they have to be stored in file formated data 
        ProbeRemoved = 0,
        ProbeInserted,

        /// <summary>
        /// CART_START and CART_END are aliases that bound the cart range; a state s is a cart state
        /// when CART_START &lt;= s &lt;= CART_END.
        /// </summary>
        NoCART,
        CART_START,
        PortableCART3Connected = CART_START,
        PortableCART3Disconnected,
        PortableCART2Connected,
        PortableCART2Disconnected,
        CART_END = PortableCART2Disconnected,

        // Please do not insert new enum yes until the benchmark data compatibility has been resolved.
        ProbeRemovedOnScanning, // robotic pre-beeper
        /// <summary>
        /// Appended after the cart range so earlier stored values are unchanged.
        /// </summary>
        FirstProbePollingDone,
        WIFIProbeIsOccupied,
    }

    /// <summary>
    /// Injects probe and cart events without hardware.
    /// </summary>
    public interface IProbeSimulator
    {
        /// <summary>
        /// byCart marks events that come through the cart rather than a direct connector.
        /// </summary>
        void SimuHandleProbeEvent(Int32 connectorId, Boolean connected, Boolean byCart = false);
        void SimuHandleProbeEvent(String probeName);
        ProbeSlotStateEnum CartState { get; set; }

        /// <summary>
        /// Cart DB is per model driven.
        /// </summary>
        IEnumerable<KeyValuePair<UInt32, String>> AsEnumerable(UInt32 connectorId, IReadableList<String> probeList, String startProbe = null);

        /// <summary>
        /// Checks whether the application has a dedicated probe configuration.
        /// </summary>
        bool HasApplicationSpecificConfig(string appId);
        
        /// <summary>
        /// Simulates an electrostatic discharge event.
        /// </summary>
        void SimuESD();

        /// <summary>
        /// Toggle BiPlane configurartion to TRUE/FALSE
        /// </summary>
        void ToggleBiPlane(String probeName);
    }

    /// <summary>
    /// Read-only counterpart of IProbeSimulator.CartState.
    /// </summary>
    public interface ICartService
    {
        ProbeSlotStateEnum CartState { get; }
    }
}
