/*
 * Describes one probe slot event and keeps cart events apart from probe events. The range
 * CART_START..CART_END of the enum marks cart events, and each constructor accepts only its own
 * kind.
 */
using System;

namespace Alsaren.Acq
{
    public class ProbeSlotEventData
    {
        public ProbeSlotEventData(ProbeSlotStateEnum cartEvent)
        {
            // Cart events must lie in the CART_START..CART_END range of the enum, so that range must
            // hold only cart values.
            if (cartEvent < ProbeSlotStateEnum.CART_START || cartEvent > ProbeSlotStateEnum.CART_END)
            {
                throw new ArgumentException("Only cart specific parameter is accepted");
            }

            this.EventId   = cartEvent;

            // Cart events are not tied to a slot, so the connector is -1 and the probe code is
            // PhysicalProbeId.Empty.
            this.Connector = -1;
            this. TTCode  = PhysicalProbeId.Empty;
        }

        public ProbeSlotEventData(ProbeSlotStateEnum probeEvent, int connector, PhysicalProbeId ttCode)
        {
            // Throws for any value inside the cart range, bounds included, so probe events must
            // lie outside it.
            if (probeEvent >= ProbeSlotStateEnum.CART_START && probeEvent <= ProbeSlotStateEnum.CART_END)
            {
                throw new ArgumentException("Only probe specific parameter is accepted");
            }

            this.EventId  = probeEvent;
            this.Connector = connector;
            this. TTCode  = ttCode;
        }

        public ProbeSlotStateEnum EventId { get; private set; }

        public int Connector { get; private set; }
        
        public PhysicalProbeId TTCode { get; private set; }

        public override string ToString()
        {
            // Uses the same range test as the constructors, so cart events print only the event,
            // without connector or probe code.
            if (EventId >= ProbeSlotStateEnum.CART_START && EventId <= ProbeSlotStateEnum.CART_END)
            {
                return               string.Format("Event:{0}", EventId);
            }

            return               string.Format("Event:{0}, Connector:{1}, ProbeCode:{2}", EventId, Connector, TTCode);
        }
    }
}
