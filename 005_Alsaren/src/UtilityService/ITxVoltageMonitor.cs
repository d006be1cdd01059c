using System;
using Alsaren.Infrastructure.Collections;

namespace UtilityService
{
    /// <summary>
    /// RealVoltage is the real measured voltage currently,
    /// RelativeVoltage is the value used by hardware and application,
    /// Normally the RelativeVoltage is the real value divided by 10 for A mode.
    /// </summary>
    public struct Voltage
    {
        /// <summary>
        /// For A mode, RelativeVoltage is roughly RealVoltage / 10; for example 65.0 V gives 6.
        /// </summary>
        public double RealVoltage;        // Actual Voltage for High level
        public int RelativeVoltage;      // Normalized Voltage for High Level 
                                                       // Still in device setting range [0-255] 
        public string ModeInfo;

        //this is the same as resp field in PPRTX/PPRTR
        public Int32 THVSource;
    }

    /// <summary>
    /// Provide tx voltage monitor service for UI/ScanAlgorithm, 
    /// You can access Txsupply to get voltage volume for measurements,
    /// You can register ValueChanged event to update txsupply value.
    /// </summary>
    public interface ITxVoltageMonitor
    {
        /// <summary>
        /// Return tx supply array, indexed by TxHV measurement id.
        /// </summary>
        IReadOnlyMap<int, Voltage> TxSupply { get; }

        /// <summary>
        /// Raised when any entry in TxSupply changes.
        /// </summary>
        event EventHandler ValueChanged;
    }
}
