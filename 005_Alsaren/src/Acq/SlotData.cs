/*
 * Immutable pairing of a connector number with the probe code found in that slot.
 */
namespace Alsaren.Acq
{
    public class SlotData
    {
        public SlotData(int connector, PhysicalProbeId ttCode)
        {
            this.Connector = connector;
            this.TTCode = ttCode;
        }

        public int Connector { get; }

        public PhysicalProbeId TTCode { get; }
    }
}
