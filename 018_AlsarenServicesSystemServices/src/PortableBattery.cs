/*
 * Holds one battery reading as a plain IBatteryInfo property bag. Every setter is internal, so
 * only code in this assembly fills it in, and other assemblies can only read it.
 */
namespace Alsaren.Services.SystemServices
{
    public class PortableBattery : IBatteryInfo
    {
        public double Temperature { get; internal set; }
        public double Voltage { get; internal set; }
        public ushort ElectricCurrent { get; internal set; }
        public ushort CapacityPercent { get; internal set; }
        public ushort CapacityDesigned { get; internal set; }
        public ushort CapacityRemaining { get; internal set; }
        public ushort CapacityFullCharged { get; internal set; }
        public ushort RemainingMinutes { get; internal set; }
        public ushort ChargeReleaseTimes { get; internal set; }

        public bool IsBatteryCharging { get; internal set; }

        public bool IsChargingFinished { get; internal set; }
    }
}
