/*
 * Plain holder of seven settable integer properties with no checks or logic, so any consistency
 * between the values is up to its callers.
 */
using Alsaren.Infrastructure;

namespace Alsaren.RFDataCollector
{
    public class RfDataCollectorStruct
    {
        public int Mode{ get; set; }
        public uint SLN{ get; set; }
        public uint VectorLens{ get; set; }
        public uint SampleUint{ get; set; }
        public uint PacketSize{ get; set; }
        public int OffsetSize{ get; set; }
        public int OtvfAngles{ get; set; }
    }
}
