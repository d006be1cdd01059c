/*
 * Reads one board temperature through the board API on each Refresh, converts it to Celsius and
 * tracks the lowest and highest readings. An uninitialized board, a nonzero status, or a missing
 * library or entry point clears Value, which also makes IsAvailible false.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Services.StorageVolumeService.AdvantechController;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Devices.Sensor
{
    /// <summary>
    /// A temperature the embedded board's hardware monitor reports (EAPI, in tenths of a kelvin),
    /// read in degrees Celsius on each Refresh. Without an initialized board there is no reading.
    /// </summary>
    public class BoardTemperatureSensor : ISensor
    {
        private const float KelvinOffset = 273.15f;
        /// <summary>
        /// The value ID passed to the board API for this sensor.
        /// </summary>
        private readonly uint _eapiId;

        public BoardTemperatureSensor(string name, uint eapiId)
        {
            Name = name;
            _eapiId = eapiId;
        }

        public AlsarenSensorTypeEnum AlsarenSensorType
        {
            get { return AlsarenSensorTypeEnum.Temperature; }
        }

        public string Name { get; private set; }

        public float? Value { get; private set; }

        /// <summary>
        /// Min and Max span every successful refresh; a failed one leaves them unchanged, so they
        /// can outlast Value.
        /// </summary>
        public float? Min { get; private set; }

        public float? Max { get; private set; }

        public bool IsAvailible
        {
            get { return Value != null; }
        }

        public void Refresh()
        {
            if (AdvantechBoardManager.Instance.State != AdvantechBoardStateEnum.Initialized)
            {
                Value = null;
                return;
            }
            try
            {
                uint tenthsOfKelvin = 0;
                // A nonzero status means nothing was read, so the variable is ignored.
                if (SusiEcBoard.EApiBoardGetValue(_eapiId, ref tenthsOfKelvin) != 0)
                {
                    Value = null;
                    return;
                }
                // 2982 tenths gives 298.2 K, about 25.05 °C, with some float rounding.
                float celsius = tenthsOfKelvin / 10f - KelvinOffset;
                Value = celsius;
                // The first success sets both bounds to that reading.
                Min = Min == null ? celsius : Math.Min(Min.Value, celsius);
                Max = Max == null ? celsius : Math.Max(Max.Value, celsius);
            }
            catch (DllNotFoundException ex)
            {
                // Only these two load errors are caught and logged; any other exception reaches
                // the caller.
                Value = null;
                Logger.WriteLineError("Sensor {0} not read: {1}", Name, ex.Message);
            }
            catch (EntryPointNotFoundException ex)
            {
                Value = null;
                Logger.WriteLineError("Sensor {0} not read: {1}", Name, ex.Message);
            }
        }

        /// <summary>
        /// Nothing is held, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
