namespace Alsaren.Services.SystemServices
{
    /// <summary>
    /// The unsigned fields cannot go negative, so ElectricCurrent carries magnitude only and
    /// charging state comes from IsBatteryCharging. The capacity fields cap at 65535.
    /// </summary>
    public interface IBatteryInfo
    {
        /// <summary>
        /// temperature of battery. (°c)
        /// </summary>
        double Temperature { get; }

        /// <summary>
        /// Voltage of battery. (V)
        /// </summary>
        double Voltage { get; }

        /// <summary>
        /// ElectricCurrent of battery. (mA)
        /// </summary>
        ushort ElectricCurrent { get; }

        /// <summary>
        /// Capacity percent of current battery.(%)
        /// </summary>
        ushort CapacityPercent { get; }

        /// <summary>
        /// Designed capacity of battery.(mA/Hour)
        /// </summary>
        ushort CapacityDesigned { get; }

        /// <summary>
        /// Capacity of rest voltage. (mA/Hour)
        /// </summary>
        ushort CapacityRemaining { get; }

        /// <summary>
        /// Capacity of full charged. (mA/Hour)
        /// </summary>
        ushort CapacityFullCharged { get; }

        /// <summary>
        /// Remained time for capacity using up. (Minutes)
        /// </summary>
        ushort RemainingMinutes { get; }

        /// <summary>
        /// charge release count of battery.
        /// </summary>
        ushort ChargeReleaseTimes { get; }

        /// <summary>
        /// is battery under charging status.
        /// </summary>
        bool IsBatteryCharging { get; }

        /// <summary>
        /// is battery charging at a floating voltage.
        /// </summary>
        bool IsChargingFinished { get; }

    }
}
